/*
 * Home-screen page model that lists upcoming sessions and opens three search pages. Init runs the
 * refresh command, which first fills Sessions from the local database, then has DatabaseUpdater
 * update that database and refills the list. IsBusy is the shared guard: refresh and page pushes
 * set it while they run, and every command's can-execute returns false while it is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Seltarel.Base.Data;
using Seltarel.Base.Models;
using FreshMvvm;
using Xamarin.Forms;

namespace Seltarel.FX.PageModels
{
    public class HomePageModel : FreshBasePageModel
    {
        private bool _isBusy;
        private Command _calendarPageCommand;
        private Command _mapPageCommand;
        private Command _listPageCommand;
        private Command _refreshCommand;

        public HomePageModel()
        {
            
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            IsBusy = false;
            // The command's async lambda returns at its first await, so Init finishes before the
            // sessions have loaded.
            RefreshCommand.Execute(null);
        }


        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                    return;
                _isBusy = value;
                // Property-changed events are raised for the four command properties as well as
                // for IsBusy whenever the flag flips.
                RaisePropertyChanged(nameof(CalendarPageCommand));
                RaisePropertyChanged(nameof(MapPageCommand));
                RaisePropertyChanged(nameof(ListPageCommand));
                RaisePropertyChanged(nameof(RefreshCommand));
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        private ObservableCollection<Session> _sessions;

        public ObservableCollection<Session> Sessions
        {
            get => _sessions;
            private set
            {
                if (Equals(Sessions, value))
                    return;
                _sessions = value;
                RaisePropertyChanged(nameof(Sessions));
            }
        }

        private  bool _haveNextSessions;

        public bool HaveNextSessions
        {
            private set
            {
                if (_haveNextSessions == value)
                    return;
                _haveNextSessions = value;
                RaisePropertyChanged(nameof(HaveNextSessions));
            }
            get => _haveNextSessions;
        }

        private async Task LoadSessions()
        {
            var database = new App12Database();
            // Keeps sessions whose Date is later than today's midnight, ordered by Date. For
            // example, a session today at 10:00 is kept, but one stamped exactly at today's 00:00
            // is not.
            var sessions = await database.GetItemsAsync<Session,DateTime>(x => x.Date > DateTime.Today,x=>x.Date);
            if (Sessions == null)
                Sessions = new ObservableCollection<Session>();
            // The existing collection is cleared and refilled rather than replaced, so anything
            // bound to it updates through collection-change events.
            Sessions.Clear();
            foreach (var session in sessions)
            {
                // Three awaited lookups run one after another for each session, so 10 sessions
                // cost 30 queries. A session is added only after all three references are set.
                session.Show = await database.GetItemAsync<Show>(s => s.ShowId == session.ShowId);
                session.Theater = await database.GetItemAsync<Theater>(t => t.Id == session.TheaterId);
                session.Organization = await database.GetItemAsync<Organization>(o => o.Id == session.OrganizationId);
                Sessions.Add(session);
            }
        }

        public Command CalendarPageCommand
        {
            get { return _calendarPageCommand ?? (_calendarPageCommand = new Command(() =>
            {
                ExecutePushPageCommand(typeof(ShowSearchCalendarPageModel));
            }, () => !IsBusy)); }
        }

        public Command MapPageCommand
        {
            get
            {
                return _mapPageCommand ?? (_mapPageCommand = new Command(() =>
                {
                    ExecutePushPageCommand(typeof(OrganizationSearchMapPageModel));

                }, () => !IsBusy));
            }
        }

        public Command ListPageCommand
        {
            get
            {
                return _listPageCommand ?? (_listPageCommand = new Command(() =>
                {
                    ExecutePushPageCommand(typeof(ShowSearchGenrePageModel));
                }, () => !IsBusy));
            }
        }

        /// <summary>
        /// A second tap while a push is in flight is ignored, and finally clears IsBusy even if
        /// PushPage throws.
        /// </summary>
        public async void ExecutePushPageCommand(Type page)
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                await (Application.Current.MainPage as Pages.MasterDetailPage).PushPage(page, null);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public Command RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new Command(async () =>
                {
                    await ExecuteRefreshCommand();
                }, () => !IsBusy));
            }
        }

        public async Task ExecuteRefreshCommand()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                // Refresh disables its own command straight away by calling ChangeCanExecute after
                // setting the flag.
                RefreshCommand.ChangeCanExecute();
                var service = new DatabaseUpdater(((App) Application.Current).PortalId);
                // Loading before the update shows locally stored sessions without waiting for the
                // update to finish.
                await LoadSessions();
                // ContinueWith reloads the sessions whether the update succeeded or failed. Unwrap
                // makes this await wait for that inner reload, not just for the continuation to
                // start.
                await service.UpdateDatabaseAsync().ContinueWith(antecedent => LoadSessions()).Unwrap();
            }
            finally
            {
                // The flag is reset and the command re-enabled even when loading or updating
                // throws.
                IsBusy = false;
                RefreshCommand.ChangeCanExecute();
            }
        }
    }
}
