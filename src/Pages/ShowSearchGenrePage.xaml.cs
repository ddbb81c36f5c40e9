/*
 * Genre search page code-behind: tapping the genre opens a popup list, picking a genre sets the
 * page model's Genre, hides the popup and reloads shows, and picking a show opens its detail page.
 */
using System;
using Seltarel.Base.Models;
using Seltarel.FX.Controls;
using Seltarel.FX.Helpers;
using Seltarel.FX.PageModels;
using Xamarin.Forms;

namespace Seltarel.FX.Pages
{
	public partial class ShowSearchGenrePage : ContentPage
	{
		public ShowSearchGenrePage()
		{
			InitializeComponent();


			listView.ItemSelected += async (sender, args) =>
			{
				// Clearing SelectedItem below raises ItemSelected again with null, and this check
				// ends that second call.
				if (listView.SelectedItem == null)
					return;

				string showId = ((Show)args.SelectedItem).ShowId;

				await (Application.Current.MainPage as MasterDetailPage).PushPage(typeof(ShowDetailPageModel), showId);

				// de-select the row
				listView.SelectedItem = null;
			};

			#region Popup ListView
			popupListView.ItemSelected += (sender, args) =>
			{
				if (popupListView.SelectedItem == null)
					return;

				if (!(BindingContext is ShowSearchGenrePageModel pageModel))
					return;

				pageModel.Genre = popupListView.SelectedItem as string;

				// de-select the row

				popupListView.SelectedItem = null;
				((PopupLayout)Content).DismissPopup();
				popupContentsLayout.IsVisible = false;
				disableLayout.IsVisible = false;

				// Runs after Genre is set, so the reload uses the chosen genre.
				pageModel.LoadShowsCommand.Execute(null);
			};
			#endregion
		}

		private void GenreLabelAndImage_Tapped(object sender, EventArgs e)
		{
			PopupHelper.ShowPopup(this, "Escull un gènere", popupContentsLayout, disableLayout, null, 0.9, string.Empty, "Tanca");
		}
	}
}
