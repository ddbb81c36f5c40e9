/*
 * A master/detail page that also serves as a FreshMvvm navigation service. It registers itself in
 * the IoC container under a name. Init builds the menu page and a navigation-stack detail from
 * page models. Push, pop and set requests then go either to the detail stack or to the modal
 * stack. Pages come from the page model resolver when the type name contains "PageModel", and from
 * Activator otherwise. Call Init before any type-based navigation, because that navigation
 * compares against the default detail type Init records.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using FreshMvvm;

namespace Seltarel.FX.Pages
{
    public class MasterDetailPage : Xamarin.Forms.MasterDetailPage, IFreshNavigationService
    {
        /// <summary>
        /// Set only by Init. PushPage(Type) and SetPage dereference it, so calling either before
        /// Init throws.
        /// </summary>
        private Type _defaultPageType;
        private string _navigationServiceName;

        public MasterDetailPage() : this("DefaultNavigationServiceName")
        {
        }

        public MasterDetailPage(string navigationServiceName)
        {
            NavigationServiceName = navigationServiceName;

            RegisterNavigation();
        }

        public void Init<T, U>(string barBackgroundColor, string barTextColor)
            where T : FreshBasePageModel
            where U : FreshBasePageModel
        {
            Master = FreshPageModelResolver.ResolvePageModel<T>();

            var page = FreshPageModelResolver.ResolvePageModel<U>();
            Detail = new FreshNavigationContainer(page)
            {
                BarBackgroundColor = Color.FromHex(barBackgroundColor),
                BarTextColor = Color.FromHex(barTextColor)
            };

            _defaultPageType = typeof(U);

            // Registers this instance again under the same name, now that Master and Detail exist.
            RegisterNavigation();
        }

        protected virtual void RegisterNavigation()
        {
            FreshIOC.Container.Register<IFreshNavigationService>(this, NavigationServiceName);
        }

        internal Page CreateContainerPageSafe(Page page)
        {
            // A page that is already a container is returned as it is, so one container is not
            // nested inside another. Any other page is wrapped by the overridable
            // CreateContainerPage.
            if (page is NavigationPage || 
                page is Xamarin.Forms.MasterDetailPage || 
                page is TabbedPage)
            {
                return page;
            }

            return CreateContainerPage(page);
        }

        protected virtual Page CreateContainerPage(Page page)
        {
            return new NavigationPage(page);
        }

        public Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
        {
            if (modal)
            {
                return Navigation.PushModalAsync(CreateContainerPageSafe(page), animate);
            }
            else
            {
                // Non-modal navigation depends on Detail being a NavigationPage, as Init sets it
                // up. Otherwise the cast gives null and the call throws.
                return (Detail as NavigationPage).PushAsync(page, animate);
            }
        }

        public Task PopPage(bool modal = false, bool animate = true)
        {
            if (modal)
            {
                return Navigation.PopModalAsync(animate);
            }
            else
            {
                return (Detail as NavigationPage).PopAsync(animate);
            }
        }

        public async Task PushPage(string pageOrPageModelType)
        {
            // Type.GetType needs an assembly-qualified name unless the type lives in the calling
            // assembly or the core library. If the name does not resolve, nothing happens.
            var type = Type.GetType(pageOrPageModelType);
            if (type == null)
                return;

            await this.PushPage(type);
        }

        public async Task PushPage(Type pageOrPageModelType, object data = null)
        {
            if (pageOrPageModelType == null)
                return;

            // Asking for the default detail type pushes nothing and only closes the menu, since
            // that page is already the root.
            if (pageOrPageModelType.FullName != _defaultPageType.FullName)
            {
                Page page = null;

                // The type name picks the route. For example, "App.LoginPageModel" is resolved to
                // its page and bound to this service's name, so its own navigation comes back
                // here. Any other type must be a Page with a constructor that takes one argument,
                // the data.
                if (pageOrPageModelType.FullName.Contains("PageModel"))
                {
					page = FreshPageModelResolver.ResolvePageModel(pageOrPageModelType, data);
					page.GetModel().CurrentNavigationServiceName = NavigationServiceName;
                }
                else
                {
                    page = Activator.CreateInstance(pageOrPageModelType, new object[] { data }) as Page;
                }

                await (Detail as NavigationPage).PushAsync(page);
            }

            // The menu is closed after every request, whether or not a page was pushed.
            IsPresented = false;
        }

        public Task PopToRoot(bool animate = true)
        {
            return (Detail as NavigationPage).PopToRootAsync(animate);
        }

        public string NavigationServiceName
        {
            get
            {
                return _navigationServiceName;
            }
            private set
            {
                // An ordinal comparison skips the change notification when the name has not
                // changed.
                if (string.Equals(_navigationServiceName, value, StringComparison.Ordinal))
                    return;
                _navigationServiceName = value;
                OnPropertyChanged("NavigationServiceName");
            }
        }
        public void NotifyChildrenPageWasPopped()
        {
            throw new NotSupportedException();
        }

        public Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel
        {
            throw new NotSupportedException();
        }

        public async Task SetPage(string pageOrPageModelTypeFullName, object data = null)
        {
            if (string.IsNullOrEmpty(pageOrPageModelTypeFullName))
                return;

            // The detail stack is reset to its root first, so the new page replaces the previous
            // selection instead of stacking on it. This happens even when the default type is
            // requested.
            await this.Detail.Navigation.PopToRootAsync();

            if (pageOrPageModelTypeFullName != _defaultPageType.FullName)
            {
                Page page = null;

                if (pageOrPageModelTypeFullName.Contains("PageModel"))
                {
                    page = FreshPageModelResolver.ResolvePageModel(Type.GetType(pageOrPageModelTypeFullName), data);
                    page.GetModel().CurrentNavigationServiceName = NavigationServiceName;
                }
                else
                {
                    // Unlike PushPage(Type), this branch uses the parameterless constructor, so
                    // data is not passed to the page.
                    page = Activator.CreateInstance(Type.GetType(pageOrPageModelTypeFullName)) as Page;
                }

                await (Detail as NavigationPage).PushAsync(page);
            }

            IsPresented = false;
        }
    }
}
