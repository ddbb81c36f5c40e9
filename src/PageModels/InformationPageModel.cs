/*
 * Drives a three-tab information page: the active tab is held as a number and exposed as one
 * boolean per tab for the view to bind to, and external links can be opened. The first tab comes
 * from the navigation init data and later switches come through ShowTabCommand. Both go through
 * ExecuteShowTabCommand, so they share the same parsing and fallback rules.
 */
namespace Seltarel.FX.PageModels {
    using FreshMvvm;
    using System;
    using Base;
    using Xamarin.Forms;
    public class InformationPageModel : FreshBasePageModel {
        const int TAB_INFO = 1;
        const int TAB_HISTORY = 2;
        const int TAB_CONTACTS = 3;

        int _currentTab;

        public override void Init(object initData) {
            base.Init(initData);
            // The init data is cast to string, so a non-string value throws here, while null falls
            // back to the info tab.
            ExecuteShowTabCommand((string)initData);
        }

        int ActiveTab {
            get { return _currentTab; }
            set {
                if(_currentTab == value) {
                    return;
                }
                _currentTab = value;
                RaisePropertyChanged(nameof(InfoSelected));
                RaisePropertyChanged(nameof(HistorySelected));
                RaisePropertyChanged(nameof(ContactsSelected));
                RaisePropertyChanged(nameof(ActiveTab));
            }
        }

        public bool InfoSelected => ActiveTab == TAB_INFO;
        public bool HistorySelected => ActiveTab == TAB_HISTORY;
        public bool ContactsSelected => ActiveTab == TAB_CONTACTS;
        
        #region ShowTab

        Command _showTabCommand;

        public Command ShowTabCommand => _showTabCommand ?? (_showTabCommand =
            new Command<string>(param => ExecuteShowTabCommand(param), param => !CurrentPage.IsBusy));

        void ExecuteShowTabCommand(string selectedTab) {
            var activeTab = TAB_INFO;
            // A failed TryParse sets activeTab to 0, so the default is put back here.
            if(!Int32.TryParse(selectedTab, out activeTab)) {
                activeTab = TAB_INFO;
            }
            ActiveTab = activeTab;
        }

        #endregion

        #region OpenUri

        Command _openUriCommand;

        public Command OpenUriCommand => _openUriCommand ?? (_openUriCommand =
            new Command<string>(param => ExecuteOpenUriCommand(param), param => !CurrentPage.IsBusy));

        static void ExecuteOpenUriCommand(string uri) {
            try {
                Device.OpenUri(new Uri(uri));
            } catch {}
        }

        #endregion
    }
}
