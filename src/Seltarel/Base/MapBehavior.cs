using Seltarel.Base.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Seltarel.Base
{
    /// <summary>
    /// Moves its map to MapInfo's centre and radius and puts MapInfo's pins on it.
    /// </summary>
    public class MapBehavior : Behavior<Map>
    {
        public static readonly BindableProperty MapInfoProperty =
            BindableProperty.Create(nameof(MapInfo), typeof(MapInfo), typeof(MapBehavior), null, propertyChanged: OnMapInfoChanged);

        Map _map;

        public MapInfo MapInfo
        {
            get { return (MapInfo)GetValue(MapInfoProperty); }
            set { SetValue(MapInfoProperty, value); }
        }

        protected override void OnAttachedTo(Map map)
        {
            base.OnAttachedTo(map);
            _map = map;
            // A behavior does not inherit its map's BindingContext, so it takes it.
            BindingContext = map.BindingContext;
            map.BindingContextChanged += Map_BindingContextChanged;
            ShowMapInfo();
        }

        protected override void OnDetachingFrom(Map map)
        {
            map.BindingContextChanged -= Map_BindingContextChanged;
            _map = null;
            base.OnDetachingFrom(map);
        }

        void Map_BindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = _map.BindingContext;
        }

        static void OnMapInfoChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((MapBehavior)bindable).ShowMapInfo();
        }

        void ShowMapInfo()
        {
            if (_map == null || MapInfo == null)
                return;
            _map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(MapInfo.Latitude, MapInfo.Longitude), Distance.FromMeters(MapInfo.Radius)));
            _map.Pins.Clear();
            foreach (var modelPin in MapInfo.Pins)
            {
                var pin = new Xamarin.Forms.Maps.Pin
                {
                    Label = modelPin.Name,
                    Position = new Position(modelPin.Latitude, modelPin.Longitude)
                };
                pin.Clicked += modelPin.Clicked;
                _map.Pins.Add(pin);
            }
        }
    }
}
