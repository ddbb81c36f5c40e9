// Stand-in for the Xamarin.Forms.Maps package (map renderer stand-in): a map view that draws nothing and keeps its pins and region.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// Draws nothing; MoveToRegion sets VisibleRegion at once and takes null, whereas
    /// Xamarin.Forms.Maps throws on null and lets its renderer set VisibleRegion.
    /// </summary>
    public class Map : View
    {
        public static readonly BindableProperty HasScrollEnabledProperty =
            BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);

        public static readonly BindableProperty HasZoomEnabledProperty =
            BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);

        private readonly ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();
        private MapSpan _visibleRegion;

        public bool HasScrollEnabled
        {
            get { return (bool)GetValue(HasScrollEnabledProperty); }
            set { SetValue(HasScrollEnabledProperty, value); }
        }

        public bool HasZoomEnabled
        {
            get { return (bool)GetValue(HasZoomEnabledProperty); }
            set { SetValue(HasZoomEnabledProperty, value); }
        }

        public IList<Pin> Pins
        {
            get { return _pins; }
        }

        public MapSpan VisibleRegion
        {
            get { return _visibleRegion; }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            _visibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
