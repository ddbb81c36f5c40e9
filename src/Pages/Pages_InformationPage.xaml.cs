using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Seltarel.FX.Pages
{
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\InformationPage.xaml")]
	public partial class InformationPage : global::Xamarin.Forms.ContentPage
	{
		public InformationPage ()
		{
			// Loads the markup layout; named elements exist only after this call.
			InitializeComponent ();
		}
	}
}
