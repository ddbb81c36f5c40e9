/*
 * Menu whose list hands the selected item's Action and CustomData to SetPage on the app's
 * MasterDetailPage, then clears the selection.
 */
using System;
using Seltarel.Base.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Seltarel.FX.Pages
{
    public partial class MenuPage : ContentPage
    {
        public MenuPage()
        {
            InitializeComponent();

            listView.ItemSelected += async (sender, args) =>
            {
                // Clearing the selection below refires this event with no item; this stops that
                // pass.
                if (listView.SelectedItem == null)
                {
                    return;
                }
                await ((Application.Current.MainPage as MasterDetailPage)).SetPage((args.SelectedItem as ListItem).Action, (args.SelectedItem as ListItem).CustomData);
                listView.SelectedItem = null;
            };
        }
    }
}
