/*
 * Builds the page's session list in code. LoadSessions fills sessionsLayout with one white card
 * per organization in the page model, holding a tappable header and a grid for each of that
 * organization's sessions. Sessions dated at or before now get a star panel; tapping it stores the
 * session in CurrentRatedSession, copies its score into the page model and opens a popup. The
 * score handler then takes the score from its tap parameter, writes it to the stored session,
 * hides the popup, sends the rating through the page model and clears the stored session, so a
 * panel tap must come before a score tap.
 */
using System;
using Seltarel.FX.Converters;
using Seltarel.FX.Helpers;
using Seltarel.FX.PageModels;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Seltarel.Base.Models;

namespace Seltarel.FX.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowDetailPage : ContentPage
    {
        /// <summary>
        /// Backing field for CurrentRatedSession; it holds the session being rated from the panel
        /// tap until the rating has been sent, and is null otherwise.
        /// </summary>
        private Session _currentRatedSession;

		public ShowDetailPage()
        {
            InitializeComponent();
        }

        public void LoadSessions(ShowDetailPageModel pageModel)
        {
            // Clearing first means a repeat call rebuilds the list instead of appending a second
            // copy of every card.
            sessionsLayout.Children.Clear();
            foreach (var organization in pageModel.Organizations)
            {
                StackLayout organizationStackLayout = new StackLayout
                {
                    Padding = new Thickness(10),
                    Spacing = 10,
                    BackgroundColor = Color.White
                };
                
                organizationStackLayout.Children.Add(CreateOrganizationLayout(organization));

                // Sessions are matched to cards only by OrganizationId, so a session whose
                // organization is not in Organizations is never shown, and an organization with no
                // sessions gets a card with just its header.
                foreach (var session in pageModel.Sessions.Where(x => x.OrganizationId == organization.Id).ToList())
                {
                    organizationStackLayout.Children.Add(CreateSessionLayout(session));
                }

                sessionsLayout.Children.Add(organizationStackLayout);
            }
        }

        private View CreateOrganizationLayout(Organization organization)
        {
            Grid organizationGrid = new Grid
            {
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
            };

            // Star widths 9 and 1 give the title 90% of the row and the arrow 10%.
            organizationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });
            organizationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            organizationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var tapGesture = new TapGestureRecognizer();
            // The command is bound by name and resolved against the binding context the recognizer
            // inherits, with the organization's Id as the parameter it receives.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenOrganizationCommand"));
            tapGesture.CommandParameter = organization.Id;

            var titleLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 0, 0, 0),
                Spacing = 0,
                Children =
                {
                    new Label {Text = organization.Name, Style = (Style) Application.Current.Resources["ShowTitleTextStyle"]}
                }
            };
            // The same recognizer instance goes on both the title and the arrow, so tapping either
            // one runs the same command with the same Id.
            titleLayout.GestureRecognizers.Add(tapGesture);
            organizationGrid.Children.Add(titleLayout);

            var arrowBackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Spacing = 0,
                Children =
                {
                    new Image { Source = "ic_list_arrow.png", Aspect = Aspect.AspectFit }
                }
            };
            arrowBackLayout.GestureRecognizers.Add(tapGesture);
            organizationGrid.Children.Add(arrowBackLayout,1,0);
            return organizationGrid;
        }

        private View CreateSessionLayout(Session session)
        {
            Grid sessionGrid = new Grid
            {
                Padding = new Thickness(0),
                RowSpacing = 2,
                ColumnSpacing = 2,
            };

            // Two equal columns: row 0 holds date and time on the left and rating on the right,
            // and row 1 holds the theater details across both.
            sessionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            sessionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            sessionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            sessionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var sessionCalendarLayout = new StackLayout
            {
                Padding = new Thickness(7),
                Spacing = 2,
                BackgroundColor = Color.FromHex("#f0f0f0"),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Padding = new Thickness(0),
                        Spacing = 10,
                        Children =
                        {
                            new Image{ Source = "ic_calendar_small.png"},
                            new Label {Text = session.DayAndMonth.ToUpper(), Style = (Style) Application.Current.Resources["BlackNormalTextStyle"]}
                        }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Padding = new Thickness(0),
                        Spacing = 10,
                        Children =
                        {
                            new Image{ Source = "ic_clock_medium.png"},
                            new Label {Text = session.Date.ToString("HH:mm"), Style = (Style) Application.Current.Resources["BlackNormalTextStyle"]}
                        }
                    }
                }

            };

            sessionGrid.Children.Add(sessionCalendarLayout);

            var sessionRatingLayout = new StackLayout
            {
                Padding = new Thickness(7),
                Spacing = 8,
                BackgroundColor = Color.FromHex("#f0f0f0"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            // Only sessions that have already started, compared with local DateTime.Now, get stars
            // and a tap handler; a future session keeps an empty grey panel in column 1.
            if (session.Date <= DateTime.Now)
            {
                sessionRatingLayout.Children.Add(CreateStarsLayout(session));
                sessionRatingLayout.Children.Add(new Image { Source = "ic_do_you_like" });

                var tapRatingGestureRecognizer = new TapGestureRecognizer();
                tapRatingGestureRecognizer.Tapped += RatingTapGesture_Tapped;
                // The session travels as the parameter and comes back to RatingTapGesture_Tapped
                // as TappedEventArgs.Parameter.
                tapRatingGestureRecognizer.CommandParameter = session;
                sessionRatingLayout.GestureRecognizers.Add(tapRatingGestureRecognizer);
            }

            sessionGrid.Children.Add(sessionRatingLayout, 1, 0);

            var sessionContentLayout = new StackLayout
            {
                Padding = new Thickness(7),
                Spacing = 0,
                BackgroundColor = Color.FromHex("#f0f0f0"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    new Label {Text = session.Theater?.Name, Style = (Style) Application.Current.Resources["OrangeNormalTextStyle"]},
                    new Label {Text = session.Theater?.FullAddress, Style = (Style) Application.Current.Resources["NormalTextStyle"]}
                }
            };

            if (!string.IsNullOrEmpty(session.Description))
            {
                sessionContentLayout.Children.Add(new Label { Text = session.Description, Style = (Style) Application.Current.Resources["RedSmallMessageTextStyle"] });
            }

            sessionGrid.Children.Add(sessionContentLayout, 0, 1);
            // The span lets the content row fill both columns beneath the date and rating panels.
            Grid.SetColumnSpan(sessionContentLayout, 2);

            return sessionGrid;
        }

        private View CreateStarsLayout(Session session)
        {
            Grid grid = new Grid
            {
                Padding = new Thickness(0)
            };

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Setting the session as binding context lets each star's "Score" binding read that
            // session's Score.
            grid.BindingContext = session;

            //Stars
            for (int i = 1; i <= 5; i++)
            {
                var star = new Image();
                // The converter receives Score together with the star's position as a string, "1"
                // through "5", so each of the five images can be chosen separately.
                var starBinding = new Binding("Score", BindingMode.OneWay, new ScoreToStarImageConverter(),
                    i.ToString());
                star.SetBinding(Image.SourceProperty, starBinding);
                // Star i goes in column i - 1, so star 1 sits in column 0 and star 5 in column 4.
                grid.Children.Add(star, i - 1,0);
            }

            return grid;
        }


        private Session CurrentRatedSession
        {
            get { return _currentRatedSession; }
            set
            {
                // Setting the same session again raises no change notification.
                if (Equals(_currentRatedSession, value))
                {
                    return;
                }

                _currentRatedSession = value;
                // Raises PropertyChanged on the page itself, using the caller's property name.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Session rating Image tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RatingTapGesture_Tapped(object sender, EventArgs e)
        {
            // If the args are not TappedEventArgs or the parameter is not a Session, this becomes
            // null and the score copied to the page model falls back to 0.
            CurrentRatedSession = (e as TappedEventArgs)?.Parameter as Session;
            (BindingContext as ShowDetailPageModel).CurrentRatedScore = CurrentRatedSession?.Score ?? 0;

            // The popup title is the prefix plus the show name; with no session or show, only the
            // prefix is shown.
            PopupHelper.ShowPopup(this, "Puntua l'espectacle:\n" + CurrentRatedSession?.Show?.Name, popupContentsLayout, disableLayout, null,0.4, null, "Tanca" );
        }

        /// <summary>
        /// Session rating Score Image tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void StarScoreTapGesture_Tapped(object sender, EventArgs e)
        {
            var score = 0;
            // TryParse sets score to 0 when the parameter is missing or not a number, so the
            // subtraction below then gives -10.
            int.TryParse((e as TappedEventArgs)?.Parameter as string, out score);

            if (CurrentRatedSession != null)
            {
                // The stored score is the tap parameter minus 10; for example, a parameter of "13"
                // sets Score to 3.
                CurrentRatedSession.Score = score-10;
            }

            // The popup and its overlay are hidden before the await, so they close without waiting
            // for the rating to be sent.
            PopUp.DismissPopup();
			
	        if (disableLayout != null)
	        {
				disableLayout.IsVisible = false;
			}

            // The session sent is the one stored by the panel tap, whose Score was just updated.
            await (BindingContext as ShowDetailPageModel).SendSessionRating(CurrentRatedSession);

            // Cleared only after the send completes, so the next panel tap starts with no session
            // stored.
            CurrentRatedSession = null;
        }

		
    }
}
