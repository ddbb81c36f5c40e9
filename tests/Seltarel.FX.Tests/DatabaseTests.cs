/*
 * Checks how App12Database merges incoming rows into a real SQLite store. Each test gets a new
 * store from EmptyStore, seeds it through the Refresh methods, applies the merge under test and
 * reads the rows back with GetItemAsync and GetItemsAsync. Bodies run through TestApp.Run and
 * every store call is awaited in turn, so each read follows the writes before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Seltarel.Base.Data;
using Seltarel.Base.Models;
using Xunit;

namespace Seltarel.FX.Tests
{
    /// <summary>
    /// The store's merge rules, on a real SQLite file.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// FreshDevice comes before the store is constructed, and CreateDatabaseAsync has completed
        /// before the store is handed out, so callers can seed it at once.
        /// </summary>
        static async Task<App12Database> EmptyStore()
        {
            TestApp.FreshDevice();
            var database = new App12Database();
            await database.CreateDatabaseAsync();
            return database;
        }

        [Fact]
        public void UpdateNextSessions_MergesShowsAndSessions_OnceEach_AndOnlyInsertsOrganizations_AndReportsAFailedWrite() => TestApp.Run(async () =>
        {
            var database = await EmptyStore();
            await database.RefreshShowsAsync(new[] { new Show { ShowId = "S1", Name = "Old name", Genres = "Circ" } });
            await database.RefreshSessionsAsync(new[] { new Session { Id = "E1", ShowId = "S1", TheaterId = "T1", Date = new DateTime(2027, 1, 1) } });
            await database.RefreshOrganizationsAsync(new[] { new Organization { Id = "O1", Name = "Old group" } });
            var date = new DateTime(2027, 5, 2, 18, 0, 0);

            // Traced against the assertions below: S1 and E1 already exist, so only the fields
            // given here change and Genres and TheaterId survive; S2 appears three times but keeps
            // the first entry's name; E2 appears twice and ends as one row with the later entry's
            // date; O1 keeps its old name and O2 takes the first name given for it, because
            // organisations are only inserted.
            await database.UpdateNextSessions(new List<NextSession>
            {
                new NextSession { SessionId = "E1", ShowId = "S1", ShowName = "New name", OrganizationId = "O1", OrganizationName = "New group", Date = date },
                new NextSession { SessionId = "E2", ShowId = "S2", ShowName = "First entry", ShowCompany = "Cia", OrganizationId = "O2", OrganizationName = "Second group", Date = date },
                new NextSession { SessionId = "E3", ShowId = "S2", ShowName = "Second entry", OrganizationId = "O2", Date = date.AddDays(1) },
                new NextSession { SessionId = "E2", ShowId = "S2", OrganizationId = "O2", Date = date.AddDays(2) },
                new NextSession { SessionId = "E4", ShowId = "S3", ShowName = "Same group", OrganizationId = "O2", OrganizationName = "Other name", Date = date },
            });

            var known = await database.GetItemAsync<Show>(s => s.ShowId == "S1");
            Assert.Equal("New name", known.Name);
            Assert.Equal("Circ", known.Genres);
            var knownSession = await database.GetItemAsync<Session>(s => s.Id == "E1");
            Assert.Equal(date, knownSession.Date);
            Assert.Equal("T1", knownSession.TheaterId);
            Assert.Equal("First entry", (await database.GetItemAsync<Show>(s => s.ShowId == "S2")).Name);
            // E2's second entry must not add a second row, so the ids are sorted and compared as
            // exactly two.
            Assert.Equal(new[] { "E2", "E3" }, (await database.GetItemsAsync<Session>(s => s.ShowId == "S2")).Select(s => s.Id).OrderBy(id => id));
            Assert.Equal("Old group", (await database.GetItemAsync<Organization>(o => o.Id == "O1")).Name);
            Assert.Equal("Second group", (await database.GetItemAsync<Organization>(o => o.Id == "O2")).Name);
            Assert.Equal(date.AddDays(2), (await database.GetItemAsync<Session>(s => s.Id == "E2")).Date);
            // S3 is a new show under the already stored O2, so the show is inserted while the
            // organisation row stays as it was.
            Assert.Equal("Same group", (await database.GetItemAsync<Show>(s => s.ShowId == "S3")).Name);

            // A write that fails (here a session without an id) reaches the caller.
            await Assert.ThrowsAnyAsync<Exception>(() => database.UpdateNextSessions(new List<NextSession> { new NextSession { ShowId = "S4", OrganizationId = "O1" } }));
        });

        [Fact]
        public void RefreshMethods_UpdateKnownRowsInsertNewOnes_AndLeaveTheRest() => TestApp.Run(async () =>
        {
            var database = await EmptyStore();
            await database.RefreshShowsAsync(new[] { new Show { ShowId = "S1", Name = "One" }, new Show { ShowId = "S2", Name = "Two" } });
            await database.RefreshTheatersAsync(new[] { new Theater { Id = "T1", Name = "Old hall" } });

            // The second pass updates S1, inserts S3 and leaves S2, which it omits, unchanged;
            // likewise T1 is renamed and T2 added.
            await database.RefreshShowsAsync(new[] { new Show { ShowId = "S1", Name = "One again" }, new Show { ShowId = "S3", Name = "Three" } });
            await database.RefreshTheatersAsync(new[] { new Theater { Id = "T1", Name = "New hall" }, new Theater { Id = "T2", Name = "Second hall" } });

            // The second lambda is the sort key, so the names come back in id order: S1, S2, S3.
            var shows = (await database.GetItemsAsync<Show, string>(s => true, s => s.ShowId)).Select(s => s.Name);
            Assert.Equal(new[] { "One again", "Two", "Three" }, shows);
            var theaters = (await database.GetItemsAsync<Theater, string>(t => true, t => t.Id)).Select(t => t.Name);
            Assert.Equal(new[] { "New hall", "Second hall" }, theaters);
        });
    }
}
