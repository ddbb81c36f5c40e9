// Stand-in for the Xamarin.Forms.Maps package (map renderer stand-in): a map pin; SendTap mimics a user tapping it.
using System;

namespace Xamarin.Forms.Maps
{
    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), null);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public event EventHandler Clicked;

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public Position Position
        {
            get { return (Position)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        // Raises Clicked with this pin as sender; returns whether anything was listening.
        public bool SendTap()
        {
            var handler = Clicked;
            if (handler == null)
            {
                return false;
            }

            handler(this, EventArgs.Empty);
            return true;
        }
    }
}
