using System;
using Seltarel.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Seltarel.FX.Controls;
using Seltarel.FX.PageModels;
using System.Threading.Tasks;
using Seltarel.FX.Resx;
using Seltarel.Base.Services;
using Plugin.Settings.Abstractions.Extensions;

namespace Seltarel.FX.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrganizationDetailPage : ContentPage
	{
		public OrganizationDetailPage()
		{
			InitializeComponent();

			if ((ContentService.IsAndroidLowerO() && (Device.RuntimePlatform == Device.Android)) || (Device.RuntimePlatform == Device.iOS))
				Padding = new Thickness(0, 0);

			Task.Run(async () =>
			{
				// Runs on a thread-pool thread, so the cover is hidden only after sessions finish
				// loading; if LoadSessions throws, the cover stays visible.
				await ((BindingContext as OrganizationDetailPageModel).LoadSessions());
				if (Device.RuntimePlatform == Device.Android)
				{
					disableLayout.IsVisible = false;
				}
				else
				{
					// On iOS, UI changes must be marshalled to the main thread; the Android branch
					// sets visibility directly from the background thread.
					Device.BeginInvokeOnMainThread(() =>
					{
						disableLayout.IsVisible = false;
					});
				}
			});
			PopUp.Init(popupContentsLayout, new Thickness(15));
		}

		async void OnSessionRated(object sender, EventArgs e)
		{
			int score = 0;
			// A missing or non-numeric tap parameter leaves score at 0, so the stored score
			// becomes -10.
			int.TryParse((e as TappedEventArgs)?.Parameter as string, out score);
			if (CurrentRatedSession != null)
				CurrentRatedSession.Score = score - 10;
			PopUp.DismissPopup();
			if (disableLayout != null)
				disableLayout.IsVisible = false;
			await (BindingContext as OrganizationDetailPageModel).SendSessionRating(CurrentRatedSession);
			// Cleared only after the send completes.
			CurrentRatedSession = null;
		}
	}
}
