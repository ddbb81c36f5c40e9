// Stand-in for the FreshMvvm package: page model to page resolution by name, only the members this app calls, written from its callers.
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>(object initData = null) where T : FreshBasePageModel
        {
            return ResolvePageModel(typeof(T), initData);
        }

        // Finds the page for a page model by name: Ns.PageModels.HomePageModel becomes Ns.Pages.HomePage,
        // looked up in the page model's assembly.
        public static Page ResolvePageModel(Type type, object data)
        {
            var pageName = type.FullName.Replace("PageModel", "Page");
            var pageType = type.Assembly.GetType(pageName);
            if (pageType == null)
            {
                throw new InvalidOperationException(
                    "No page type " + pageName + " found in assembly " + type.Assembly.GetName().Name
                    + " for page model " + type.FullName + ".");
            }

            var model = (FreshBasePageModel)Activator.CreateInstance(type);
            var page = (Page)Activator.CreateInstance(pageType);

            model.CurrentPage = page;
            model.WireEvents(page);
            model.Init(data);
            page.BindingContext = model;

            return page;
        }
    }
}
