/*
 * Loads every theater from the local database into an observable collection and holds the map
 * state: a centre and radius, a pair of coordinates, a name and a warning flag. Init sets a fixed
 * starting map area and then runs the load command, which loads theaters before it awaits
 * GetLocation, with IsBusy blocking a second run while one is in progress. GetPins turns the
 * loaded theaters into one map pin per distinct address, labelled with the owning organization's
 * name. Tapping a pin looks the organization up again by that label and pushes its detail page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Seltarel.FX.Pages;
using Seltarel.Base.Data;
using Seltarel.Base.Models;
using Xamarin.Forms;
using FreshMvvm;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Command = Xamarin.Forms.Command;

namespace Seltarel.FX.PageModels
{
    public partial class OrganizationSearchMapPageModel : FreshBasePageModel
	{
		/// <summary>
		/// Sets the map area before loading, so the map has a region to show while theaters and
		/// location are still being fetched. The command is executed with a null parameter.
		/// </summary>
		public override void Init(object initData)
		{
            base.Init(initData);
            MapInfo = new MapInfo() { Latitude = 41.6667, Longitude = 1.7, Radius = 125000 };
            LoadTheatersCommand.Execute(null);
        }

        #region Properties
        bool _isBusy;
        /// <summary>
        /// Besides IsBusy itself, change notifications are raised for both command properties,
        /// whose CanExecute delegates read !IsBusy.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged(() => LoadTheatersCommand);
                RaisePropertyChanged(() => HideWarningCommand);
                RaisePropertyChanged(() => IsBusy);
            }
        }

        ObservableCollection<Theater> _theaters;
        /// <summary>
        /// ObservableCollection does not override Equals, so this guard compares references;
        /// assigning the same instance is ignored.
        /// </summary>
        public ObservableCollection<Theater> Theaters
        {
            get { return _theaters; }
            private set
            {
                if (object.Equals(Theaters, value))
                    return;

                _theaters = value;
                RaisePropertyChanged(() => Theaters);
            }
        }

        private MapInfo _mapInfo;
        public MapInfo MapInfo
        {
            get { return _mapInfo; }
            set
            {
                if (object.Equals(_mapInfo, value))
                    return;
                _mapInfo = value;
                RaisePropertyChanged(() => MapInfo);
            }
        }

        private bool _isGeolocalized;
        public bool IsGeolocalized
        {
            get { return _isGeolocalized; }
            set
            {
                if (_isGeolocalized == value)
                    return;

                _isGeolocalized = value;
                RaisePropertyChanged(() => IsGeolocalized);
            }
        }

        private bool _showWarning;
        public bool ShowWarning
        {
            get { return _showWarning; }
            set
            {
                if (_showWarning == value)
                    return;

                _showWarning = value;
                RaisePropertyChanged(() => ShowWarning);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The query result is buffered in a plain list first, and the existing collection is
        /// cleared and refilled rather than replaced, so views bound to that instance get Clear and
        /// Add notifications. A new collection is created only on the first load. Clear runs after
        /// the await, so if the query throws, the previously shown theaters stay in place.
        /// </summary>
        async Task LoadTheaters()
        {
            List<Theater> theaters = new List<Theater>();
            App12Database database = new App12Database();
            theaters.AddRange(await database.GetItemsAsync<Theater>());
            if (Theaters == null)
            {
                Theaters = new ObservableCollection<Theater>();
            }
            Theaters.Clear();
            foreach (Theater theater in theaters)
            {
                Theaters.Add(theater);
            }
        }
        #endregion

        #region Pins
        /// <summary>
        /// Needs Theaters to be non-null, since the foreach over a null collection throws.
        /// Deduplication keeps the first theater for each Address in collection order: with three
        /// theaters where two share an address, two pins result. Each kept theater costs one
        /// organization query, awaited one after another. If no organization matches, the pin's
        /// Name is null.
        /// </summary>
        private async Task<List<Pin>> GetPins()
        {
            List<Pin> pins = new List<Pin>();
            
            // Remove theaters with duplicate addresses
            List<Theater> theaters = new List<Theater>();
            foreach (Theater theater in Theaters)
            {
                // FirstOrDefault returns null when no kept theater has this address yet. The scan
                // makes deduplication grow quadratically with the number of theaters.
                if (theaters.FirstOrDefault(x => x.Address == theater.Address) == null)
                {
                    theaters.Add(theater);
                }
            }

            App12Database database = new App12Database();
            foreach (Theater theater in theaters)
            {
                Organization organization = await database.GetItemAsync<Organization>(o => o.Id == theater.OrganizationId);
                Pin pin = new Pin()
                {
                    Latitude = theater.Latitude,
                    Longitude = theater.Longitude,
                    Name = organization?.Name,
                    Clicked = Pin_Clicked
                };
                pins.Add(pin);
            }
            
            return pins;
        }

        /// <summary>
        /// An async void event handler, so exceptions are not returned to the raiser. The sender
        /// must be a Xamarin.Forms.Maps.Pin, and its Label is matched against organization names.
        /// If several organizations share a name, GetFirstItemAsync decides which one opens. If
        /// none matches, nothing happens.
        /// </summary>
        public async void Pin_Clicked(object sender, EventArgs e)
        {
            App12Database database = new App12Database();
            var orgName = (sender as Xamarin.Forms.Maps.Pin).Label;
            Organization organization = await database.GetFirstItemAsync<Organization, string>(o => o.Name == orgName, o => o.Name);
            
            if (organization != null)
            {
                // The `as` cast yields null unless the main page is a Pages.MasterDetailPage, so
                // navigation needs that page type.
                await (Application.Current.MainPage as Pages.MasterDetailPage).PushPage(typeof(OrganizationDetailPageModel), organization.Id);
            }
        }
        #endregion

        #region Geolocation
        private double _latitude;
        /// <summary>
        /// Compared with exact double equality, so any difference, however small, raises a
        /// notification.
        /// </summary>
        public double Latitude
        {
            get { return _latitude; }
            set
            {
                if (_latitude == value)
                    return;

                _latitude = value;
                RaisePropertyChanged(() => Latitude);
            }
        }

        private double _longitude;
        public double Longitude
        {
            get { return _longitude; }
            set
            {
                if (_longitude == value)
                    return;

                _longitude = value;
                RaisePropertyChanged(() => Longitude);
            }
        }
        #endregion

        #region Name
        private string _name;
        /// <summary>
        /// The comparison is ordinal, so a change in letter case alone counts as a change and is
        /// notified.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        #endregion

        #region Commands
        private Command _loadTheatersCommand;
        /// <summary>
        /// Created lazily once per page model. Its CanExecute ignores the parameter and depends
        /// only on IsBusy.
        /// </summary>
        public Command LoadTheatersCommand
        {
            get
            {
                return _loadTheatersCommand ??
                      (_loadTheatersCommand = new Command(async () => await ExecuteLoadTheatersCommand(),
                          () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// The early return is needed because Init calls Execute directly, and Command.Execute does
        /// not consult CanExecute. The finally block clears IsBusy and refreshes CanExecute even if
        /// loading or GetLocation throws.
        /// </summary>
        public async Task ExecuteLoadTheatersCommand()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                LoadTheatersCommand.ChangeCanExecute();
                await LoadTheaters();
                await GetLocation();
            }
            finally
            {
                IsBusy = false;
                LoadTheatersCommand.ChangeCanExecute();
            }
        }

        private Command _hideWarningCommand;
        public Command HideWarningCommand
        {
            get { return _hideWarningCommand ?? (_hideWarningCommand = new Command(async () => await ExecuteHideWarningCommand(), () => { return !IsBusy; })); }
        }

        /// <summary>
        /// Setting ShowWarning to false when it is already false is a no-op, because the setter's
        /// guard skips the notification.
        /// </summary>
        public async Task ExecuteHideWarningCommand()
        {
            ShowWarning = false;
        }
        #endregion
    }
}
