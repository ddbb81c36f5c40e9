// Phone platform stand-in for Xamarin.Forms 5.0.0.2662: the system styles that Device.Styles refers to, as Label styles.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    internal sealed class StandInSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = CreateLabelStyle(NamedSize.Title);
            resources[Device.Styles.SubtitleStyleKey] = CreateLabelStyle(NamedSize.Subtitle);
            resources[Device.Styles.BodyStyleKey] = CreateLabelStyle(NamedSize.Body);
            resources[Device.Styles.CaptionStyleKey] = CreateLabelStyle(NamedSize.Caption);
            resources[Device.Styles.ListItemTextStyleKey] = CreateLabelStyle(NamedSize.Default);
            resources[Device.Styles.ListItemDetailTextStyleKey] = CreateLabelStyle(NamedSize.Small);
            return resources;
        }

        private static Style CreateLabelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            // Only a font size is set, from NamedSizeValue; on a phone these styles come from the
            // device's own text appearance settings.
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = StandInPlatformServices.NamedSizeValue(size) });
            return style;
        }
    }
}
