using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Seltarel.FX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
    }
}
