using System;
using Seltarel.Base.Models;
using Seltarel.FX.PageModels;
using FreshMvvm;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Seltarel.FX.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		public HomePage()
		{
			InitializeComponent();

            listView.ItemSelected += async (sender, args) =>
            {     
                // Taps during a pull-to-refresh are dropped, and their selection cleared so the
                // same session can be tapped later; IsRefreshing mirrors IsBusy through the
                // one-way binding.
                if (listView.IsRefreshing)
                {
                    listView.SelectedItem = null;
                    return;
                }
                
                if (listView.SelectedItem == null)
                    return;

                try
                {
                    await (Application.Current.MainPage as MasterDetailPage).PushPage(typeof(ShowDetailPageModel), (args.SelectedItem as Session).ShowId);
                }
                finally
                {
                    // Clearing the selection re-raises ItemSelected with a null item, which the
                    // null check above ignores; clearing also lets the same session be tapped
                    // again.
                    listView.SelectedItem = null;
                }

            };
		}
	}
}
