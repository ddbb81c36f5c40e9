/*
 * Builds the app's resource dictionary in code and assigns it to Resources in one step. It holds a
 * padded white StackLayout style, many label styles, two entry styles, four button styles and two
 * named colors, each under a string key. Three static helpers turn a hex color string, a font size
 * and a bold flag into a Style with setters.
 */
using Xamarin.Forms;

namespace Seltarel.FX
{
    public partial class App : Application
    {
        /// <summary>
        /// The dictionary is filled first and assigned last, so any resources set before this call
        /// are replaced.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();

            var whiteContentStyle = new Style(typeof(StackLayout));
            whiteContentStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#ffffff") });
            whiteContentStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(15d) });
            resources.Add("WhiteContentStyle", whiteContentStyle);

            resources.Add("ShowTitleTextStyle", LabelStyle("#282a2b", 19d, true));
            resources.Add("AppTitleTextStyle", LabelStyle("#282a2b", 20d));
            resources.Add("NormalTitleTextStyle", LabelStyle("#282a2b", 16d));
            resources.Add("OrangeBoldTitleTextStyle", LabelStyle("#f67a3c", 16d, true));
            resources.Add("GreenBoldTitleTextStyle", LabelStyle("#71a50e", 16d, true));
            resources.Add("CardTitleTextStyle", LabelStyle("#ffffff", 19d, true));
            resources.Add("NormalBoldTitleTextStyle", LabelStyle("#444a59", 18d, true));
            resources.Add("NormalTextStyle", LabelStyle("#606060", 15d));
            resources.Add("BlackNormalTextStyle", LabelStyle("#282a2b", 15d));
            resources.Add("OrangeNormalTextStyle", LabelStyle("#f67a3c", 14d));
            resources.Add("WhiteTextStyle", LabelStyle("#ffffff", 15d));
            resources.Add("NormalBoldTextStyle", LabelStyle("#666666", 14d, true));
            resources.Add("TabSelectTextStyle", LabelStyle("#ffffff", 14d, true));
            resources.Add("TabTextStyle", LabelStyle("#ffffff", 12d));
            resources.Add("FacebookTextStyle", LabelStyle("#3b579d", 12d));
            resources.Add("TwitterTextStyle", LabelStyle("#55abed", 12d));
            resources.Add("YoutubeTextStyle", LabelStyle("#c8302a", 12d));
            resources.Add("InstagramTextStyle", LabelStyle("#1f5d87", 12d));
            resources.Add("OrangeTextStyle", LabelStyle("#f67a3c", 14d));
            resources.Add("DarkOrangeTextStyle", LabelStyle("#da5d1f", 14d));
            resources.Add("GrayTextStyle", LabelStyle("#8e8e8e", 14d));
            resources.Add("HomeHeaderLinkTextStyle", LabelStyle("#414344", 11d));
            resources.Add("NumberTextStyle", LabelStyle("#414344", 16d));
            resources.Add("SmallNumberTextStyle", LabelStyle("#282a2b", 20d));
            resources.Add("RedSmallMessageTextStyle", LabelStyle("#c8302a", 12d));
            resources.Add("OrangeNumberTextStyle", LabelStyle("#f67a3c", 24d));
            resources.Add("KmNumberTextStyle", LabelStyle("#5d5d5d", 22d));
            resources.Add("ListTextStyle", LabelStyle("#666666", 16d, true));
            resources.Add("SmallListTextStyle", LabelStyle("#666666", 12d, true));
            resources.Add("OrangeSmallListTextStyle", LabelStyle("#f67a3c", 12d, true));
            resources.Add("OrangeSmallTextStyle", LabelStyle("#f67a3c", 11d, true));
            resources.Add("ListOrangeTextStyle", LabelStyle("#f67a3c", 16d, true));
            resources.Add("MenuTitleTextStyle", LabelStyle("#f67a3c", 20d));
            resources.Add("MenuHeaderTextStyle", LabelStyle("#282a2b", 16d));
            resources.Add("MenuItemTextStyle", LabelStyle("#8e8e8e", 16d));
            resources.Add("MenuSelectedItemTextStyle", LabelStyle("#ffffff", 16d, true));

            resources.Add("DefaultEntryStyle", EntryStyle("#f2f2f2", "#606060"));
            resources.Add("SearchEntryStyle", EntryStyle("#ffffff", "#606060"));

            resources.Add("DefaultButtonStyle", ButtonStyle("#ffffff", "#606060", 13d, false));
            resources.Add("OrangeButtonStyle", ButtonStyle("#f67a3c", "#ffffff", 18d, true));
            resources.Add("GrayButtonStyle", ButtonStyle("#606060", "#ffffff", 18d, true));
            resources.Add("ActiveButtonStyle", ButtonStyle("#f67a3c", "#ffffff", 13d, true));

            resources.Add("Gray-200", Color.FromHex("#E2E2E2"));
            resources.Add("Primary", Color.FromHex("#F67A3C"));

            Resources = resources;
        }

        private static Style LabelStyle(string textColor, double fontSize, bool bold = false)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(textColor) });
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            // Without the flag no FontAttributes setter is added, so the label keeps whatever
            // value it would otherwise have.
            if (bold)
            {
                style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            }
            return style;
        }

        private static Style EntryStyle(string backgroundColor, string textColor)
        {
            var style = new Style(typeof(Entry));
            style.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(backgroundColor) });
            style.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Color.FromHex(textColor) });
            return style;
        }

        private static Style ButtonStyle(string backgroundColor, string textColor, double fontSize, bool bold)
        {
            var style = new Style(typeof(Button));
            style.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(backgroundColor) });
            style.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.FromHex(textColor) });
            style.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = fontSize });
            // BorderRadius takes an int and BorderWidth a double, so the literals differ.
            style.Setters.Add(new Setter { Property = Button.BorderRadiusProperty, Value = 0 });
            style.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 0d });
            if (bold)
            {
                style.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
            }
            return style;
        }
    }
}
