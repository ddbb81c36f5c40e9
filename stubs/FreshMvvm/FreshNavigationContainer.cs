// Stand-in for the FreshMvvm package: the navigation page container, only the members this app calls, written from its callers.
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshNavigationContainer : NavigationPage
    {
        public FreshNavigationContainer(Page page)
            : this(page, "DefaultNavigationServiceName")
        {
        }

        public FreshNavigationContainer(Page page, string navigationServiceName)
            : base(page)
        {
            NavigationServiceName = navigationServiceName;
        }

        public string NavigationServiceName { get; }
    }
}
