/*
 * Opens the organisation map through the home header icon or the menu and checks its region, its
 * warning and its pins, taking the device position from the GEOLOCATOR_POSITION environment
 * variable. Find and Shows locate elements in the page tree, and OpenMapFromHome taps the map icon
 * and waits for the map page and an idle app before handing the page back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Seltarel.Base.Models;
using Seltarel.FX.PageModels;
using Seltarel.FX.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace Seltarel.FX.Tests
{
    /// <summary>
    /// Job 6 (groups on the map), from the start on the Maps and geolocator stand-ins.
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// A null match accepts the first T in TestApp.Descendants order; First throws when nothing
        /// matches.
        /// </summary>
        static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
            TestApp.Descendants(root).OfType<T>().First(e => match == null || match(e));

        /// <summary>
        /// Images with another source type give null through as and so never match.
        /// </summary>
        static bool Shows(Image image, string file) => (image.Source as FileImageSource)?.File == file;

        static async Task<Page> OpenMapFromHome(App app)
        {
            var header = TestApp.CurrentPage(app).FindByName<ListView>("listView").HeaderElement;
            var mapImage = Find<Image>(header, i => Shows(i, "ic_home_map.png"));
            // Single also checks that the icon has exactly one tap recognizer.
            mapImage.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(mapImage);
            var page = await TestApp.Until(() => TestApp.CurrentPage(app), p => p is OrganizationSearchMapPage);
            await TestApp.Idle(app);
            return page;
        }

        [Fact]
        public void MapFromHome_WithAPosition_CentresThere_AndAPinOpensItsOrganization() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            Environment.SetEnvironmentVariable("GEOLOCATOR_POSITION", "41.39,2.17");
            var app = await TestApp.Start();

            var page = await OpenMapFromHome(app);

            var model = (OrganizationSearchMapPageModel)page.BindingContext;
            var map = Find<Map>(page);
            Assert.True(model.IsGeolocalized);
            Assert.False(model.ShowWarning);
            Assert.Equal(new Position(41.39, 2.17), map.VisibleRegion.Center);
            // In these Maps classes Radius is half the smaller span, so 125 km means the shorter
            // side is 250 km across; precision 3 compares kilometres to the metre.
            Assert.Equal(125, map.VisibleRegion.Radius.Kilometers, 3);
            Assert.Equal(new[] { "Grup de Teatre La Baldufa Blava", "Associació Els Follets de Vic", "Cia. Gra de Sorra" },
                map.Pins.Select(p => p.Label));
            // The second pin, ORG-2's, sits at its theatre's coordinates.
            Assert.Equal(new Position(41.9301, 2.2549), map.Pins[1].Position);

            // SendTap raises the pin's Clicked as a user tap would; with no subscriber it returns
            // false and the wait below would never see the detail page.
            map.Pins[1].SendTap();

            var detail = await TestApp.Until(() => TestApp.CurrentPage(app), p => p is OrganizationDetailPage);
            await TestApp.Idle(app);
            Assert.Equal("ORG-2", ((OrganizationDetailPageModel)detail.BindingContext).Organization.Id);
        });

        [Fact]
        public void MapFromTheMenu_WithoutAPosition_KeepsTheStartingRegion_AndShowsTheWarningUntilClosed() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            // This time the map is reached from the menu, by selecting the item whose Action ends
            // in the map page model's name.
            var menu = (MenuPageModel)TestApp.Root(app).Master.BindingContext;

            Find<ListView>(TestApp.Root(app).Master).SelectedItem =
                menu.MenuItems.SelectMany(g => g).First(i => i.Action.EndsWith(".OrganizationSearchMapPageModel"));
            var page = await TestApp.Until(() => TestApp.CurrentPage(app), p => p is OrganizationSearchMapPage);
            await TestApp.Idle(app);

            var model = (OrganizationSearchMapPageModel)page.BindingContext;
            var map = Find<Map>(page);
            // The warning is the first child of the page's root StackLayout.
            var warning = ((StackLayout)((ContentPage)page).Content).Children[0];
            Assert.False(model.IsGeolocalized);
            Assert.True(warning.IsVisible);
            // Without a position the map keeps its starting centre, with the same 125 km radius as
            // the located case.
            Assert.Equal(new Position(41.6667, 1.7), map.VisibleRegion.Center);
            Assert.Equal(125, map.VisibleRegion.Radius.Kilometers, 3);
            Assert.Equal(3, map.Pins.Count);

            var close = Find<Image>(page, i => Shows(i, "ic_alert_close.png"));
            close.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(close);

            Assert.False(warning.IsVisible);
        });

        [Fact]
        public void Pins_AreOnePerAddress_TheFirstTheaterThereWins_LabelledWithItsOwnersName() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var data = TestApp.LoadData();
            // TH-4 now shares its address with another theatre, so ORG-3's pin goes away and the
            // pin there keeps the first theatre's owner, ORG-2, at the same position.
            TestApp.Row(data, "theaters", "Id", "TH-4")["Address"] = "Carrer de Sant Pere, 7";
            // Round-tripping through JSON text makes a detached copy; adding the TH-1 node itself
            // would throw, since a JsonNode already in an array cannot take a second parent.
            var added = JsonNode.Parse(TestApp.Row(data, "theaters", "Id", "TH-1").ToJsonString()).AsObject();
            added["Id"] = "TH-5";
            added["Address"] = "Plaça Major, 1";
            added["Latitude"] = 41.5;
            added["Longitude"] = 1.9;
            // TH-5 has TH-1's owner at a new address, so it adds a third pin labelled with that
            // owner's name.
            data["theaters"].AsArray().Add(added);
            TestApp.SaveData(data);
            var app = await TestApp.Start();

            var map = Find<Map>(await OpenMapFromHome(app));

            Assert.Equal(new[] { "Grup de Teatre La Baldufa Blava", "Associació Els Follets de Vic", "Grup de Teatre La Baldufa Blava" },
                map.Pins.Select(p => p.Label));
            Assert.Equal(new Position(41.9301, 2.2549), map.Pins[1].Position);
            Assert.Equal(new Position(41.5, 1.9), map.Pins[2].Position);
        });
    }
}
