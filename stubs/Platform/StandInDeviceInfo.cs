// Phone platform stand-in for Xamarin.Forms 5.0.0.2662: a 1080x1920 pixel portrait screen at scale 1.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    internal sealed class StandInDeviceInfo : DeviceInfo
    {
        public StandInDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => 1;
    }
}
