namespace Seltarel.FX.Pages
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	public partial class OrganizationSearchListPage: ContentPage
	{
		public OrganizationSearchListPage()
		{
			this.InitializeComponent();
			listView.ItemSelected += async (sender, args) =>
			{
				// Returns early when the event comes from clearing the selection.
				if (listView.SelectedItem == null)
					return;
				await (Application.Current.MainPage as MasterDetailPage).PushPage(typeof(Seltarel.FX.PageModels.OrganizationDetailPageModel), ((Seltarel.Base.Models.Organization)args.SelectedItem).Id);
				// Clearing the selection lets the same row be tapped again; it re-raises
				// ItemSelected with a null item, which the null check above ignores.
				listView.SelectedItem = null;
			};
		}
		
		
		/// <summary>
		/// Every keystroke reruns the load command with the new text; an empty box passes an empty
		/// string.
		/// </summary>
		private void Entry_TextChanged(System.Object sender, global::Xamarin.Forms.TextChangedEventArgs e)
		{
			(this.BindingContext as Seltarel.FX.PageModels.OrganizationSearchListPageModel).LoadOrganizationsCommand.Execute(e.NewTextValue);
		}
	}
}
