/*
 * Tapping a list row opens the show detail page for that session's ShowId on the main
 * master-detail page, then clears the selection.
 */
using System;

using Xamarin.Forms;
using XamForms.Controls;
using FreshMvvm;
using Seltarel.FX.PageModels;
using Seltarel.Base;
using Seltarel.Base.Helpers;

namespace Seltarel.FX.Pages
{
    public partial class ShowSearchCalendarPage : ContentPage
    {
        public ShowSearchCalendarPage()
        {
            InitializeComponent();
			listView.ItemSelected += async (sender, args) =>
            {
                // Clearing SelectedItem below raises ItemSelected again with null, which returns
                // here.
                if (listView.SelectedItem == null)
                    return;
				await (Application.Current.MainPage as MasterDetailPage).PushPage(typeof(ShowDetailPageModel), (args.SelectedItem as Base.Models.Session).ShowId);
				// Without this, tapping the same row again would not raise ItemSelected.
				listView.SelectedItem = null;
			};
           
        }
    }
}
