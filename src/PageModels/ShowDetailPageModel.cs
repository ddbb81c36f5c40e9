/*
 * Builds the detail view of a show from the local database. Init selects the first tab and then
 * runs the load command with a show id. The command fetches that show, every show sharing its
 * reference code, and their sessions dated from the first day of the previous month onward, with
 * each session's organization and theater attached. It then collects the distinct organizations
 * and hands the model to ShowDetailPage.LoadSessions. Other commands switch tabs, open a URL,
 * navigate to an organization, and send a session rating through a DatabaseUpdater.
 */
using Seltarel.Base.Models;
using Seltarel.FX.Pages;
using FreshMvvm;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Seltarel.Base.Data;
using Plugin.Settings;
using Seltarel.Base.Helpers;
using Command = Xamarin.Forms.Command;

namespace Seltarel.FX.PageModels
{
    public class ShowDetailPageModel : FreshBasePageModel
	{
        #region Init
        /// <summary>
        /// Selecting tab 1 before loading means one tab flag is already true while data loads.
        /// initData must be a string show id, or the cast throws.
        /// </summary>
        public override void Init(object initData)
		{
            base.Init(initData);
            ExecuteShowTabCommand("1");
            LoadShowsCommand.Execute((string)initData);
        }
        #endregion

        #region Properties
        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged(() => LoadShowsCommand);
                RaisePropertyChanged(() => IsBusy);
            }
        }

        List<Organization> _organizations;
        public List<Organization> Organizations
        {
            get { return _organizations; }
            private set
            {
                if (object.Equals(Organizations, value))
                    return;

                _organizations = value;
                RaisePropertyChanged(() => Organizations);
            }
        }

        List<Session> _sessions;
        public List<Session> Sessions
        {
            get { return _sessions; }
            private set
            {
                if (object.Equals(Sessions, value))
                    return;

                _sessions = value;
                RaisePropertyChanged(() => Sessions);
            }
        }

        Show _show;
        public Show Show
        {
            get { return _show; }
            private set
            {
                if (object.Equals(_show, value))
                    return;

                _show = value;
                RaisePropertyChanged(() => Show);
            }
        }

        int _selectedTab;
        /// <summary>
        /// The three tab flags have no fields of their own and are derived from this value, so each
        /// is re-notified on every change. ActiveTab 2 makes PassisSelected true and the other two
        /// false. Any value outside 1–3 makes all three false.
        /// </summary>
        public int ActiveTab
        {
            get { return _selectedTab; }
            set
            {
                if (_selectedTab == value)
                    return;

                _selectedTab = value;
                RaisePropertyChanged(() => PessebreSelected);
                RaisePropertyChanged(() => PassisSelected);
                RaisePropertyChanged(() => ContactSelected);
                RaisePropertyChanged(() => ActiveTab);
            }
        }
        /// <summary>
        /// Static and shared by all instances; ExecuteOpenUrlCommand writes the error text here
        /// when a URL cannot be opened.
        /// </summary>
        public static string Message { get; set; }

        public bool PessebreSelected { get { return ActiveTab == 1; } }
        public bool PassisSelected { get { return ActiveTab == 2; } }
        public bool ContactSelected { get { return ActiveTab == 3; } }
        #endregion

        #region Commands
        private Command _loadShowsCommand;
        public Command LoadShowsCommand
        {
            get
            {
                return _loadShowsCommand ??
                      (_loadShowsCommand = new Xamarin.Forms.Command<String>(async (param) => await ExecuteLoadShowsCommand(param),
                          (param) => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Fresh Organizations and Sessions lists are assigned up front, and then filled with Add.
        /// List&lt;T&gt; raises no change notifications for those additions, which is why the page
        /// is handed the model explicitly at the end. The finally block clears IsBusy even if a
        /// query throws.
        /// </summary>
        public async Task ExecuteLoadShowsCommand(string showId)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                LoadShowsCommand.ChangeCanExecute();
                Organizations = new List<Organization>();
                Sessions = new List<Session>();
                IEnumerable<Show> shows;
                // Yields the first day of the previous month. Any day in March gives 1 February,
                // and any day in January gives 1 December of the previous year, because AddMonths
                // rolls the year.
                var referenceDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);

                // Load shows first so reference code can be retrieved
                App12Database database = new App12Database();
                // Show is published before the related data loads, and its ReferenceCode drives
                // the next query.
                Show = await database.GetItemAsync<Show>(s => s.ShowId == showId);

                // Load all shows with same reference code
                shows = await database.GetItemsAsync<Show>(s => s.ReferenceCode == Show.ReferenceCode);

                // Sessions are fetched per show ordered by Date, and appended show by show, so the
                // whole Sessions list is ordered within each show but not across shows.
                foreach (Show show in shows)
                {
                    IEnumerable<Session> showSessions = await database.GetItemsAsync<Session, DateTime>(s => s.ShowId == show.ShowId, d => d.Date);

                    foreach (Session session in showSessions)
                    {
                        // Sessions dated before the reference date are skipped. Kept sessions
                        // reuse the in-memory show object, and cost two further queries each.
                        if (session.Date >= referenceDate)
                        {
                            session.Show = show;
                            session.Organization = await database.GetItemAsync<Organization>(o => o.Id == session.OrganizationId);
                            session.Theater = await database.GetItemAsync<Theater>(o => o.Id == session.TheaterId);
                            Sessions.Add(session);
                        }
                    }
                }

                // Ordering by Date (OrderBy is stable) lists organizations in the order of their
                // earliest session. Duplicates are detected by Id, and sessions without a loaded
                // organization are skipped.
                foreach (Session s in Sessions.OrderBy(x => x.Date))
                {
                    if (s.Organization != null && Organizations.FirstOrDefault(x => x.Id == s.OrganizationId) == null)
                    {
                        Organizations.Add(s.Organization);
                    }
                }

                ((ShowDetailPage)CurrentPage).LoadSessions(this);
            }
            finally
            {
                IsBusy = false;
                LoadShowsCommand.ChangeCanExecute();
            }
        }

        private Command _showTabCommand;
        public Command ShowTabCommand
        {
            get { return _showTabCommand ?? 
                    (_showTabCommand = 
                    new Xamarin.Forms.Command<string>(
                        param => ExecuteShowTabCommand(param), 
                        (param) => { return !CurrentPage.IsBusy; }
                    )

                );
            }
        }

        /// <summary>
        /// int.TryParse writes 0 to selection when parsing fails, so the initial 1 does not
        /// survive. A null or non-numeric argument sets ActiveTab to 0, and all three tab flags
        /// read false.
        /// </summary>
        private void ExecuteShowTabCommand(string selectedTab)
        {

            int selection = 1;
            int.TryParse(selectedTab, out selection);
            ActiveTab = selection;
        }

        private Command _openUrlCommand;
        public Command OpenUrlCommand
        {
            get { return _openUrlCommand ??
                    (_openUrlCommand =
                    new Command<string>(
                        param => ExecuteOpenUrlCommand(param),
                        (param) => { return !CurrentPage.IsBusy; }
                    ));
            }
        }

        /// <summary>
        /// The Uri constructor throws for null, relative or malformed strings. Any exception is
        /// caught here and only recorded in the static Message, so the command itself never throws.
        /// </summary>
        private static void ExecuteOpenUrlCommand(string url)
        {
            try
            {
                Device.OpenUri(new Uri(url));
            }
            catch (Exception ex)
            {
                Message = String.Format("Error: {0}", ex.Message);
            }
        }

        private Command _openOrganizationCommand;
        public Command OpenOrganizationCommand
        {
            get
            {
                return _openOrganizationCommand ?? (_openOrganizationCommand = new Xamarin.Forms.Command<string>(param => ExecuteOpenOrganizationCommand(param), (string param) => { return !CurrentPage.IsBusy; }));
            }
        }

        /// <summary>
        /// Static async void; the navigation is not awaited by the command, and the main page must
        /// be a Pages.MasterDetailPage.
        /// </summary>
        private static async void ExecuteOpenOrganizationCommand(string id)
        {
            await (Application.Current.MainPage as Pages.MasterDetailPage).PushPage(typeof(OrganizationDetailPageModel), id);
        }
        #endregion

        #region Rating
        private int _currentRatedScore;

        /// <summary>
        /// Only stores and notifies the score; SendSessionRating does not read it.
        /// </summary>
        public int CurrentRatedScore
        {
            get { return _currentRatedScore; }
            set
            {
                if (_currentRatedScore == value)
                    return;

                _currentRatedScore = value;
                RaisePropertyChanged(() => CurrentRatedScore);
            }
        }

        /// <summary>
        /// Reads the stored device id and Device.RuntimePlatform, and passes both with the session
        /// to a DatabaseUpdater created for the app's PortalId. App.Current must be of type App, or
        /// the cast throws. Exceptions from the send propagate to the awaiting caller.
        /// </summary>
        public async Task SendSessionRating(Session session)
        {
            var deviceId = Settings.DeviceId;
            var devicePlatform = Device.RuntimePlatform;

            var updater = new DatabaseUpdater(((App)App.Current).PortalId);
            await updater.SendSessionRating(session, deviceId, devicePlatform);
        }

        #endregion
    }
}
