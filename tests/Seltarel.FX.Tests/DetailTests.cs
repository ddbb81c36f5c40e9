/*
 * Drives the show, organisation and session detail pages of a started app through user gestures
 * and reads back only what is on screen. The helpers walk the visible element tree: Texts collects
 * label text, Tappable and Tap find views by their tap recognizers' CommandParameter, and Click
 * presses a button by caption. Opened and Push wait until a page type is current and the app is
 * idle, and Rated polls the device store for a score before fetching what the portal received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Platform;
using Seltarel.Base.Data;
using Seltarel.Base.Helpers;
using Seltarel.Base.Models;
using Seltarel.FX.PageModels;
using Seltarel.FX.Pages;
using Xamarin.Forms;
using Xunit;

namespace Seltarel.FX.Tests
{
    /// <summary>
    /// Jobs 9, 10, 11 and 13: show, organisation and session detail, and rating a session, from the
    /// start against the portal stand-in.
    /// </summary>
    public class DetailTests
    {
        /// <summary>
        /// What the user sees: hidden views and what they hold are left out.
        /// </summary>
        static IEnumerable<Element> Visible(Element element) =>
            element is VisualElement view && !view.IsVisible ? Enumerable.Empty<Element>()
                : new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Visible));

        /// <summary>
        /// Labels come in pre-order, a parent before its children and siblings in order, so tests
        /// can compare fixed runs of texts such as the first five.
        /// </summary>
        static List<string> Texts(Element element) => Visible(element).OfType<Label>().Select(l => l.Text).ToList();

        /// <summary>
        /// A view counts when any of its tap recognizers carries a CommandParameter the predicate
        /// accepts; hidden views and their contents are already left out by Visible.
        /// </summary>
        static IEnumerable<View> Tappable(Element element, Func<object, bool> parameter) =>
            Visible(element).OfType<View>().Where(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => parameter(g.CommandParameter)));

        static void Tap(Element element, Func<object, bool> parameter)
        {
            // First picks the earliest match in tree order and throws if no visible view matches;
            // the view's first tap recognizer is the one fired, whichever recognizer matched.
            var view = Tappable(element, parameter).First();
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
        }

        /// <summary>
        /// The static object.Equals gives false for a null parameter, and views whose parameter is
        /// a Session need the predicate overload instead.
        /// </summary>
        static void Tap(Element element, string parameter) => Tap(element, p => Equals(p, parameter));

        /// <summary>
        /// The caption must match exactly, case included, among visible buttons only; SendClicked
        /// runs the button's command and raises Clicked as a press would.
        /// </summary>
        static void Click(Element element, string text) => Visible(element).OfType<Button>().First(b => b.Text == text).SendClicked();

        static async Task<T> Opened<T>(App app) where T : Page
        {
            var page = (T)await TestApp.Until(() => TestApp.CurrentPage(app), p => p is T);
            await TestApp.Idle(app);
            return page;
        }

        static async Task<T> Push<T>(App app, Type pageModel, string id) where T : Page
        {
            // Pushes by page model type and id straight from the root, skipping the list taps a
            // user would make to reach the page.
            await TestApp.Root(app).PushPage(pageModel, id);
            return await Opened<T>(app);
        }

        /// <summary>
        /// Picks the day headings: upper-case dates such as 8 DE NOVEMBRE or 3 D'OCTUBRE contain "
        /// D" after the day number, while a time like 18:00 has none and the lower-case 8 de
        /// novembre fails the case-sensitive Contains.
        /// </summary>
        static bool IsDay(string text) => text != null && char.IsDigit(text[0]) && text.Contains(" D");

        /// <summary>
        /// Waits for the score stored on the device, then returns the rating the portal received.
        /// The store is read without blocking the main thread, which the store's own writes need.
        /// </summary>
        static async Task<JsonObject> Rated(string sessionId, int score)
        {
            // Polls every 50 ms with a new store instance each time, and stops as soon as the
            // stored score equals the expected one.
            for (var waited = 0; (await new App12Database().GetItemAsync<Session>(s => s.Id == sessionId)).Score != score; waited += 50)
            {
                // 20000 / 50 gives 400 polls, about 20 seconds, before the test fails.
                Assert.True(waited < 20000, "The score was never stored.");
                await Task.Delay(50);
            }
            // The rating list comes from the portal's api/Rate endpoint; filtering by
            // Settings.DeviceId and taking Last keeps this device's newest rating, and Last throws
            // if there is none.
            return JsonNode.Parse(await new HttpClient().GetStringAsync(TestApp.Address + "api/Rate")).AsArray()
                .Select(r => r.AsObject()).Last(r => (string)r["DeviceId"] == Settings.DeviceId.ToString());
        }

        [Fact]
        public void ShowDetail_FromHome_ShowsTheShowAndItsSessionsByOrganization_OpensALink_AndOpensAnOrganization() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var home = TestApp.CurrentPage(app);
            // Setting SelectedItem on the home list acts as a tap on the SES-06 row, which opens
            // its show.
            home.FindByName<ListView>("listView").SelectedItem = ((HomePageModel)home.BindingContext).Sessions.First(s => s.Id == "SES-06");

            var page = await Opened<ShowDetailPage>(app);
            Assert.Equal(new[] { "La lluna i el gripau", "Cia. Fil de Seda", "Titelles, Música", "De 3 a 8 anys", "50 minuts" }, Texts(page).Take(5));
            Assert.Contains("<p>Un gripau somiador vol tocar la lluna. Titelles de taula i cançons en directe.</p>", Texts(page));
            ((ShowDetailPageModel)page.BindingContext).OpenUrlCommand.Execute("https://filseda.example.org");
            Assert.Equal("https://filseda.example.org", StandInPlatform.OpenedUris.Last().OriginalString);

            Click(page, "SESSIONS");
            var texts = Texts(page);
            // After SESSIONS, each organisation heading is followed by a session's day, time,
            // theatre name and address, in that order.
            Assert.Equal(new[] { "Associació Els Follets de Vic", "8 DE NOVEMBRE", "18:00", "Teatre del Sucre Vell", "Carrer de Sant Pere, 7, 08500 Vic" },
                texts.SkipWhile(t => t != "Associació Els Follets de Vic").Take(5));
            Assert.Equal(new[] { "8 DE NOVEMBRE", "12 DE JUNY", "17 DE GENER", "19 DE DESEMBRE" }, texts.Where(IsDay));

            Tap(page, "ORG-2");
            var organization = await Opened<OrganizationDetailPage>(app);
            Assert.Equal("Associació Els Follets de Vic", ((OrganizationDetailPageModel)organization.BindingContext).Organization.Name);
        });

        [Fact]
        public void BothDetails_ListSessionsSinceTheFirstDayOfLastMonth_ShowDetailOfEveryShowSharingTheReferenceCode_ByOrganization() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            // The cut-off is midnight on the first day of the previous month: a run on any day of
            // March counts from the first of February, and in January it goes back to December of
            // the previous year.
            var firstOfLastMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
            var data = TestApp.LoadData();
            // The clone keeps SHOW-05's fields but gets a new id and the reference code REF-LLUNA,
            // so its session turns up on SHOW-01's page, as groups[1] checks below.
            var show = TestApp.Row(data, "shows", "ShowId", "SHOW-05").DeepClone().AsObject();
            show["ShowId"] = "SHOW-06";
            show["ReferenceCode"] = "REF-LLUNA";
            data["shows"].AsArray().Add(show);
            // Description is set to the session id so each added session can be found among the
            // label texts; Date uses the sortable "s" format.
            void AddSession(string id, string showId, string organization, string theater, DateTime date) =>
                data["sessions"].AsArray().Add(new JsonObject
                {
                    ["PortalId"] = "YOUR_PORTAL_ID", ["LastUpdated"] = "2026-11-01T00:00:00", ["Id"] = id, ["ShowId"] = showId,
                    ["TheaterId"] = theater, ["OrganizationId"] = organization, ["Date"] = date.ToString("s"), ["Description"] = id, ["Score"] = "0",
                });
            AddSession("CUT-IN", "SHOW-02", "ORG-2", "TH-3", firstOfLastMonth);
            // One minute before the cut-off, this session must be left out, while CUT-IN, exactly
            // at it, is kept.
            AddSession("CUT-OUT", "SHOW-02", "ORG-2", "TH-3", firstOfLastMonth.AddMinutes(-1));
            AddSession("SAME-REFERENCE", "SHOW-06", "ORG-3", "TH-4", firstOfLastMonth.AddDays(1));
            // Saved before Start so the app gets the edited data from its first load.
            TestApp.SaveData(data);
            var app = await TestApp.Start();

            var page = await Push<ShowDetailPage>(app, typeof(ShowDetailPageModel), "SHOW-01");
            Click(page, "SESSIONS");
            // Each child of sessionsLayout is one organisation group whose first label is its
            // name; the expected groups come in name order.
            var groups = page.FindByName<StackLayout>("sessionsLayout").Children.Select(Texts).ToList();
            Assert.Equal(new[] { "Associació Els Follets de Vic", "Cia. Gra de Sorra", "Grup de Teatre La Baldufa Blava" }, groups.Select(g => g[0]));
            Assert.Contains("CUT-IN", groups[0]);
            // SAME-REFERENCE belongs to SHOW-06 under ORG-3, so it lands last in ORG-3's group.
            Assert.Equal("SAME-REFERENCE", groups[1].Last());
            Assert.DoesNotContain(groups.SelectMany(g => g), t => t == "CUT-OUT" || t == "Sala Petita de l'Escorxador Vell");

            var organization = await Push<OrganizationDetailPage>(app, typeof(OrganizationDetailPageModel), "ORG-2");
            var texts = Texts(organization);
            // A show name repeats once per session, so Distinct reduces the names to the order in
            // which the shows first appear.
            Assert.Equal(new[] { "La lluna i el gripau", "Cançons de butxaca" }, texts.Where(t => t == "La lluna i el gripau" || t == "Cançons de butxaca").Distinct());
            Assert.Contains("CUT-IN", texts);
            Assert.DoesNotContain("CUT-OUT", texts);
        });

        [Fact]
        public void OrganizationDetail_ShowsItsShowsContactAndGallery_OpensEachLink_AndOpensAShow() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var page = await Push<OrganizationDetailPage>(app, typeof(OrganizationDetailPageModel), "ORG-1");
            var model = (OrganizationDetailPageModel)page.BindingContext;

            var texts = Texts(page);
            Assert.Equal("Grup de Teatre La Baldufa Blava", texts[0]);
            Assert.Equal(new[] { "17 DE GENER", "19 DE DESEMBRE", "14 DE FEBRER", "3 D'OCTUBRE" }, texts.Where(IsDay));
            // Only the file name is compared, so the host part of ImageUrl does not affect the
            // result.
            Assert.Equal(new[] { "galeria-1.jpg", "galeria-2.jpg", "galeria-3.jpg" }, model.ImageGallery.Select(i => i.ImageUrl.Split('/').Last()));

            Click(page, "CONTACTE");
            Assert.Contains("25001 Lleida", Texts(page));
            // Each tap must pass its link string to the platform unchanged, whatever the scheme:
            // tel, https or mailto.
            foreach (var link in new[] { "tel:973 000 111", "https://baldufablava.example.org", "mailto:hola@baldufablava.example.org",
                "https://www.facebook.com/baldufablava.example", "https://twitter.com/baldufablava_ex",
                "https://www.youtube.com/@baldufablava-example", "https://www.instagram.com/baldufablava.example" })
            {
                Tap(page, link);
                Assert.Equal(link, StandInPlatform.OpenedUris.Last().OriginalString);
            }

            Click(page, "ESPECTACLES");
            Tap(page, "SHOW-03");
            var show = await Opened<ShowDetailPage>(app);
            Assert.Equal("El drac que no volia volar", ((ShowDetailPageModel)show.BindingContext).Show.Name);
        });

        [Fact]
        public void OrganizationContact_ShowsOnlyTheLinksThatAreSet_AndNoGalleryWithoutImages() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var page = await Push<OrganizationDetailPage>(app, typeof(OrganizationDetailPageModel), "ORG-3");
            Click(page, "CONTACTE");

            // Every visible view with a string tap parameter is a contact link, so this list holds
            // exactly the links ORG-3 has set, in screen order.
            var links = Tappable(page, p => p is string).Select(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().First().CommandParameter);
            Assert.Equal(new object[] { "tel:972 000 333", "mailto:info@gradesorra.example.org", "https://www.instagram.com/gradesorra.example" }, links);
            Assert.False(((OrganizationDetailPageModel)page.BindingContext).ImageGalleryExists);
        });

        [Fact]
        public void SessionDetail_PushedWithASessionId_ShowsTheSessionAndItsShow() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();

            var page = await Push<SessionDetailPage>(app, typeof(SessionDetailPageModel), "SES-04");

            var texts = Texts(page);
            Assert.Equal(new[] { "La lluna i el gripau", "Cia. Fil de Seda", "Titelles, Teatre" }, texts.Take(3));
            Assert.Contains("50 minuts", texts);
            Assert.Contains("8 de novembre", texts);
            Assert.Contains("18:00", texts);
            var image = (UriImageSource)Visible(page).OfType<CachedImage>().Single().Source;
            Assert.Equal("https://images.example.org/portal/shows/show-02.jpg", image.Uri.OriginalString);
            var session = ((SessionDetailPageModel)page.BindingContext).Session;
            Assert.Equal("Teatre del Sucre Vell", session.Theater.Name);
            Assert.Equal("Associació Els Follets de Vic", session.Organization.Name);
        });

        [Fact]
        public void RateFromShowDetail_PastSessionsOnly_StoresTheScoreAndPostsItToThePortal() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var page = await Push<ShowDetailPage>(app, typeof(ShowDetailPageModel), "SHOW-02");
            Click(page, "SESSIONS");
            // Only sessions that can be rated carry a Session as tap parameter; of SHOW-02's
            // sessions that is SES-04 alone.
            Assert.Equal(new[] { "SES-04" }, Tappable(page, p => p is Session).Select(v => ((Session)((TapGestureRecognizer)v.GestureRecognizers[0]).CommandParameter).Id));

            Tap(page, p => (p as Session)?.Id == "SES-04");
            Assert.Contains("Puntua l'espectacle:\nLa lluna i el gripau", Texts(page));
            // The star whose parameter is "13" leads to a stored score of 3, as the star images
            // and Rated check below.
            Tap(page, "13");

            // The star images are the first five images inside the rated session's view.
            var stars = Visible(Tappable(page, p => p is Session).Single()).OfType<Image>().Take(5);
            Assert.Equal(new[] { "ic_star_active", "ic_star_active", "ic_star_active", "ic_star_disable", "ic_star_disable" }, stars.Select(s => ((FileImageSource)s.Source).File));
            Assert.DoesNotContain("Puntua l'espectacle:\nLa lluna i el gripau", Texts(page));
            var rate = await Rated("SES-04", 3);
            Assert.Equal(("SES-04", 3, "Android"), ((string)rate["SessionId"], (int)rate["Score"], (string)rate["DeviceOS"]));
            // No geolocator position was set in this test, and the JsonObject indexer gives null
            // whether Latitude is missing or JSON null.
            Assert.Null(rate["Latitude"]);
        });

        [Fact]
        public void RateFromOrganizationDetail_SendsThePositionWhenTheGeolocatorGivesOne() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            // The position is given as latitude then longitude, separated by a comma.
            Environment.SetEnvironmentVariable("GEOLOCATOR_POSITION", "41.93,2.25");
            var app = await TestApp.Start();
            var page = await Push<OrganizationDetailPage>(app, typeof(OrganizationDetailPageModel), "ORG-3");

            Tap(page, p => (p as Session)?.Id == "SES-05");
            Assert.Contains("Puntua l'espectacle:\nMalabars a la plaça", Texts(page));
            Tap(page, "15");

            var rate = await Rated("SES-05", 5);
            // The coordinates are read back as JSON strings carrying the text given in the
            // environment variable; "15" above gave the score 5.
            Assert.Equal(("SES-05", 5, "41.93", "2.25"), ((string)rate["SessionId"], (int)rate["Score"], (string)rate["Latitude"], (string)rate["Longitude"]));
        });
    }
}
