/*
 * Builds the whole view tree of an organization detail page in code and keeps references to the
 * views that other code must reach. InitializeComponent stacks three full-size layers in an
 * AbsoluteLayout: a scrolling header and content, a hidden dark overlay, and a hidden five-star
 * rating panel. The root is then wrapped in a PopupLayout that becomes the page content. Nearly
 * every value comes from bindings against the page's BindingContext, using paths such as
 * Organization.Name, PassisSelected, ContactSelected, ShowTabCommand and OpenUriCommand, so the
 * view model must expose those names. Styles are looked up by key in the application resources
 * each time a view is built.
 */
using System;
using Seltarel.Base;
using Seltarel.Base.Converters;
using Seltarel.Base.Helpers;
using Seltarel.FX.Controls;
using Seltarel.FX.Converters;
using Xamarin.Forms;

namespace Seltarel.FX.Pages
{
    public partial class OrganizationDetailPage : ContentPage
    {
        // The views that the page's other parts reach by name.
        private StackLayout disableLayout;
        /// <summary>
        /// The hidden star-rating panel, which InitializeComponent creates and the constructor
        /// hands to PopUp.Init.
        /// </summary>
        private StackLayout popupContentsLayout;
        /// <summary>
        /// Created empty, with its visibility bound to PassisSelected. InitializeComponent adds no
        /// children to it.
        /// </summary>
        private StackLayout sessionsLayout;
        /// <summary>
        /// Wraps the whole root layout and is assigned to the page's Content, so every other view
        /// sits inside it.
        /// </summary>
        private PopupLayout PopUp;

        /// <summary>
        /// Runs InitializeComponent first, because PopUp and popupContentsLayout only exist after
        /// it returns and the Init call below needs both.
        /// </summary>
        public OrganizationDetailPage()
        {
            try
            {
                BackgroundColor = Constants.COLOR_GRAY_BACKGROUND;
                InitializeComponent();
            }
            catch (Exception ex)
            {

            }
            // Registers the star panel with the popup wrapper and passes a uniform 15-unit
            // thickness.
            PopUp.Init(popupContentsLayout, new Thickness(15));
        }

        /// <summary>
        /// Children added later to the AbsoluteLayout draw on top: the scroll view first, then the
        /// 75% opaque black overlay, then the star panel. Each layer uses AbsoluteLayoutFlags.All
        /// with bounds (0,0,1,1), so it fills the whole page. The five star columns are all 2*, so
        /// each takes one fifth of the width, and each star carries its score string, "11" through
        /// "15".
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Detall d'un grup Daruna";
            BackgroundColor = Constants.COLOR_GRAY_BACKGROUND;

            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var scrollView = new ScrollView();
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 1));

            var mainLayout = new StackLayout { Padding = new Thickness(10), Spacing = 0 };
            mainLayout.Children.Add(CreateHeader());
            mainLayout.Children.Add(CreateContent());
            scrollView.Content = mainLayout;
            rootLayout.Children.Add(scrollView);

            disableLayout = new StackLayout
            {
                BackgroundColor = Color.Black,
                Opacity = 0.75,
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutFlags(disableLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(disableLayout, new Rectangle(0, 0, 1, 1));
            rootLayout.Children.Add(disableLayout);

            popupContentsLayout = new StackLayout { IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(popupContentsLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(popupContentsLayout, new Rectangle(0, 0, 1, 1));

            var starsGrid = new Grid();
            for (int i = 0; i < 5; i++)
            {
                starsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            }
            starsGrid.Children.Add(CreateStarImage(0, "11"));
            starsGrid.Children.Add(CreateStarImage(1, "12"));
            starsGrid.Children.Add(CreateStarImage(2, "13"));
            starsGrid.Children.Add(CreateStarImage(3, "14"));
            starsGrid.Children.Add(CreateStarImage(4, "15"));
            popupContentsLayout.Children.Add(starsGrid);
            rootLayout.Children.Add(popupContentsLayout);

            PopUp = new PopupLayout();
            PopUp.Content = rootLayout;
            Content = PopUp;
        }

        /// <summary>
        /// Requires Application.Current to be set and the key to hold a Style. Any other value
        /// makes the cast throw.
        /// </summary>
        private static Style GetStyle(string key)
        {
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds a white header: a logo on the left and, on the right, the bound organization name
        /// above an orange rule.
        /// </summary>
        private View CreateHeader()
        {
            var headerLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 5, 10, 5),
                Spacing = 15
            };

            // The two star columns have weights 2 and 8, so the logo gets 20% of the width and the
            // title 80%.
            var headerGrid = new Grid { Padding = new Thickness(0), Margin = new Thickness(0) };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var logoLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(logoLayout, 0);
            Grid.SetColumn(logoLayout, 0);
            logoLayout.Children.Add(new Image
            {
                Source = "ic_small_logo.png",
                Aspect = Aspect.AspectFit,
                HeightRequest = 100
            });
            headerGrid.Children.Add(logoLayout);

            var titleLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(titleLayout, 0);
            Grid.SetColumn(titleLayout, 1);

            var titleLabel = new Label();
            // Resolves against the page's BindingContext. The same path is bound again in the
            // contact section.
            titleLabel.SetBinding(Label.TextProperty, "Organization.Name");
            titleLabel.Style = GetStyle("ShowTitleTextStyle");
            titleLayout.Children.Add(titleLabel);

            titleLayout.Children.Add(new Image
            {
                Source = "ic_orange_line.png",
                HorizontalOptions = LayoutOptions.StartAndExpand
            });
            headerGrid.Children.Add(titleLayout);

            headerLayout.Children.Add(headerGrid);
            return headerLayout;
        }

        /// <summary>
        /// Stacks the tab bar, the sessions list and the contact section. The two sections are
        /// switched by their IsVisible bindings, not by swapping content.
        /// </summary>
        private View CreateContent()
        {
            var contentLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 10, 0, 0)
            };

            var tabsGrid = new Grid
            {
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            Grid.SetRow(tabsGrid, 0);
            tabsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Each tab is tied to its own selection flag and sends its own parameter, "1" for the
            // sessions tab and "2" for contact, to the same command.
            tabsGrid.Children.Add(CreateTab("ESPECTACLES", "PassisSelected", "1", 0));
            tabsGrid.Children.Add(CreateTab("CONTACTE", "ContactSelected", "2", 1));

            var tabsSeparator = new StackLayout
            {
                BackgroundColor = Constants.COLOR_GRAY_BACKGROUND,
                HeightRequest = 2
            };
            // Placed in row 1, below the tabs in row 0, to act as a 2-unit gray divider.
            Grid.SetRow(tabsSeparator, 1);
            Grid.SetColumnSpan(tabsSeparator, 2);
            tabsGrid.Children.Add(tabsSeparator);
            contentLayout.Children.Add(tabsGrid);

            sessionsLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 10,
                BackgroundColor = Constants.COLOR_GRAY_BACKGROUND
            };
            // Shown only while PassisSelected is true, which the sessions tab's trigger also
            // reads.
            sessionsLayout.SetBinding(VisualElement.IsVisibleProperty, "PassisSelected");
            contentLayout.Children.Add(sessionsLayout);

            contentLayout.Children.Add(CreateContactSection());
            return contentLayout;
        }

        /// <summary>
        /// Builds one tab whose look follows the flag at selectedPath. The layout background goes
        /// through ButtonBackGroundColorConverter, and the button switches to ActiveButtonStyle
        /// through a trigger.
        /// </summary>
        private View CreateTab(string text, string selectedPath, string commandParameter, int column)
        {
            var tabLayout = new StackLayout { Spacing = 0 };
            Grid.SetRow(tabLayout, 0);
            Grid.SetColumn(tabLayout, column);
            tabLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding(selectedPath, converter: new ButtonBackGroundColorConverter()));
            tabLayout.Padding = new Thickness(0);
            tabLayout.Margin = new Thickness(0);

            var tabButton = new Button
            {
                Text = text,
                Style = GetStyle("DefaultButtonStyle"),
                Margin = new Thickness(0)
            };
            // Every tab binds to ShowTabCommand. Only the constant CommandParameter tells the tabs
            // apart.
            tabButton.SetBinding(Button.CommandProperty, "ShowTabCommand");
            tabButton.CommandParameter = commandParameter;

            // Applies ActiveButtonStyle while the value bound at selectedPath matches "True". When
            // the trigger stops matching, the button returns to DefaultButtonStyle.
            var activeTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding(selectedPath),
                Value = "True"
            };
            activeTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.StyleProperty,
                Value = GetStyle("ActiveButtonStyle")
            });
            tabButton.Triggers.Add(activeTrigger);

            tabLayout.Children.Add(tabButton);
            return tabLayout;
        }

        /// <summary>
        /// Builds the contact card: the name, the phone, site and mail rows, the address block, and
        /// the social links. Each part's visibility is bound to the field it shows.
        /// </summary>
        private View CreateContactSection()
        {
            var contactLayout = new StackLayout
            {
                Style = GetStyle("WhiteContentStyle"),
                Spacing = 15
            };
            // Shown only while ContactSelected is true.
            contactLayout.SetBinding(VisualElement.IsVisibleProperty, "ContactSelected");

            var nameLayout = new StackLayout { Padding = new Thickness(0, 0, 0, 10), Spacing = 0 };
            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            nameLabel.SetBinding(Label.TextProperty, "Organization.Name");
            nameLabel.Style = GetStyle("NormalBoldTitleTextStyle");
            nameLayout.Children.Add(nameLabel);
            contactLayout.Children.Add(nameLayout);

            // The phone and mail rows wrap their value in a URI scheme for the tap command. The
            // site row passes null, so its value is sent as it stands.
            contactLayout.Children.Add(CreateContactRow("Organization.Phone", "ic_contact_phone.png", new Thickness(0, 15, 0, 5), "tel:{0}"));
            contactLayout.Children.Add(CreateContactRow("Organization.Site", "ic_contact_web.png", new Thickness(0, 5, 0, 5), null));
            contactLayout.Children.Add(CreateContactRow("Organization.Mail", "ic_contact_mail.png", new Thickness(0, 5, 0, 5), "mailto:{0}"));

            var addressLayout = new StackLayout { Padding = new Thickness(0, 5, 0, 10), Spacing = 0 };
            // Visibility follows Organization.Address through NonEmptyStringBooleanConverter. The
            // city label inside this block has no binding of its own for visibility.
            addressLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Organization.Address", converter: new NonEmptyStringBooleanConverter()));
            addressLayout.Children.Add(new Image
            {
                Source = "ic_contact_location.png",
                Margin = new Thickness(0, 5, 0, 5)
            });

            var addressLabel = new Label();
            addressLabel.SetBinding(Label.TextProperty, "Organization.Address");
            addressLabel.Style = GetStyle("NormalTextStyle");
            addressLabel.HorizontalOptions = LayoutOptions.Center;
            addressLayout.Children.Add(addressLabel);

            var cityLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            var cityLabel = new Label();
            cityLabel.SetBinding(Label.TextProperty, "Organization.CityAndCP");
            cityLabel.Style = GetStyle("NormalTextStyle");
            cityLabel.HorizontalOptions = LayoutOptions.Center;
            cityLayout.Children.Add(cityLabel);
            addressLayout.Children.Add(cityLayout);
            contactLayout.Children.Add(addressLayout);

            var moreLayout = new StackLayout { Padding = new Thickness(0, 10, 0, 1), Spacing = 0 };
            var moreLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "MÉS SOBRE NOSALTRES:",
                Style = GetStyle("NormalBoldTitleTextStyle")
            };
            // The heading's visibility depends on SocialMediaVisible, separately from each social
            // item's own visibility binding.
            moreLabel.SetBinding(VisualElement.IsVisibleProperty, "SocialMediaVisible");
            moreLayout.Children.Add(moreLabel);
            contactLayout.Children.Add(moreLayout);

            var socialLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 0, 10)
            };
            // Each network item is bound to its own Organization field and uses its own text style
            // key.
            socialLayout.Children.Add(CreateSocialItem("Organization.Facebook", "ic_facebook.png", "Facebook", "FacebookTextStyle"));
            socialLayout.Children.Add(CreateSocialItem("Organization.Twitter", "ic_twitter.png", "Twitter", "TwitterTextStyle"));
            socialLayout.Children.Add(CreateSocialItem("Organization.Youtube", "ic_youtube.png", "Youtube", "YoutubeTextStyle"));
            socialLayout.Children.Add(CreateSocialItem("Organization.Instagram", "ic_instagram.png", "Instagram", "InstagramTextStyle"));
            contactLayout.Children.Add(socialLayout);

            return contactLayout;
        }

        /// <summary>
        /// Builds one icon-and-text row for a contact field. Tapping the icon runs OpenUriCommand,
        /// and the row's visibility follows the same path through NonEmptyStringBooleanConverter.
        /// </summary>
        private View CreateContactRow(string path, string icon, Thickness padding, string uriFormat)
        {
            var rowLayout = new StackLayout { Padding = padding, Spacing = 0 };
            rowLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: new NonEmptyStringBooleanConverter()));

            var iconImage = new Image
            {
                Source = icon,
                Margin = new Thickness(0, 5, 0, 5)
            };
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "OpenUriCommand");
            // With uriFormat "tel:{0}" and a bound value of "123", the command parameter becomes
            // "tel:123". With a null format, the bound value itself is the parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(path, stringFormat: uriFormat));
            iconImage.GestureRecognizers.Add(tapGesture);
            rowLayout.Children.Add(iconImage);

            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, path);
            valueLabel.Style = GetStyle("NormalTextStyle");
            valueLabel.HorizontalOptions = LayoutOptions.Center;
            rowLayout.Children.Add(valueLabel);

            return rowLayout;
        }

        /// <summary>
        /// Builds one social link: a tappable icon and a fixed caption in the given style. The
        /// item's visibility follows the bound field through NonEmptyStringBooleanConverter.
        /// </summary>
        private View CreateSocialItem(string path, string icon, string text, string styleKey)
        {
            var itemLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(7)
            };
            itemLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: new NonEmptyStringBooleanConverter()));

            var iconImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = icon
            };
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "OpenUriCommand");
            // Binds the field's raw value, with no format applied, as the OpenUriCommand
            // parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, path);
            iconImage.GestureRecognizers.Add(tapGesture);
            itemLayout.Children.Add(iconImage);

            itemLayout.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = text,
                Style = GetStyle(styleKey),
                Margin = new Thickness(0, 0, 0, 10)
            });

            return itemLayout;
        }

        /// <summary>
        /// Builds the star at the given grid column. Its image and tap both depend on the score
        /// string.
        /// </summary>
        private Image CreateStarImage(int column, string score)
        {
            var starImage = new Image();
            Grid.SetColumn(starImage, column);
            // ScoreToStarImageConverter receives CurrentRatedScore as the value and this star's
            // score, for example "13" for column 2, as the parameter, and picks the image from the
            // two.
            starImage.SetBinding(Image.SourceProperty, new Binding("CurrentRatedScore", converter: new ScoreToStarImageConverter(), converterParameter: score));

            var tapGesture = new TapGestureRecognizer();
            // Uses an event handler instead of a bound command. The score is stored in
            // CommandParameter, where the handler can read it from the recognizer.
            tapGesture.Tapped += StarScoreTapGesture_Tapped;
            tapGesture.CommandParameter = score;
            starImage.GestureRecognizers.Add(tapGesture);

            return starImage;
        }
    }
}
