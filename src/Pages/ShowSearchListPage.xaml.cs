/*
 * Typing reruns the page model's show search, and selecting a result opens that show's detail page
 * by its ShowId.
 */
using System;
using Xamarin.Forms;
using Seltarel.FX.PageModels;
using Seltarel.Base.Models;

namespace Seltarel.FX.Pages
{
    public partial class ShowSearchListPage : ContentPage
    {
        public ShowSearchListPage()
        {
            InitializeComponent();

            listView.ItemSelected += async (sender, args) =>
             {
                 // Clearing the selection below raises this event again with null, which returns
                 // here.
                 if (listView.SelectedItem == null)
                     return;

                 await ((MasterDetailPage)Application.Current.MainPage).PushPage(typeof(ShowDetailPageModel), ((Show)args.SelectedItem).ShowId);
                 listView.SelectedItem = null;
             };
        }

        /// <summary>
        /// Runs on every keystroke and passes the whole current text.
        /// </summary>
        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((ShowSearchListPageModel)this.BindingContext).LoadShowsCommand.Execute(e.NewTextValue);
        }
    }
}
