/*
 * Backs a name search over the stored shows. LoadShowsCommand reads into Shows either all shows or
 * those whose name contains Filter. Setting Filter only raises a change, so the command must run
 * again to apply a new filter.
 */
namespace Seltarel.FX.PageModels {
    using FreshMvvm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Base.Data;
    using Base.Models;
    using Xamarin.Forms;

    public class ShowSearchListPageModel : FreshBasePageModel {
        bool _isBusy;
        string _filter;
        ObservableCollection<Show> _shows;

        public override void Init(object initData) {
            base.Init(initData);
            // An empty filter makes the first load list every show by name.
            IsBusy = false;
            Filter = String.Empty;
            LoadShowsCommand.Execute(null);
        }

        public bool IsBusy {
            get { return _isBusy; }
            set {
                if(_isBusy == value) {
                    return;
                }
                _isBusy = value;
                // Raising LoadShowsCommand makes bindings read the command again and pick up its
                // changed can-execute state.
                RaisePropertyChanged(nameof(LoadShowsCommand));
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public String Filter {
            get { return _filter; }
            set {
                if(string.Equals(_filter, value)) {
                    return;
                }
                _filter = value;
                RaisePropertyChanged(nameof(Filter));
            }
        }

        public ObservableCollection<Show> Shows {
            get { return _shows; }
            private set {
                if(Equals(Shows, value)) {
                    return;
                }
                _shows = value;
                RaisePropertyChanged(nameof(Shows));
            }
        }

        #region ShowsOrderedByName Command

        Command _loadShowsCommand;

        public Command LoadShowsCommand => _loadShowsCommand ?? (_loadShowsCommand =
            new Command(async () => await ExecuteLoadShowsCommand(), () => !IsBusy));

        /// <summary>
        /// Returns at once while a load runs. The finally block clears IsBusy even if the query
        /// throws, so a failed load does not lock the command.
        /// </summary>
        async Task ExecuteLoadShowsCommand() {
            if(IsBusy) {
                return;
            }

            try {
                IsBusy = true;
                LoadShowsCommand.ChangeCanExecute();

                var shows = new List<Show>();

                var database = new App12Database();
                // An empty filter lists all shows; otherwise a case-insensitive part of the name.
                if(String.IsNullOrEmpty(Filter)) {
                    shows.AddRange(await database.GetItemsAsync<Show, string>(s => true, s => s.Name));
                } else {
                    // Both sides are lowered, so the filter "Ham" matches "HAMLET" and "hamlet".
                    var filter = Filter.ToLower();
                    shows.AddRange(await database.GetItemsAsync<Show, string>(s => s.Name.ToLower().Contains(filter), s => s.Name));
                }

                // The collection is reused and refilled, so a bound list keeps the same instance
                // and sees each change.
                if(Shows == null) {
                    Shows = new ObservableCollection<Show>();
                } else {
                    Shows.Clear();
                }

                foreach(var show in shows) {
                    Shows.Add(show);
                }
            } finally {
                IsBusy = false;
                LoadShowsCommand.ChangeCanExecute();
            }
        }
        #endregion
    }
}
