using System;
using System.Linq;
using System.Threading.Tasks;
using Seltarel.Base.Helpers;
using Seltarel.Base.Models;

namespace Seltarel.Base.Data
{
    /// <summary>
    /// Brings the portal's data into the local store.
    /// </summary>
    public class DatabaseUpdater
    {
        readonly Fila12Services _services;
        readonly App12Database _database = new App12Database();

        public DatabaseUpdater(string portalId)
        {
            _services = new Fila12Services(Settings.PortalBaseAddress, portalId);
        }

        public Task<bool> CheckChanges()
        {
            return _services.CheckChanges();
        }

        public async Task GetNextSessions()
        {
            var nextSessions = await _services.GetNextSessions();
            await _database.UpdateNextSessions(nextSessions.ToList());
        }

        /// <summary>
        /// Stores the shows, sessions, organizations and theaters changed since the last update.
        /// The last-update date moves on to the time this update started only when rows came, so
        /// a portal that could not be reached is asked for the same changes next time.
        /// </summary>
        public async Task UpdateDatabaseAsync()
        {
            var startedAt = DateTime.Now;
            var shows = (await _services.GetShowsByPortalId()).ToList();
            var sessions = (await _services.GetSessionsByPortalId()).ToList();
            var organizations = (await _services.GetOrganizationsByPortalId()).ToList();
            var theaters = (await _services.GetTheatersByPortalId()).ToList();
            await _database.RefreshShowsAsync(shows);
            await _database.RefreshSessionsAsync(sessions);
            await _database.RefreshOrganizationsAsync(organizations);
            await _database.RefreshTheatersAsync(theaters);
            if (shows.Count + sessions.Count + organizations.Count + theaters.Count > 0)
            {
                Settings.LastUpdatedDate = startedAt;
            }
        }

        public async Task SendSessionRating(Session session, Guid deviceId, string deviceOS, double? latitude = null, double? longitude = null)
        {
            await _services.SendSessionRating(session.Score, session.Id, deviceId, deviceOS, latitude, longitude);
            await _database.UpdateSession(session);
        }
    }
}
