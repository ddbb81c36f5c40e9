/*
 * Builds this page's list of shows and sessions in code from an OrganizationDetailPageModel.
 * LoadSessions clears the container, then for each show stacks a tappable show header above the
 * sessions whose ShowId matches. Each session row shows its date, time and theater, and sessions
 * dated at or before now also get five stars bound to the session's Score. Tapping the stars
 * stores the session in CurrentRatedSession, copies its score into the page model's
 * CurrentRatedScore, and then opens the rating popup, so the popup opens already showing that
 * score.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Seltarel.Base.Models;

using Seltarel.FX.PageModels;
using Seltarel.FX.Converters;
using Seltarel.FX.Helpers;
using Seltarel.FX.Controls;

namespace Seltarel.FX.Pages
{
	public partial class OrganizationDetailPage : ContentPage
    {
        /// <summary>
        /// The session whose rating popup was opened last. The tap handler sets it and then reads
        /// it back for the popup title and the starting score.
        /// </summary>
        private Session _currentRatedSession;

        /// <summary>
        /// Clears the container first, so calling this again rebuilds the list instead of adding a
        /// second copy. Order follows pageModel.Shows. A show with no sessions gets only its
        /// header, and a session whose ShowId matches no show is never shown.
        /// </summary>
        public void LoadSessions(OrganizationDetailPageModel pageModel)
        {
            sessionsLayout.Children.Clear();

            foreach (Show show in pageModel.Shows)
            {
                StackLayout showStackLayout = new StackLayout
                {
                    Padding = new Thickness(10),
                    Spacing = 10,
                    BackgroundColor = Color.White
                };

                View showLayout = CreateShowLayout(show);
                showStackLayout.Children.Add(showLayout);

                // Scans every session once per show, so the work grows with shows times sessions.
                foreach (Session session in pageModel.Sessions.Where(s => s.ShowId == show.ShowId).ToList())
                {
                    View sessionLayout = CreateSessionLayout(session);
                    showStackLayout.Children.Add(sessionLayout);
                }

                this.sessionsLayout.Children.Add(showStackLayout);
            }
        }

        /// <summary>
        /// Builds a one-row header with star widths 2:7:1. For example, at 300 wide, the two 5-unit
        /// gaps leave 290, which splits into 58, 203 and 29 for the image, titles and arrow.
        /// </summary>
        private View CreateShowLayout(Show show)
        {
            Grid layout = new Grid()
            {
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 5
            };

            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(7, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            layout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            // The image, titles and arrow cells all share this one recognizer, so a tap on any of
            // them runs OpenShowCommand with the same ShowId.
            TapGestureRecognizer showTapGestureRecognizer = new TapGestureRecognizer();
            showTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenShowCommand"));
            showTapGestureRecognizer.CommandParameter = show.ShowId;

            StackLayout showImageLayout = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            // A null or empty URL uses the bundled default image at height 90. Otherwise a cached
            // image is loaded into a fixed 66 by 90 box.
            if (string.IsNullOrEmpty(show.ShowImageUrl))
            {
                showImageLayout.Children.Add(
                    new Image()
                    {
                        Source = "ic_default_image.png",
                        Aspect = Aspect.AspectFit,
                        HeightRequest = 90
                    });
            }
            else
            {
                showImageLayout.Children.Add(CreateCachedImage(show.ShowImageUrl, 66, 90));
            }

            showImageLayout.GestureRecognizers.Add(showTapGestureRecognizer);
            layout.Children.Add(showImageLayout, 0, 0);


            StackLayout titlesLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 0, 0, 0),
                Spacing = 0
            };

            titlesLayout.Children.Add(new Label() { Text = show.Name, Style = (Style)Application.Current.Resources["ShowTitleTextStyle"] });
            titlesLayout.Children.Add(new Label() { Text = show.Company, Style = (Style)Application.Current.Resources["NormalTextStyle"] });
            // A decorative line drawn between the company label and the genres label.
            titlesLayout.Children.Add(new Image() { Source = "ic_orange_line.png", HorizontalOptions = LayoutOptions.StartAndExpand });
            titlesLayout.Children.Add(new Label() { Text = show.Genres, Style = (Style)Application.Current.Resources["BlackNormalTextStyle"] });

            titlesLayout.GestureRecognizers.Add(showTapGestureRecognizer);
            layout.Children.Add(titlesLayout, 1, 0);


            StackLayout arrowLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Spacing = 0
            };
            arrowLayout.Children.Add(new Image() { Source = "ic_list_arrow.png", Aspect = Aspect.AspectFit });
            arrowLayout.GestureRecognizers.Add(showTapGestureRecognizer);
            layout.Children.Add(arrowLayout, 2, 0);

            return layout;
        }

        /// <summary>
        /// Two equal columns over two auto-height rows. Row 0 holds the date and time on the left
        /// and the rating panel on the right. Row 1 holds the theater details.
        /// </summary>
        private View CreateSessionLayout(Session session)
        {
            Grid layout = new Grid()
            {
                Padding = new Thickness(0),
                RowSpacing = 2,
                ColumnSpacing = 2
            };
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5, GridUnitType.Star) });
            layout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); // Dia i hora
            layout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); // Teatre i descripció

            StackLayout dayTimeInfoLayout = new StackLayout
            {
                Padding = new Thickness(7),
                Spacing = 2,
                BackgroundColor = Color.FromHex("#f0f0f0")
            };
            layout.Children.Add(dayTimeInfoLayout, 0, 0);

            StackLayout dayInfoLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            dayInfoLayout.Children.Add(new Image() { Source = "ic_calendar_small.png" });
            dayInfoLayout.Children.Add(new Label() { Text = session.DayAndMonth.ToUpper(), Style = (Style)Application.Current.Resources["BlackNormalTextStyle"] });
            dayTimeInfoLayout.Children.Add(dayInfoLayout);

            StackLayout timeInfoLayout = new StackLayout()
            {
                Padding = new Thickness(0),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            timeInfoLayout.Children.Add(new Image() { Source = "ic_clock_medium.png" });
            // The HH:mm format gives a 24-hour time, so 9:05 PM shows as 21:05.
            timeInfoLayout.Children.Add(new Label() { Text = session.Date.ToString("HH:mm"), Style = (Style)Application.Current.Resources["BlackNormalTextStyle"] });
            dayTimeInfoLayout.Children.Add(timeInfoLayout);

            // This panel is added even for future sessions. It then stays an empty grey cell,
            // which keeps the row's layout the same.
            StackLayout starRatingLayout = new StackLayout()
            {
                Padding = new Thickness(7),
                Spacing = 8,
                BackgroundColor = Color.FromHex("#f0f0f0"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };


            // Compared with local time once, when the row is built. A session that starts while
            // the page is open stays unrateable until LoadSessions runs again.
            if (session.Date <= DateTime.Now)
            {
                starRatingLayout.Children.Add(CreateStarsLayout(session));

                starRatingLayout.Children.Add(new Image { Source = "ic_do_you_like" });
                TapGestureRecognizer ratingTapGestureRecognizer = new TapGestureRecognizer();
                ratingTapGestureRecognizer.Tapped += RatingTapGesture_Tapped;
                // No command is set. The session reaches RatingTapGesture_Tapped through
                // TappedEventArgs.Parameter.
                ratingTapGestureRecognizer.CommandParameter = session;
                starRatingLayout.GestureRecognizers.Add(ratingTapGestureRecognizer);
            }

            layout.Children.Add(starRatingLayout, 1, 0);


            StackLayout showInfoLayout = new StackLayout()
            {
                Padding = new Thickness(7),
                Spacing = 0,
                BackgroundColor = Color.FromHex("#f0f0f0"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };
            // With the null-conditional operator, a session without a theater gets empty labels.
            showInfoLayout.Children.Add(new Label() { Text = session.Theater?.Name, Style = (Style)Application.Current.Resources["OrangeNormalTextStyle"] });
            showInfoLayout.Children.Add(new Label() { Text = session.Theater?.FullAddress, Style = (Style)Application.Current.Resources["NormalTextStyle"] });
            if (!string.IsNullOrEmpty(session.Description))
            {
                showInfoLayout.Children.Add(new Label() { Text = session.Description, Style = (Style)Application.Current.Resources["RedSmallMessageTextStyle"] });
            }
            layout.Children.Add(showInfoLayout, 0, 1);
            // The details cell spans both columns, so the theater information uses the full row
            // width.
            Grid.SetColumnSpan(showInfoLayout, 2);

            return layout;
        }

        /// <summary>
        /// Wraps a cached remote image in a grid with a fixed width or height only when that value
        /// is positive. Zero or a negative value leaves that dimension sized automatically.
        /// </summary>
        private View CreateCachedImage(string imageUrl, double widthRequest, double heightRequest)
        {
            Grid layout = new Grid()
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };

            if (widthRequest > 0)
                layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = widthRequest });
            if (heightRequest > 0)
                layout.RowDefinitions.Add(new RowDefinition() { Height = heightRequest });

            var image = new FFImageLoading.Forms.CachedImage();
            // AspectFill crops the picture so it covers the whole box. DownsampleToViewSize
            // decodes it at view size rather than at full resolution.
            image.Aspect = Aspect.AspectFill;
            image.DownsampleToViewSize = true;
            image.Source = imageUrl;
            layout.Children.Add(image);

            return layout;
        }

        /// <summary>
        /// Five equal columns, one per star. The grid's binding context is the session, so each
        /// star's Source binding reads Session.Score. The converter receives the star index 1 to 5
        /// as a string and uses it to pick that star's image. Being OneWay, the stars update only
        /// if the session reports a change to Score.
        /// </summary>
        private View CreateStarsLayout(Session session)
        {
            Grid layout = new Grid
            {
                Padding = new Thickness(0),
            };

            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            layout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            layout.BindingContext = session;

            for (int i = 1; i <= 5; i++)
            {
                Image starImage = new Image();
                var imageBinding = new Binding("Score", BindingMode.OneWay, new ScoreToStarImageConverter(), i.ToString());
                starImage.SetBinding(Image.SourceProperty, imageBinding);

                // Star i goes into column i - 1, so stars 1 to 5 fill columns 0 to 4.
                layout.Children.Add(starImage, i - 1, 0);
            }

            return layout;
        }

        private Session CurrentRatedSession
        {
            get => _currentRatedSession;
            set
            {
                // object.Equals accepts null on either side. Setting the same session again skips
                // the change notification.
                if (Equals(_currentRatedSession, value))
                    return;
                _currentRatedSession = value;
                OnPropertyChanged(nameof(CurrentRatedSession));
            }
        }

        /// <summary>
        /// If the tap parameter is not a Session, CurrentRatedSession becomes null. The score is
        /// then set to 0 and the title shows no show name. The score is set before the popup opens
        /// so that popupContentsLayout shows it at once, while disableLayout is passed along with
        /// the popup.
        /// </summary>
        private void RatingTapGesture_Tapped(object sender, EventArgs e)
        {
            // Get session
            TappedEventArgs te = e as TappedEventArgs;
            CurrentRatedSession = te?.Parameter as Session;

            // Update popup layout
            (BindingContext as OrganizationDetailPageModel).CurrentRatedScore = (CurrentRatedSession != null) ? CurrentRatedSession.Score : 0;

            PopupHelper.ShowPopup(this, $"Puntua l'espectacle:\n{CurrentRatedSession?.Show?.Name}", popupContentsLayout, disableLayout, closeButtonText: "Tanca");
        }
    }
}
