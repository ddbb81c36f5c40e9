/*
 * Backs the organization detail page. Given an organization id, it reads the organization, its
 * shows and their recent sessions from the local database, fills the bindable lists, tells the
 * page to redraw its calendar and builds an image gallery from a semicolon-separated field.
 * Loading runs through LoadOrganizationCommand, whose IsBusy guard keeps two loads from
 * overlapping. Separate commands switch between the two tabs or open a show's detail page or an
 * external link. SendSessionRating posts a user's rating with device and optional location data to
 * the server.
 */
namespace Seltarel.FX.PageModels {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using FreshMvvm;
    using Base.Data;
    using Base.Models;
    using Plugin.Geolocator;
    using Base.Helpers;
    using Xamarin.Forms;
    using FX;
    using Pages;
    using MasterDetailPage = Pages.MasterDetailPage;

    public class OrganizationDetailPageModel : FreshBasePageModel {
        const int TAB_PASS = 1;
        const int TAB_CONTACT = 2;

        List<Show> _shows;
        bool _isBusy;
        List<Session> _sessions;
        Organization _organization;
        int _activeTab;
        ObservableCollection<GalleryImage> _imageGallery;
        bool _imageGalleryExists;

        public override void Init(object initData) {
            base.Init(initData);
            // The tab is set before loading starts, so the first tab is shown while data arrives.
            ExecuteShowTabCommand(TAB_PASS.ToString());
            // Execute runs the async command without awaiting it, so Init may return before the
            // organization is loaded.
            LoadOrganizationCommand.Execute((string)initData);
        }

        public OrganizationDetailPageModel() {
            Shows = new List<Show>();
        }

        public List<Show> Shows {
            get { return _shows; }
            set {
                if(Equals(Shows, value)) {
                    return;
                }
                _shows = value;
                RaisePropertyChanged(nameof(Shows));
            }
        }

        public bool IsBusy {
            get { return _isBusy; }
            set {
                if(_isBusy == value) {
                    return;
                }
                _isBusy = value;
                // Notifying LoadOrganizationCommand lets bindings re-query it whenever the busy
                // state flips.
                RaisePropertyChanged(nameof(LoadOrganizationCommand));
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public List<Session> Sessions {
            get { return _sessions; }
            private set {
                if(Equals(Sessions, value)) {
                    return;
                }
                _sessions = value;
                RaisePropertyChanged(nameof(Sessions));
            }
        }

        async Task LoadOrganization(string organizationId) {

            // A null or blank id returns before anything is cleared, so data from an earlier load
            // stays.
            if(String.IsNullOrWhiteSpace(organizationId)) {
                return;
            }

            // Fresh lists replace the old ones so that the setters raise change notifications.
            // Later Add calls do not notify, so the page is refreshed explicitly further down.
            Shows = new List<Show>();

            Sessions = new List<Session>();

            //Creating references for sessions that are sinces the beggining of last month
            var referenceDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);

            var database = new App12Database();
            var organization = await database.GetItemAsync<Organization>(e => e.Id == organizationId);
            Organization = organization;

            var shows = await database.GetItemsAsync<Show>(s => s.OrganizationId == organizationId);

            foreach(var show in shows) {

                //Fetching the sessios in separate query.
                var showSessions = await database.GetItemsAsync<Session, DateTime>(s => s.ShowId == show.ShowId, d => d.Date);

                foreach(var session in showSessions) {

                    // Only sessions from the reference date on are kept, and each gets its show,
                    // organization and theater attached for display.
                    if(session.Date >= referenceDate) {
                        session.Show = show;
                        session.Organization = await database.GetItemAsync<Organization>(o => o.Id == session.OrganizationId);
                        session.Theater = await database.GetItemAsync<Theater>(o => o.Id == session.TheaterId);

                        Sessions.Add(session);
                    }
                }
            }

            //Filling the Shows array
            foreach(var s in Sessions.OrderBy(x => x.Date)) {
                // Sessions are walked in date order and each show is added once, so Shows is
                // ordered by earliest kept session and a show without kept sessions is left out.
                if(Shows.FirstOrDefault(x => x.ShowId == s.ShowId) == null) {
                    Shows.Add(s.Show);
                }
            }

            //Refresh the calendar view
            ((OrganizationDetailPage)CurrentPage).LoadSessions(this);

            // The gallery flag is false when the organization was not found or has no gallery
            // value.
            ImageGalleryExists = (Organization != null && !string.IsNullOrEmpty(Organization.ImageGallery));
            if(ImageGalleryExists) {
                // Each semicolon-separated entry becomes one GalleryImage, so "a.jpg;b.jpg" gives
                // two images with those URLs.
                var images = Organization.ImageGallery.Split(';').ToList();
                ImageGallery = new ObservableCollection<GalleryImage>();
                foreach(var image in images) {
                    ImageGallery.Add(new GalleryImage { ImageUrl = image });
                }
            }
        }

        public static String Message { get; set; }

        public Organization Organization {
            get { return _organization; }
            private set {
                if(Equals(_organization, value)) {
                    return;
                }
                _organization = value;
                // SocialMediaVisible is computed from Organization, so it is re-announced whenever
                // the organization changes.
                RaisePropertyChanged(nameof(SocialMediaVisible));
                RaisePropertyChanged(nameof(Organization));
            }
        }

        public int ActiveTab {
            get { return _activeTab; }
            set {
                if(_activeTab == value) {
                    return;
                }
                _activeTab = value;
                // Both selection flags depend on ActiveTab and are re-announced with it.
                RaisePropertyChanged(nameof(PassisSelected));
                RaisePropertyChanged(nameof(ContactSelected));
                RaisePropertyChanged(nameof(ActiveTab));
            }
        }

        public ObservableCollection<GalleryImage> ImageGallery {
            get { return _imageGallery; }
            set {
                if(Equals(ImageGallery, value)) {
                    return;
                }
                _imageGallery = value;
                RaisePropertyChanged(nameof(ImageGallery));
            }
        }

        public bool ImageGalleryExists {
            get { return _imageGalleryExists; }
            set {
                if(_imageGalleryExists == value) {
                    return;
                }
                _imageGalleryExists = value;
                RaisePropertyChanged(nameof(ImageGalleryExists));
            }
        }

        public bool PassisSelected => ActiveTab == TAB_PASS;
        public bool ContactSelected => ActiveTab == TAB_CONTACT;

        public bool SocialMediaVisible {
            get {
                if(Organization == null) {
                    return false;
                }
                // True when at least one of the four social links has a value.
                return !String.IsNullOrEmpty(Organization.Facebook) || !String.IsNullOrEmpty(Organization.Twitter) || !String.IsNullOrEmpty(Organization.Youtube) || !String.IsNullOrEmpty(Organization.Instagram);
            }
        }
        #region Loadorganization Command

        Command _loadOrganizationCommand;

        public Command LoadOrganizationCommand => _loadOrganizationCommand ?? (_loadOrganizationCommand =
            new Command<string>(async param => await ExecuteLoadOrganizationCommand(param), param => !IsBusy));

        public async Task ExecuteLoadOrganizationCommand(string organizationId) {
            // Direct callers bypass CanExecute, so the busy check is repeated here.
            if(IsBusy) {
                return;
            }

            try {
                IsBusy = true;
                LoadOrganizationCommand.ChangeCanExecute();
                await LoadOrganization(organizationId);
            } finally {
                IsBusy = false;
                LoadOrganizationCommand.ChangeCanExecute();
            }
        }

        #endregion

        #region ShowTab

        Command _showTabCommand;

        public Command ShowTabCommand => _showTabCommand ?? (_showTabCommand =
            new Command<string>(param => ExecuteShowTabCommand(param), param => !CurrentPage.IsBusy));

        void ExecuteShowTabCommand(string selectedTab) {
            var activeTab = TAB_PASS;
            // A failed TryParse sets activeTab to 0, so the pass tab is restored; other numbers
            // are kept and select no tab.
            if(!Int32.TryParse(selectedTab, out activeTab)) {
                activeTab = TAB_PASS;
            }
            ActiveTab = activeTab;
        }

        #endregion

        #region OpenShow

        Command _openShowCommand;

        public Command OpenShowCommand => _openShowCommand ?? (_openShowCommand =
            new Command<string>(param => ExecuteOpenShowCommand(param), param => !CurrentPage.IsBusy));

        static async void ExecuteOpenShowCommand(string id) {
            // Navigation relies on the app's main page being the project's MasterDetailPage, which
            // pushes the show detail model with the id as init data.
            await (Application.Current.MainPage as MasterDetailPage).PushPage(typeof(ShowDetailPageModel), id);
        }

        #endregion

        #region OpenUri

        Command _openUriCommand;

        public Command OpenUriCommand => _openUriCommand ?? (_openUriCommand =
            new Command<string>(param => ExecuteOpenUriCommand(param), param => !CurrentPage.IsBusy));

        static void ExecuteOpenUriCommand(string uri) {
            try {
                // A null or malformed URI throws from the Uri constructor, and the link is not
                // opened.
                Device.OpenUri(new Uri(uri));
            } catch {}
        }

        #endregion

        #region Session Rating
        int _currentRatedScore;

        public int CurrentRatedScore {
            get { return _currentRatedScore; }
            set {
                if(_currentRatedScore == value) {
                    return;
                }
                _currentRatedScore = value;
                RaisePropertyChanged(nameof(CurrentRatedScore));
            }
        }

        public async Task SendSessionRating(Session session) {

            //Get the user Id
            var userDeviceId = Settings.DeviceId;

            //Get the Devices SO
            var userDeviceOS = Device.OS.ToString();

            //Get user's geolocation, if possible
            double? longitude = null;
            // Coordinates stay null when geolocation is unavailable or disabled, or when the
            // lookup times out or fails; the rating is still sent.
            double? latitude = null;
            var locator = CrossGeolocator.Current;
            if(locator.IsGeolocationAvailable && locator.IsGeolocationEnabled) {
                // Asks for a fix within 50 metres and gives up after 20 seconds.
                locator.DesiredAccuracy = 50;
                try {
                    var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(20));
                    if(position != null) {
                        latitude = position.Latitude;
                        longitude = position.Longitude;
                    }
                    
                } catch {
                }
            }

            // The updater targets the portal configured on the running App instance.
            var updater = new DatabaseUpdater(((App)Application.Current).PortalId);

            //Send the rating to the server
            await updater.SendSessionRating(session, userDeviceId, userDeviceOS, latitude, longitude);
        }
        #endregion

    }
}
