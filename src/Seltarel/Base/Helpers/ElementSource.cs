using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Seltarel.Base.Helpers
{
    /// <summary>
    /// Markup extension giving the element named ElementName in the page, as a binding source
    /// from inside a template.
    /// </summary>
    [ContentProperty(nameof(ElementName))]
    public class ElementSource : IMarkupExtension
    {
        public string ElementName { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var rootProvider = serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider;
            return (rootProvider?.RootObject as Element)?.FindByName<object>(ElementName);
        }
    }
}
