// Stand-in for the FreshMvvm package: finding a page's model, only the members this app calls, written from its callers.
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelExtensions
    {
        public static FreshBasePageModel GetModel(this Page page)
        {
            return page.BindingContext as FreshBasePageModel;
        }
    }
}
