/*
 * Startup gives the device a stored id, records when the app version changes, and creates the
 * local database. It then blocks while a portal is checked for changes and sessions are fetched,
 * before a master-detail page becomes the main page.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator;
using Seltarel.Base.Helpers;
using Seltarel.Base.Data;

namespace Seltarel.FX
{
    public partial class App : Application
    {
        /// <summary>
        /// Passed to DatabaseUpdater for its change check and session fetch.
        /// </summary>
        public string PortalId = "YOUR_PORTAL_ID";

        public App()
        {
            InitializeComponent();

            // An empty Guid means no id has been stored yet, so one is generated once and reused
            // on later launches.
            if (Settings.DeviceId == Guid.Empty)
            {
                Settings.DeviceId = Guid.NewGuid();
            }
            var versionChanged = VersionChecker.CurrentVersion != Settings.CurrentAssemblyVersion;
            if (versionChanged)
            {
                Settings.CurrentAssemblyVersion = VersionChecker.CurrentVersion;
                Settings.LastUpdatedDate = DateTime.MinValue;
            }

            App12Database database = new App12Database();

            // Wait blocks the constructor until the database is created, so the updater below runs
            // against it; versionChanged is forwarded to the creation step.
            Task.Run(delegate {
                return database.CreateDatabaseAsync(versionChanged);
            }).Wait();

            var service = new DatabaseUpdater(PortalId);
            
            var result = Task.Run(delegate {
                return service.CheckChanges();
             }).Result;

            // Sessions are fetched only when CheckChanges returns true.
            if(result)
            {
                Task.Run(delegate {
                    return service.GetNextSessions();
                }).Wait();
            }
                        

            var masterPage = new Pages.MasterDetailPage();
            // The menu and home page models are passed as type arguments, along with two hex
            // colour strings.
            masterPage.Init<PageModels.MenuPageModel, PageModels.HomePageModel>("282a2b", "ffffff");

            MainPage = masterPage;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
