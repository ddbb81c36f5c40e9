/*
 * Backs a calendar search of sessions held in the local database. Init starts loading the days
 * that have any session into SpecialDates. Choosing a day runs DateCommand, which lists that day's
 * sessions, or the next later ones if it has none. Each listed session gets its show, theatre and
 * organization attached, and the sessions are grouped by calendar day into SessionGroups. IsBusy
 * guards DateCommand through both its can-execute check and an early return.
 */
namespace Seltarel.FX.PageModels {
    using FreshMvvm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Base.Data;
    using Base.Models;
    using Xamarin.Forms;
    using XamForms.Controls;

    public class ShowSearchCalendarPageModel : FreshBasePageModel {
        /// <summary>
        /// How many of the nearest later sessions are listed when the chosen day has none.
        /// </summary>
        const int NEAREST_SESSIONS = 10;

        bool _isBusy;
        List<SpecialDate> _specialDates;
        DateTime? _selectedDate;
        ObservableCollection<SessionGroup> _sessionGroups;
        bool _notSessionsFound;
        bool _sessionSelected;

        public override void Init(object initData) {
            base.Init(initData);
            IsBusy = false;
            // Execute runs the async load only up to its first await, so Init returns before
            // SpecialDates is filled.
            LoadSpecialDatesCommand.Execute(null);
        }

        public bool IsBusy {
            get { return _isBusy; }
            set {
                if(_isBusy == value) {
                    return;
                }
                _isBusy = value;
                // Raising DateCommand makes bindings read the command again, and its can-execute
                // depends on IsBusy.
                RaisePropertyChanged(nameof(DateCommand));
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// The days that have sessions, marked on the calendar.
        /// </summary>
        public List<SpecialDate> SpecialDates {
            get { return _specialDates; }
            private set {
                // The check compares references, and each load builds a new list, so every load
                // raises the change.
                if(Equals(SpecialDates, value)) {
                    return;
                }
                _specialDates = value;
                RaisePropertyChanged(nameof(SpecialDates));
            }
        }

        public DateTime? SelectedDate {
            get { return _selectedDate; }
            set {
                if(Equals(_selectedDate, value)) {
                    return;
                }
                _selectedDate = value;
                RaisePropertyChanged(nameof(SelectedDate));
            }
        }

        public ObservableCollection<SessionGroup> SessionGroups {
            get { return _sessionGroups; }
            private set {
                if(Equals(SessionGroups, value)) {
                    return;
                }
                _sessionGroups = value;
                RaisePropertyChanged(nameof(SessionGroups));
            }
        }

        /// <summary>
        /// Set when the chosen day has no sessions and the nearest later ones are listed instead.
        /// </summary>
        public bool NotSessionsFound {
            get { return _notSessionsFound; }
            private set {
                if(_notSessionsFound == value) {
                    return;
                }
                _notSessionsFound = value;
                RaisePropertyChanged(nameof(NotSessionsFound));
            }
        }

        /// <summary>
        /// Set once the sessions of a chosen day are listed; the rows show only then.
        /// </summary>
        public bool SessionSelected {
            get { return _sessionSelected; }
            private set {
                if(_sessionSelected == value) {
                    return;
                }
                _sessionSelected = value;
                RaisePropertyChanged(nameof(SessionSelected));
            }
        }

        #region SpecialDates Command

        Command _loadSpecialDatesCommand;

        public Command LoadSpecialDatesCommand => _loadSpecialDatesCommand ?? (_loadSpecialDatesCommand =
            new Command(async () => await ExecuteLoadSpecialDatesCommand(), () => !IsBusy));

        /// <summary>
        /// This load does not set IsBusy, so DateCommand stays usable while it runs. Times are cut
        /// to their date and repeats dropped, so a day with three sessions gives one marked date.
        /// </summary>
        async Task ExecuteLoadSpecialDatesCommand() {
            var database = new App12Database();
            var sessions = await database.GetItemsAsync<Session>();
            SpecialDates = sessions.Select(s => s.Date.Date).Distinct().OrderBy(d => d)
                .Select(d => new SpecialDate(d) { BackgroundColor = Color.FromHex("#f67a3c"), TextColor = Color.White, Selectable = true })
                .ToList();
        }

        #endregion

        #region Date Command

        Command _dateCommand;

        public Command DateCommand => _dateCommand ?? (_dateCommand =
            new Command<DateTime>(async date => await ExecuteDateCommand(date), date => !IsBusy));

        /// <summary>
        /// Lists the chosen day's sessions grouped by date; a day without sessions lists the
        /// nearest later ones instead.
        /// </summary>
        public async Task ExecuteDateCommand(DateTime date) {
            if(IsBusy) {
                return;
            }

            try {
                IsBusy = true;
                DateCommand.ChangeCanExecute();
                SessionSelected = false;

                // The window runs from the day's midnight up to but excluding the next midnight,
                // so a date picked at 14:30 still matches that whole day.
                var day = date.Date;
                var nextDay = day.AddDays(1);
                var database = new App12Database();
                var sessions = (await database.GetItemsAsync<Session, DateTime>(s => s.Date >= day && s.Date < nextDay, s => s.Date)).ToList();
                NotSessionsFound = sessions.Count == 0;
                if(NotSessionsFound) {
                    // The fallback starts at the next midnight, and Take keeps the first ten of
                    // the returned sessions.
                    sessions = (await database.GetItemsAsync<Session, DateTime>(s => s.Date >= nextDay, s => s.Date)).Take(NEAREST_SESSIONS).ToList();
                }

                var groups = new ObservableCollection<SessionGroup>();
                // Each session needs three more awaited lookups, so ten sessions cost thirty
                // queries before SessionGroups is set.
                foreach(var session in sessions) {
                    session.Show = await database.GetItemAsync<Show>(s => s.ShowId == session.ShowId);
                    session.Theater = await database.GetItemAsync<Theater>(t => t.Id == session.TheaterId);
                    session.Organization = await database.GetItemAsync<Organization>(o => o.Id == session.OrganizationId);
                    // Groups are keyed by calendar day and kept in the order their first session
                    // arrives. The fallback list can therefore yield several groups.
                    var group = groups.FirstOrDefault(g => g.Date == session.Date.Date);
                    if(group == null) {
                        group = new SessionGroup(session.Date.Date);
                        groups.Add(group);
                    }
                    group.Add(session);
                }
                // This is a new collection each time, so the setter's reference check always lets
                // the change through.
                SessionGroups = groups;
                SessionSelected = true;
            } finally {
                // This runs even when a lookup throws, which resets IsBusy. SessionSelected then
                // stays false.
                IsBusy = false;
                DateCommand.ChangeCanExecute();
            }
        }

        #endregion
    }
}
