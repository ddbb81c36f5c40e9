/*
 * Stores shows, sessions, theaters and organizations in a local SQLite database. It gets its
 * connection from the platform's ISQLiteService and offers generic query helpers plus per-type
 * refresh and merge operations. Every database call runs inside a using block on a lock from one
 * static AsyncLock, so calls from all instances wait on the same lock. CreateDatabaseAsync creates
 * the four tables the other methods read and write. The refresh methods write items one at a time,
 * each under its own lock, while UpdateNextSessions builds lists in memory first and writes them
 * in one locked batch.
 */
using Seltarel.Base.Helpers;
using Seltarel.Base.Models;
using SQLite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Seltarel.Base.Data
{
    public class App12Database
    {
        /// <summary>
        /// Static, so every App12Database instance waits on this same lock even though each holds
        /// its own _connection field.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        readonly SQLiteAsyncConnection _connection;

        public App12Database()
        {
            // Resolved through Xamarin.Forms DependencyService at construction, so an
            // ISQLiteService implementation has to be registered before the first instance is
            // created.
            _connection = DependencyService.Get<ISQLiteService>().GetConnection();
        }

        public async Task CreateDatabaseAsync(bool recreate = false)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // With recreate true the four tables are dropped first, so all stored rows are
                // lost and the create calls below build empty tables.
                if (recreate)
                {
                    await _connection.DropTableAsync<Show>().ConfigureAwait(false);
                    await _connection.DropTableAsync<Session>().ConfigureAwait(false);
                    await _connection.DropTableAsync<Theater>().ConfigureAwait(false);
                    await _connection.DropTableAsync<Organization>().ConfigureAwait(false);
                }

                // In sqlite-net, CreateTableAsync creates a table only when it is absent and adds
                // columns that are new to the model, so calling this without recreate keeps
                // existing rows.
                await _connection.CreateTableAsync<Session>().ConfigureAwait(false);
                await _connection.CreateTableAsync<Show>().ConfigureAwait(false);
                await _connection.CreateTableAsync<Theater>().ConfigureAwait(false);
                await _connection.CreateTableAsync<Organization>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads the whole table of T into a list; a table with no rows gives an empty list, not
        /// null.
        /// </summary>
        public async Task<IEnumerable<T>> GetItemsAsync<T>() where T : new()
        {
            List<T> items;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                items = await _connection.Table<T>().ToListAsync().ConfigureAwait(false);
            }

            return items;
        }

        /// <summary>
        /// sqlite-net turns the expression into a SQL WHERE clause, so it may only use members and
        /// operators that the library can translate.
        /// </summary>
        public async Task<IEnumerable<T>> GetItemsAsync<T>(Expression<Func<T, bool>> exp) where T : new()
        {
            List<T> items;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                items = await _connection.Table<T>().Where(exp).ToListAsync().ConfigureAwait(false);
            }

            return items;
        }

        /// <summary>
        /// U is the type of the ordering key, and rows come back in ascending order of it.
        /// </summary>
        public async Task<IEnumerable<T>> GetItemsAsync<T, U>(Expression<Func<T, bool>> exp, Expression<Func<T, U>> order) where T : new()
        {
            List<T> items;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                items = await _connection.Table<T>().Where(exp).OrderBy(order).ToListAsync().ConfigureAwait(false);
            }

            return items;
        }

        /// <summary>
        /// Returns null when no row matches.
        /// </summary>
        public async Task<T> GetItemAsync<T>(Expression<Func<T, bool>> exp) where T : new()
        {
            T item;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                item = await _connection.Table<T>().Where(exp).FirstOrDefaultAsync().ConfigureAwait(false);
            }

            return item;
        }

        /// <summary>
        /// Uses the same filter as GetItemAsync but returns the matching row with the smallest
        /// order value, or default(T) (null for classes) when nothing matches.
        /// </summary>
        public async Task<T> GetFirstItemAsync<T, U>(Expression<Func<T, bool>> exp, Expression<Func<T, U>> order) where T : new()
        {
            T item;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                item = await _connection.Table<T>().Where(exp).OrderBy(order).FirstOrDefaultAsync().ConfigureAwait(false);
            }

            return item;
        }

        /// <summary>
        /// Sorts descending and takes the first row, so this returns the matching row with the
        /// largest order value.
        /// </summary>
        public async Task<T> GetLastItemAsync<T, U>(Expression<Func<T, bool>> exp, Expression<Func<T, U>> order) where T : new()
        {
            T item;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                item = await _connection.Table<T>().Where(exp).OrderByDescending(order).FirstOrDefaultAsync().ConfigureAwait(false);
            }

            return item;
        }

        /// <summary>
        /// Each item is deleted by its primary key and then inserted again under a fresh lock per
        /// item. Other locked calls can run between items, and a failure partway leaves the earlier
        /// items already written.
        /// </summary>
        public async Task RefreshDataAsync<T>(IEnumerable<T> items) where T : new()
        {
            foreach (var item in items)
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _connection.DeleteAsync(item);
                    await _connection.InsertOrReplaceAsync(item);
                }
            }
        }

        /// <summary>
        /// Upserts by ShowId. FindAsync looks up that primary key and returns null when it is
        /// absent, which chooses between UpdateAsync and InsertAsync. The lookup and the write
        /// share one lock, so no other locked call runs between them.
        /// </summary>
        public async Task RefreshShowsAsync(IEnumerable<Show> items)
        {
            foreach (var item in items)
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    if ((await _connection.FindAsync<Show>(item.ShowId)) != null)
                    {
                        await _connection.UpdateAsync(item);
                    }
                    else
                    {
                        await _connection.InsertAsync(item);
                    }
                }
            }
        }

        /// <summary>
        /// Same per-item upsert as RefreshShowsAsync, keyed on Id.
        /// </summary>
        public async Task RefreshOrganizationsAsync(IEnumerable<Organization> items)
        {
            foreach (var item in items)
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    if ((await _connection.FindAsync<Organization>(item.Id)) != null)
                    {
                        await _connection.UpdateAsync(item);
                    }
                    else
                    {
                        await _connection.InsertAsync(item);
                    }
                }
            }
        }

        /// <summary>
        /// Same per-item upsert as RefreshShowsAsync, keyed on Id.
        /// </summary>
        public async Task RefreshTheatersAsync(IEnumerable<Theater> items)
        {
            foreach (var item in items)
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    if ((await _connection.FindAsync<Theater>(item.Id)) != null)
                    {
                        await _connection.UpdateAsync(item);
                    }
                    else
                    {
                        await _connection.InsertAsync(item);
                    }
                }
            }
        }

        /// <summary>
        /// Same per-item upsert as RefreshShowsAsync, keyed on Id.
        /// </summary>
        public async Task RefreshSessionsAsync(IEnumerable<Session> items)
        {
            foreach (var item in items)
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    if ((await _connection.FindAsync<Session>(item.Id)) != null)
                    {
                        await _connection.UpdateAsync(item);
                    }
                    else
                    {
                        await _connection.InsertAsync(item);
                    }
                }
            }
        }

        /// <summary>
        /// Merges a list of upcoming sessions into the Show, Session and Organization tables. The
        /// loop reads existing rows and fills five lists in memory, then one locked batch writes
        /// updates before inserts. Example: two entries share a ShowId and a SessionId that are not
        /// stored yet. They give one new Show, because the second entry skips the show block, and
        /// one new Session.
        /// </summary>
        public async Task UpdateNextSessions(List<NextSession> nextSessions)
        {
            List<Session> newSessions = new List<Session>();
            List<Session> updatedSessions = new List<Session>();
            List<Show> newShows = new List<Show>();
            List<Show> updatedShows = new List<Show>();
            List<Organization> newOrgs = new List<Organization>();

            foreach (NextSession nextSession in nextSessions)
            {
                // A show is queried and filled only for the first entry with its ShowId. Later
                // entries with that ShowId skip this block, so the first entry's show name, image,
                // company and organization check are the ones that count.
                if (newShows.FirstOrDefault(s => s.ShowId == nextSession.ShowId) == null &&
                    updatedShows.FirstOrDefault(s => s.ShowId == nextSession.ShowId) == null)
                {
                    //Don't query if it's already in Show list to avoid many async accesses to DB
                    var show = await GetItemAsync<Show>(s => s.ShowId == nextSession.ShowId);
                    // A missing show becomes a new object queued for insert, and a found one is
                    // queued for update. In both cases the same object is then filled from the
                    // entry.
                    if (show == null)
                    {
                        show = new Show();
                        newShows.Add(show);
                    }
                    else
                    {
                        updatedShows.Add(show);
                    }
                    show.ShowId = nextSession.ShowId;
                    show.Name = nextSession.ShowName;
                    show.ShowImageUrl = nextSession.ShowImageUrl;
                    show.Company = nextSession.ShowCompany;

                    // Organisations are only ever inserted here, never updated; an existing row
                    // keeps its name, and one already queued in this pass is not queued again.
                    if (newOrgs.FirstOrDefault(o => o.Id == nextSession.OrganizationId) == null &&
                        (await GetItemAsync<Organization>(o => o.Id == nextSession.OrganizationId)) == null)
                    {
                        newOrgs.Add(new Organization { Id = nextSession.OrganizationId, Name = nextSession.OrganizationName, });
                    }
                }

                // Sessions are looked up for every entry, and one already queued as new in this
                // pass is reused, so two entries with the same SessionId are written once and the
                // second entry's values win.
                var session = newSessions.FirstOrDefault(s => s.Id == nextSession.SessionId) ?? await GetItemAsync<Session>(s => s.Id == nextSession.SessionId);
                if (session == null)
                {
                    session = new Session();
                    newSessions.Add(session);
                }
                else if (!newSessions.Contains(session))
                {
                    updatedSessions.Add(session);
                }
                session.Id = nextSession.SessionId;
                session.ShowId = nextSession.ShowId;
                session.Date = nextSession.Date;
                session.Description = nextSession.Description;
            }

            // The GetItemAsync calls above take the lock themselves and run outside this block.
            // Here one lock covers all five writes, and the true argument makes each of them run
            // in its own transaction.
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // A failure here skips the later lists in the batch and reaches the caller.
                await _connection.UpdateAllAsync(updatedSessions, true);
                await _connection.UpdateAllAsync(updatedShows, true);
                await _connection.InsertAllAsync(newSessions, true);
                await _connection.InsertAllAsync(newShows, true);
                await _connection.InsertAllAsync(newOrgs, true);
            }
        }

        /// <summary>
        /// Writes the session by its primary key; in sqlite-net, UpdateAsync changes nothing and
        /// inserts nothing when no row has that key.
        /// </summary>
        public async Task UpdateSession(Session session)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _connection.UpdateAsync(session);
            }
        }
    }
}
