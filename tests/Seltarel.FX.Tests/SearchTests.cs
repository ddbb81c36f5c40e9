/*
 * Walks the menu, the information page and the show and organisation searches as a user would:
 * opening the side menu, selecting list items, typing into header entries and tapping calendar
 * days and popups. Choose opens a page from the menu and waits for its page model, ChooseRow
 * selects a row and returns the detail page model it pushes, and Type sets the search text; each
 * waits for TestApp.Idle so assertions see the page after it has reacted. Names reads row names by
 * reflection, so one helper serves shows and organisations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Platform;
using Seltarel.FX.Controls;
using Seltarel.FX.PageModels;
using Seltarel.FX.Pages;
using Xamarin.Forms;
using Xunit;

namespace Seltarel.FX.Tests
{
    /// <summary>
    /// The menu, the information page and the four search screens, from the start against the
    /// portal stand-in, with the controls' own gestures.
    /// </summary>
    public class SearchTests
    {
        /// <summary>
        /// Menu item Actions hold full page model type names, so this prefix is joined with a short
        /// name to match them.
        /// </summary>
        const string Models = "Seltarel.FX.PageModels.";

        // Opens the menu and taps its entry for the page model (and data).
        static async Task<Page> Choose(App app, string pageModel, string data = null)
        {
            var root = TestApp.Root(app);
            // The menu is opened first so the assertion below can show that choosing an item
            // closes it.
            root.IsPresented = true;
            // A null data matches only items without CustomData; the Information entries differ
            // only by it.
            var item = ((MenuPageModel)root.Master.BindingContext).MenuItems.SelectMany(g => g)
                .First(i => i.Action == Models + pageModel && i.CustomData == data);
            root.Master.FindByName<ListView>("listView").SelectedItem = item;
            // Compares the short type name of the current page's binding context, which is why
            // pageModel is passed without the prefix.
            await TestApp.Until(() => TestApp.CurrentPage(app).BindingContext?.GetType().Name, name => name == pageModel);
            await TestApp.Idle(app);
            Assert.False(root.IsPresented);
            return TestApp.CurrentPage(app);
        }

        static T InHeader<T>(Page page) =>
            TestApp.Descendants(page.FindByName<ListView>("listView").HeaderElement).OfType<T>().First();

        /// <summary>
        /// Works on any row type with a public Name property, shows and organisations alike;
        /// GetProperty gives null for a type without one and the call then throws.
        /// </summary>
        static List<string> Names(Page page) =>
            ((IEnumerable)page.FindByName<ListView>("listView").ItemsSource).Cast<object>()
                .Select(o => (string)o.GetType().GetProperty("Name").GetValue(o)).ToList();

        // Taps a row and returns the model of the detail page it pushes.
        static async Task<T> ChooseRow<T>(App app, Page page, object row)
        {
            // Setting SelectedItem acts as a tap on the row, which should push the matching detail
            // page.
            page.FindByName<ListView>("listView").SelectedItem = row;
            var model = await TestApp.Until(() => TestApp.CurrentPage(app).BindingContext, m => m is T);
            await TestApp.Idle(app);
            return (T)model;
        }

        static async Task Type(App app, Page page, string text)
        {
            // Setting Text raises the entry's text change that the page filters on, and Idle lets
            // the list refresh before it is read.
            InHeader<Entry>(page).Text = text;
            await TestApp.Idle(app);
        }

        [Fact]
        public void Menu_ListsTheGroupsAndItems_AndEachItemShowsItsPage() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var menu = (MenuPageModel)TestApp.Root(app).Master.BindingContext;
            // The two Llistat alfabètic items share a title and are told apart by their Action.
            Assert.Equal(new[] { "", "Espectacles", "Grups", "Fundació Obreza" }, menu.MenuItems.Select(g => g.Name));
            Assert.Equal(new[] { "Inici", "En el calendari", "Per gènere", "Llistat alfabètic", "Llistat alfabètic", "En el mapa", "Informació", "Història", "Contacte" },
                menu.MenuItems.SelectMany(g => g).Select(i => i.Title));

            foreach (var model in new[] { "ShowSearchCalendarPageModel", "ShowSearchGenrePageModel", "ShowSearchListPageModel", "OrganizationSearchListPageModel", "OrganizationSearchMapPageModel" })
            {
                await Choose(app, model);
                // The stack stays at two for every page, so each choice replaces the page above
                // the root rather than stacking on it.
                Assert.Equal(2, ((NavigationPage)TestApp.Root(app).Detail).Navigation.NavigationStack.Count);
            }
            // CustomData picks the tab: 2 selects History, 3 Contacts and 1 Info; Info goes last
            // so each check starts from another tab.
            foreach (var (tab, selected) in new[] { ("2", "HistorySelected"), ("3", "ContactsSelected"), ("1", "InfoSelected") })
            {
                var information = (await Choose(app, "InformationPageModel", tab)).BindingContext;
                Assert.True((bool)typeof(InformationPageModel).GetProperty(selected).GetValue(information));
            }

            Assert.IsType<HomePage>(await Choose(app, "HomePageModel"));
            // Choosing Home leaves only the root page on the stack.
            Assert.Single(((NavigationPage)TestApp.Root(app).Detail).Navigation.NavigationStack);
        });

        [Fact]
        public void ShowsByDate_MarksTheDaysWithSessions_ListsTheChosenDay_AndOpensTheShow() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var page = await Choose(app, "ShowSearchCalendarPageModel");
            var model = (ShowSearchCalendarPageModel)page.BindingContext;
            var calendar = InHeader<XamForms.Controls.Calendar>(page);
            // SpecialDates holds twelve marked days, including the day chosen next.
            Assert.Equal(12, calendar.SpecialDates.Count);
            Assert.Contains(calendar.SpecialDates, d => d.Date == new DateTime(2027, 6, 12));

            // SelectDate acts as the user's tap on that day.
            calendar.SelectDate(new DateTime(2027, 6, 12));
            await TestApp.Idle(app);

            Assert.Equal(new DateTime(2027, 6, 12), model.SelectedDate);
            Assert.False(model.NotSessionsFound);
            var group = Assert.Single(model.SessionGroups);
            // Group titles spell out the weekday, day, month and year in Catalan, with the weekday
            // capitalised.
            Assert.Equal("Dissabte, 12 de juny de 2027", group.Title);
            Assert.Equal("SES-09", Assert.Single(group).Id);
            var cell = (ViewCell)((ITemplatedItemsList<Cell>)page.FindByName<ListView>("listView").TemplatedItems).GetGroup(0)[0];
            Assert.True(((StackLayout)cell.View).Children[0].IsVisible);

            var show = await ChooseRow<ShowDetailPageModel>(app, page, group[0]);
            Assert.Equal("SHOW-02", (await TestApp.Until(() => show.Show, s => s != null)).ShowId);
        });

        [Fact]
        public void ShowsByDate_ADayWithoutSessions_ListsTheTenNearestLaterOnes() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var page = await Choose(app, "ShowSearchCalendarPageModel");
            var model = (ShowSearchCalendarPageModel)page.BindingContext;
            var calendar = InHeader<XamForms.Controls.Calendar>(page);

            // No session falls on this day, so the page warns and lists the next ten sessions
            // after it instead.
            calendar.SelectDate(new DateTime(2025, 11, 17));
            await TestApp.Idle(app);

            Assert.True(model.NotSessionsFound);
            // The header label's grandparent is the warning block that NotSessionsFound shows.
            Assert.True(((View)InHeader<Label>(page).Parent.Parent).IsVisible);
            var sessions = model.SessionGroups.SelectMany(g => g).ToList();
            Assert.Equal(10, sessions.Count);
            Assert.Equal("SES-02", sessions[0].Id);
            // The ten come in date order, grouped by day, the first group being SES-02's day.
            Assert.Equal(sessions.OrderBy(s => s.Date).Select(s => s.Id), sessions.Select(s => s.Id));
            Assert.Equal("Diumenge, 18 d'octubre de 2026", model.SessionGroups[0].Title);

            calendar.SelectDate(new DateTime(2027, 1, 17));
            await TestApp.Idle(app);
            // Picking a day that has sessions clears the warning flag again.
            Assert.False(model.NotSessionsFound);
            Assert.Equal("SES-06", model.SessionGroups.Single().Single().Id);
        });

        [Fact]
        public void ShowsByGenre_ThePopupsChoiceListsThatGenresShows_AndOpensTheShow() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var page = await Choose(app, "ShowSearchGenrePageModel");
            var model = (ShowSearchGenrePageModel)page.BindingContext;
            // The page opens on Circ, which is also first in the popup's list.
            Assert.Equal("Circ", model.Genre);
            Assert.Equal(new[] { "Malabars a la plaça" }, Names(page));

            var label = InHeader<Label>(page);
            // Tapping the header label opens the genre popup.
            label.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(label);
            var popup = (PopupLayout)((ContentPage)page).Content;
            Assert.True(popup.IsPopupActive);
            var genres = page.FindByName<ListView>("popupListView");
            Assert.Equal(new[] { "Circ", "Dansa", "Música", "Teatre", "Titelles" }, ((IEnumerable)genres.ItemsSource).Cast<string>());
            // Selecting a genre in the popup list sets Genre, closes the popup and hides
            // disableLayout.
            genres.SelectedItem = "Teatre";
            await TestApp.Idle(app);

            Assert.Equal("Teatre", model.Genre);
            Assert.False(popup.IsPopupActive);
            Assert.False(page.FindByName<View>("disableLayout").IsVisible);
            Assert.Equal(new[] { "El drac que no volia volar", "La lluna i el gripau" }, Names(page));

            var show = await ChooseRow<ShowDetailPageModel>(app, page, model.Shows[1]);
            Assert.Equal("SHOW-02", (await TestApp.Until(() => show.Show, s => s != null)).ShowId);
        });

        [Fact]
        public void GenreList_HoldsEachGenreOnce_WhateverTheSpacingOfTheShowsGenres() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var data = TestApp.LoadData();
            // Spaces around names, an empty piece between commas and genres other shows also have
            // must all collapse into the same five-genre list.
            TestApp.Row(data, "shows", "ShowId", "SHOW-04")["Genres"] = " Circ ,Música,, Titelles";
            TestApp.SaveData(data);
            var app = await TestApp.Start();

            var model = (ShowSearchGenrePageModel)(await Choose(app, "ShowSearchGenrePageModel")).BindingContext;

            Assert.Equal(new[] { "Circ", "Dansa", "Música", "Teatre", "Titelles" }, model.AvailableGenres);
            // With the edit SHOW-04 now counts under Circ, so it joins the Circ list ahead of the
            // show that was there alone.
            Assert.Equal(new[] { "Cançons de butxaca", "Malabars a la plaça" }, model.Shows.Select(s => s.Name));
        });

        [Fact]
        public void ShowsAToZ_FiltersByTheTypedText_ListsAllAgainWhenEmpty_AndOpensTheShow() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var page = await Choose(app, "ShowSearchListPageModel");
            var all = Names(page);
            // Two rows share a title, and both are kept.
            Assert.Equal(new[] { "Cançons de butxaca", "El drac que no volia volar", "La lluna i el gripau", "La lluna i el gripau", "Malabars a la plaça" }, all);

            await Type(app, page, "drac");
            Assert.Equal(new[] { "El drac que no volia volar" }, Names(page));
            // An empty text lists every show again, in the same order as before filtering.
            await Type(app, page, "");
            Assert.Equal(all, Names(page));

            // Shows[0] is the first row by name, SHOW-04.
            var show = await ChooseRow<ShowDetailPageModel>(app, page, ((ShowSearchListPageModel)page.BindingContext).Shows[0]);
            Assert.Equal("SHOW-04", (await TestApp.Until(() => show.Show, s => s != null)).ShowId);
        });

        [Fact]
        public void GroupsAToZ_FiltersByTheTypedText_ListsAllAgainWhenEmpty_AndOpensTheGroup() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var page = await Choose(app, "OrganizationSearchListPageModel");
            var all = Names(page);
            Assert.Equal(new[] { "Associació Els Follets de Vic", "Cia. Gra de Sorra", "Grup de Teatre La Baldufa Blava" }, all);

            // Matching ignores case: lower-case sorra finds the name written with a capital S.
            await Type(app, page, "sorra");
            Assert.Equal(new[] { "Cia. Gra de Sorra" }, Names(page));
            await Type(app, page, "");
            Assert.Equal(all, Names(page));

            // Organizations[2] is the third row by name, ORG-1.
            var group = await ChooseRow<OrganizationDetailPageModel>(app, page, ((OrganizationSearchListPageModel)page.BindingContext).Organizations[2]);
            Assert.Equal("ORG-1", (await TestApp.Until(() => group.Organization, o => o != null)).Id);
        });

        [Fact]
        public void SearchLists_MatchAPartOfTheName_WhateverItsCase() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();

            var shows = await Choose(app, "ShowSearchListPageModel");
            // Mixed case still matches both rows that share the title.
            await Type(app, shows, "GriPAU");
            Assert.Equal(new[] { "La lluna i el gripau", "La lluna i el gripau" }, Names(shows));
            // Upper-case Ç matches the lower-case ç in the name, so case folding covers accented
            // letters too.
            await Type(app, shows, "ÇONS DE");
            Assert.Equal(new[] { "Cançons de butxaca" }, Names(shows));

            var groups = await Choose(app, "OrganizationSearchListPageModel");
            // The match can sit in the middle of the name and span several words.
            await Type(app, groups, "de TEATRE");
            Assert.Equal(new[] { "Grup de Teatre La Baldufa Blava" }, Names(groups));
        });

        [Fact]
        public void Information_ButtonsSwitchTheTabs_ContactImagesOpenTheirUri() => TestApp.Run(async () =>
        {
            TestApp.FreshDevice();
            var app = await TestApp.Start();
            var page = await Choose(app, "InformationPageModel", "1");
            var model = (InformationPageModel)page.BindingContext;
            // Buttons are taken in tree order; the one at index 2 selects Contacts and the one at
            // index 1 History.
            var buttons = TestApp.Descendants(page).OfType<Button>().ToList();

            buttons[2].SendClicked();
            Assert.True(model.ContactsSelected && !model.InfoSelected);
            buttons[1].SendClicked();
            Assert.True(model.HistorySelected && !model.ContactsSelected);
            // A parameter that names no tab falls back to Info.
            model.ShowTabCommand.Execute("no tab");
            Assert.True(model.InfoSelected && !model.HistorySelected);

            var images = TestApp.Descendants(page).OfType<Image>().Where(i => i.GestureRecognizers.Count > 0).ToList();
            // Seven images carry a tap recognizer, and each opens the Uri in its CommandParameter.
            Assert.Equal(7, images.Count);
            foreach (var image in images)
            {
                var tap = (TapGestureRecognizer)image.GestureRecognizers[0];
                tap.SendTapped(image);
                // Compared as Uri objects, so each parameter must be an absolute Uri that the Uri
                // constructor accepts.
                Assert.Equal(new Uri((string)tap.CommandParameter), StandInPlatform.OpenedUris.Last());
            }
        });
    }
}
