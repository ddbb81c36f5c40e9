/*
 * Lists organizations from the local database, optionally narrowed by a case-insensitive name
 * filter. Init clears the filter and starts a load through LoadOrganizationsCommand. That command
 * uses IsBusy to block overlapping loads and to disable itself while one runs.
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

    public class OrganizationSearchListPageModel : FreshBasePageModel {
        bool _isBusy;
        string _filter;
        ObservableCollection<Organization> _organizations;

        public override void Init(object initData) {
            base.Init(initData);
            // IsBusy is reset so the load started below is not blocked by a busy state left from
            // an earlier use of this model.
            IsBusy = false;
            // An empty filter makes the first load return every organization.
            Filter = String.Empty;
            LoadOrganizationsCommand.Execute(null);
        }

        public bool IsBusy {
            get { return _isBusy; }
            set {
                if(_isBusy == value) {
                    return;
                }
                _isBusy = value;
                RaisePropertyChanged(nameof(LoadOrganizationsCommand));
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public String Filter {
            get { return _filter; }
            set {
                if(string.Equals(_filter, value)) {
                    return;
                }
                // Changing the filter does not reload; the list changes only when
                // LoadOrganizationsCommand runs again.
                _filter = value;
                RaisePropertyChanged(nameof(Filter));
            }
        }

        public ObservableCollection<Organization> Organizations {
            get { return _organizations; }
            private set {
                if(Equals(Organizations, value)) {
                    return;
                }
                _organizations = value;
                RaisePropertyChanged(nameof(Organizations));
            }
        }

        #region OrganizationsOrderedByName Command

        Command _loadOrganizationsCommand;

        public Command LoadOrganizationsCommand => _loadOrganizationsCommand ?? (_loadOrganizationsCommand =
            new Command(async () => await ExecuteLoadOrganizationsCommand(), () => !IsBusy));

        async Task ExecuteLoadOrganizationsCommand() {
            // Direct calls skip CanExecute, so the busy state is checked again here.
            if(IsBusy) {
                return;
            }

            try {
                IsBusy = true;
                // IsBusy stays set during the 200 ms pause below, so repeated taps are rejected.
                LoadOrganizationsCommand.ChangeCanExecute();

                //Delay to allow animation to complete
                await Task.Delay(200);

                var orgs = new List<Organization>();

                var database = new App12Database();
                if(String.IsNullOrEmpty(Filter)) {
                    orgs.AddRange(await database.GetItemsAsync<Organization, string>(s => true, s => s.Name));
                } else {
                    var filter = (Filter ?? "").ToLower();
                    // Both sides are lower-cased, so "the" matches a name containing "The".
                    orgs.AddRange(await database.GetItemsAsync<Organization, string>(s => s.Name.ToLower().Contains(filter), s => s.Name));
                }


                // The existing collection is cleared and refilled rather than replaced, so views
                // bound to it update in place.
                if(Organizations == null) {
                    Organizations = new ObservableCollection<Organization>();
                } else {
                    Organizations.Clear();
                }

                foreach(var org in orgs) {
                    Organizations.Add(org);
                }
            } finally {
                // finally re-enables the command even when the query throws.
                IsBusy = false;
                LoadOrganizationsCommand.ChangeCanExecute();
            }
        }
        #endregion
    }
}
