/*
 * Turns a star tap into a score on the current rated session, hides the popup and overlay, then
 * sends the rating through the page model.
 */
using System;
using Seltarel.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Seltarel.FX.Controls;
using Seltarel.FX.PageModels;
using System.Threading.Tasks;

namespace Seltarel.FX.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrganizationDetailPage : ContentPage
	{
		async void StarScoreTapGesture_Tapped(object sender, EventArgs e)
		{
			int score = 0;
			// A missing or non-numeric parameter leaves score at 0.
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
