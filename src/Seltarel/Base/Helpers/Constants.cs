using Xamarin.Forms;

namespace Seltarel.Base.Helpers
{
    public static class Constants
    {
        public static readonly Color COLOR_GRAY_BACKGROUND = Color.FromHex("#E2E2E2");
    }
}
