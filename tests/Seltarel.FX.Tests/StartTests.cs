using System;
using System.Linq;
using System.Threading.Tasks;
using Seltarel.Base.Data;
using Seltarel.Base.Helpers;
using Seltarel.Base.Models;
using Seltarel.FX.PageModels;
using Xamarin.Forms;
using Xunit;

namespace Seltarel.FX.Tests
{
    /// <summary>
    /// Job 1 (start and first sync) and job 2 (home), from the start against the portal stand-in.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstStart_StoresThePortalsNextSessions_AndHomeListsThemInDateOrder() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();

            // The assertions right after construction, before any Idle, expect the first sync to
            // have finished inside the App constructor.
            var app = new App();

            Assert.NotEqual(Guid.Empty, Settings.DeviceId);
            // Only sessions dated after now are counted, so past sessions in the sample data are
            // not part of the expected 7.
            var stored = await new App12Database().GetItemsAsync<Session>(s => s.Date > DateTime.Now);
            Assert.Equal(7, stored.Count());
            Assert.Equal("La lluna i el gripau", (await new App12Database().GetItemAsync<Show>(s => s.ShowId == "SHOW-01")).Name);

            await TestApp.Idle(app);
            var home = (HomePageModel)TestApp.CurrentPage(app).BindingContext;
            // SES-10 comes before SES-09, so the expected order follows session dates rather than
            // ids.
            Assert.Equal(new[] { "SES-06", "SES-07", "SES-08", "SES-10", "SES-09", "SES-11", "SES-12" }, home.Sessions.Select(s => s.Id));
            Assert.All(home.Sessions, s => Assert.NotNull(s.Show?.Name));
            Assert.Equal("Grup de Teatre La Baldufa Blava", home.Sessions[0].Organization.Name);
            Assert.Equal("Teatre de l'Escorxador Vell", home.Sessions[0].Theater.Name);
        });

        [Fact]
        public void NewVersion_RecreatesTheTables_AndResetsTheLastUpdate_SameVersionKeepsThem() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            await TestApp.Start();
            var database = new App12Database();
            await database.RefreshShowsAsync(new[] { new Show { ShowId = "LOCAL", Name = "Kept locally" } });

            // A second start with the same version must keep the locally added show.
            await TestApp.Start();
            Assert.NotNull(await database.GetItemAsync<Show>(s => s.ShowId == "LOCAL"));

            Settings.CurrentAssemblyVersion = "0.9.0.0";
            // Setting the last update a year ahead means the check after Idle passes only if the
            // new version reset it.
            Settings.LastUpdatedDate = DateTime.Now.AddYears(1);
            var app = new App();
            Assert.Null(await database.GetItemAsync<Show>(s => s.ShowId == "LOCAL"));
            Assert.Equal(VersionChecker.CurrentVersion, Settings.CurrentAssemblyVersion);
            await TestApp.Idle(app);
            Assert.True(Settings.LastUpdatedDate < DateTime.Now);
            Assert.Equal(5, (await database.GetItemsAsync<Show>()).Count());
        });

        [Fact]
        public void HomeRefresh_BringsInWhatChangedSinceTheLastUpdate_AndLeavesTheRest() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            // The change date is one minute ahead, so it is later than the last update that Start
            // recorded.
            var changedAt = DateTime.Now.AddMinutes(1).ToString("s");
            var data = TestApp.LoadData();
            var renamed = TestApp.Row(data, "shows", "ShowId", "SHOW-03");
            renamed["Name"] = "El drac que ja vola";
            renamed["LastUpdated"] = changedAt;
            // This rename has no new LastUpdated, so the refresh is expected to skip it.
            TestApp.Row(data, "shows", "ShowId", "SHOW-04")["Name"] = "Changed without a new date";
            var session = TestApp.Row(data, "sessions", "Id", "SES-11");
            session["Id"] = "SES-NEW";
            session["Date"] = "2027-12-24T18:00:00";
            session["LastUpdated"] = changedAt;
            TestApp.SaveData(data);

            var page = TestApp.CurrentPage(app);
            var home = (HomePageModel)page.BindingContext;
            var list = page.FindByName<ListView>("listView");
            list.SendRefreshing();
            await TestApp.Idle(app);

            Assert.False(list.IsRefreshing);
            Assert.False(home.IsBusy);

            Assert.Contains(home.Sessions, s => s.Id == "SES-NEW" && s.Show.Name == "El drac que ja vola");
            Assert.Equal("Cançons de butxaca", home.Sessions.First(s => s.ShowId == "SHOW-04").Show.Name);
            // The count is 7 plus SES-NEW, because the local SES-11 is left in place.
            Assert.Equal(8, home.Sessions.Count);
        });
    }
}
