/*
 * Shows the details of one session, identified by the string id passed to Init. The load command
 * fetches the session and then attaches its show, organization and theater before publishing it
 * through Session. Loading is guarded by IsBusy. The two navigation commands push organization or
 * show detail pages and are disabled while the current page reports busy.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using FreshMvvm;
using Seltarel.Base.Models;
using Seltarel.Base.Data;
using Seltarel.FX.Pages;
using Command = Xamarin.Forms.Command;

namespace Seltarel.FX.PageModels
{
    public class SessionDetailPageModel : FreshBasePageModel
	{
        #region Init
        /// <summary>
        /// initData must be a string or null; any other type makes the cast throw
        /// InvalidCastException before loading starts.
        /// </summary>
        public override void Init(object initData)
		{
            base.Init(initData);

            LoadSessionCommand.Execute((string)initData);
        }
        #endregion

        #region Properties
        bool _isBusy;
        /// <summary>
        /// Notifies LoadSessionCommand along with IsBusy, because its CanExecute reads !IsBusy.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged(() => LoadSessionCommand);
                RaisePropertyChanged(() => IsBusy);
            }
        }

        Session _session;
        public Session Session
        {
            get { return _session; }
            private set
            {
                if (object.Equals(Session, value))
                    return;

                _session = value;
                RaisePropertyChanged(() => Session);
            }
        }

        /// <summary>
        /// Static, so a single value is shared by every instance of this page model.
        /// </summary>
        public static string Message { get; set; }
        #endregion

        #region Commands
        private Command _loadSessionCommand;
        public Command LoadSessionCommand
        {
            get
            {
                // The parameter is the session id. CanExecute ignores it and depends only on
                // IsBusy.
                return _loadSessionCommand ??
                      (_loadSessionCommand = new Xamarin.Forms.Command<string>(async (string param) => await ExecuteLoadSessionCommand(param),
                          (string param) => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Guards against re-entry itself, since Init calls Execute directly. Session is assigned
        /// only after the query returns and its show, organization and theater are attached. The
        /// finally block re-enables the command even if the query throws.
        /// </summary>
        public async Task ExecuteLoadSessionCommand(string sessionId)
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                LoadSessionCommand.ChangeCanExecute();
                App12Database database = new App12Database();
                // If no session has this id, session is null and the following lookup throws; the
                // finally block still runs, and Session keeps its earlier value.
                var session = await database.GetItemAsync<Session>(s => s.Id == sessionId);
                
                // The show is matched on ShowId, and the organization and theater on their Id. The
                // three lookups run one after another.
                session.Show = await database.GetItemAsync<Show>(s => s.ShowId == session.ShowId);
                session.Organization = await database.GetItemAsync<Organization>(o => o.Id == session.OrganizationId);
                session.Theater = await database.GetItemAsync<Theater>(o => o.Id == session.TheaterId);
                Session = session;
            }
            finally
            {
                IsBusy = false;
                LoadSessionCommand.ChangeCanExecute();
            }
        }

        private Command _openOrganizationCommand;
        public Command OpenOrganizationCommand
        {
            get
            {
                // Enablement follows the page's IsBusy (CurrentPage), not this model's IsBusy
                // flag.
                return _openOrganizationCommand ?? (_openOrganizationCommand = new Xamarin.Forms.Command<string>(param => ExecuteOpenOrganizationCommand(param), (string param) => { return !CurrentPage.IsBusy; }));
            }
        }

        /// <summary>
        /// Static async void, so the command does not wait for or observe the navigation, and
        /// errors from PushPage are not reported back to it. The main page must be a
        /// Pages.MasterDetailPage for the `as` cast to yield a page.
        /// </summary>
        private static async void ExecuteOpenOrganizationCommand(string id)
        {
            await (Application.Current.MainPage as Pages.MasterDetailPage).PushPage(typeof(OrganizationDetailPageModel), id);
        }

        private Command _openShowCommand;
        public Command OpenShowCommand
        {
            get
            {
                return _openShowCommand ?? (_openShowCommand = new Xamarin.Forms.Command<string>(param => ExecuteOpenShowCommand(param), (string param) => { return !CurrentPage.IsBusy; }));
            }
        }

        /// <summary>
        /// Same pattern as organization navigation, but the id is passed on to ShowDetailPageModel.
        /// </summary>
        private static async void ExecuteOpenShowCommand(string id)
        {
            await (Application.Current.MainPage as Pages.MasterDetailPage).PushPage(typeof(ShowDetailPageModel), id);
        }
        #endregion
    }
}
