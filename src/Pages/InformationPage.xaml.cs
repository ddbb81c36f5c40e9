/*
 * Code-behind for a Xamarin.Forms page whose content is declared in XAML.
 */
using Xamarin.Forms;

namespace Seltarel.FX.Pages
{
    public partial class InformationPage : ContentPage
    {
        public InformationPage()
        {
            // Builds the XAML-defined layout; named elements are unset before this call.
            InitializeComponent();
        }
    }
}
