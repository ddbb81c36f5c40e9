/*
 * Code-behind for a Xamarin.Forms page whose constructor builds the layout declared in its XAML.
 */
using Seltarel.Base;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Seltarel.FX.Pages
{
    public partial class OrganizationSearchMapPage : ContentPage
    {
        public OrganizationSearchMapPage()
        {
            InitializeComponent();
        }
    }
}
