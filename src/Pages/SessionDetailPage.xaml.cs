/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Seltarel.FX.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionDetailPage : ContentPage
    {

        public SessionDetailPage()
        {
            // Builds the controls declared in XAML, so it must run first.
            InitializeComponent();
        }
    }
}
