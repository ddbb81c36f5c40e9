/*
 * Content page whose layout comes from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Seltarel.FX
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            // Builds the XAML-declared elements; they exist only after this call.
            InitializeComponent();
        }
    }
}
