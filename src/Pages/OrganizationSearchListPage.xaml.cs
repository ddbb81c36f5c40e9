/*
 * Shows a searchable organization list: typing reloads it through the page model's command, and
 * picking a row opens that organization's detail page by its Id.
 */
namespace Seltarel.FX.Pages
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using Seltarel.Base.Models;
	using Seltarel.FX.PageModels;

	public partial class OrganizationSearchListPage: ContentPage
	{
		public OrganizationSearchListPage()
		{
			InitializeComponent();
			listView.ItemSelected += async (sender, args) =>
			{
				// Setting SelectedItem to null below raises ItemSelected again, and this check
				// keeps that second event from navigating.
				if (listView.SelectedItem == null)
					return;
				await (Application.Current.MainPage as MasterDetailPage).PushPage(typeof(OrganizationDetailPageModel), ((Organization)args.SelectedItem).Id);
				listView.SelectedItem = null;
			};
		}
		
		
		/// <summary>
		/// Every text change sends the whole current text to the command.
		/// </summary>
		private void Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
			(BindingContext as OrganizationSearchListPageModel).LoadOrganizationsCommand.Execute(e.NewTextValue);
		}
	}
}
