/*
 * Calls a remote JSON API with HTTP POST to fetch shows, sessions, organizations, theaters and
 * upcoming sessions for one portal, to ask whether data changed, and to send a session rating.
 * Each request body is a JSON object carrying the portal id. The fetch calls go through Get, which
 * also sends the last update date from Settings and paging fields, then pull a named array from
 * the response and deserialize it. Network failures and non-success statuses become an empty
 * string, which the fetch methods map to an empty list and CheckChanges maps to true.
 */
using Seltarel.Base.Helpers;
using Seltarel.Base.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Seltarel.Base.Data
{
    class Fila12Services
    {
        /// <summary>
        /// Static and created only by the first constructor call, so later instances ignore their
        /// baseUri and all of them send through this one client.
        /// </summary>
        private static HttpClient _client;
        private string _portalId;

        public Fila12Services(string baseUri, string portalId)
        {
            if (_client == null)
            {
                _client = new HttpClient
                {
                    BaseAddress = new Uri(baseUri)
                };
            }
            _portalId = portalId;
        }

        /// <summary>
        /// Posts a query for page 1 of up to pageSize rows sorted by Id ascending, with
        /// LastUpdatedDate taken from Settings. The default Int32.MaxValue asks for all rows in one
        /// page. Returns the body on a success status and an empty string on any other status or on
        /// an exception.
        /// </summary>
        private async Task<string> Get(string uri, int pageSize = Int32.MaxValue)
        {
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            JObject json = new JObject();
            json.Add("PortalId", _portalId);
            json.Add("LastUpdatedDate", Settings.LastUpdatedDate);
            json.Add("PageSize", pageSize);
            json.Add("CurrentPageNumber", 1);
            json.Add("SortExpression", "Id");
            json.Add("SortDirection", "ASC");

            var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");

            try
            {
                HttpResponseMessage response = await _client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
                return String.Empty;
            }
            catch(Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Follows the same request pattern as Get, but the body has only PortalId and the date,
        /// under the key LastUpdate, with no paging fields.
        /// </summary>
        private async Task<string> CheckChanges(string uri)
        {
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            JObject json = new JObject();
            json.Add("PortalId", _portalId);
            json.Add("LastUpdate", Settings.LastUpdatedDate);

            var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");

            try
            {
                HttpResponseMessage response = await _client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
                return String.Empty;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Expects a JSON object holding a showList array; an empty response yields an empty list
        /// rather than null.
        /// </summary>
        public async Task<IEnumerable<Show>> GetShowsByPortalId()
        {
            var response = await Get("api/Show/GetShowsByPortalId/");

            if (string.IsNullOrEmpty(response))
            {
                return new List<Show>();
            }

            var result = JObject.Parse(response);

            return JsonConvert.DeserializeObject<List<Show>>(result.GetValue("showList").ToString());
        }

        /// <summary>
        /// An empty response, from a failed call or a non-success status, returns true, so an
        /// unreachable server counts as changed data.
        /// </summary>
        public async Task<bool> CheckChanges()
        {
            var response = await CheckChanges("api/CheckChanges/CheckAllTables/");

            if (string.IsNullOrEmpty(response))
            {
                return true;
            }

            var result = JObject.Parse(response);

            result.TryGetValue("dataChanges", out JToken dataChanges);

            return dataChanges.ToObject<bool>();
        }

        public async Task<IEnumerable<Session>> GetSessionsByPortalId()
        {
            var response = await Get("api/Session/GetSessionsByPortalId/");

            if (string.IsNullOrEmpty(response))
            {
                return new List<Session>();
            }

            var result = JObject.Parse(response);

            return JsonConvert.DeserializeObject<List<Session>>(result.GetValue("sessionList").ToString());
        }

        public async Task<IEnumerable<Organization>> GetOrganizationsByPortalId()
        {
            var response = await Get("api/Organization/GetOrganizationsByPortalId/");

            if (string.IsNullOrEmpty(response))
            {
                return new List<Organization>();
            }

            var result = JObject.Parse(response);

            return JsonConvert.DeserializeObject<List<Organization>>(result.GetValue("organizationList").ToString());
        }

        public async Task<IEnumerable<Theater>> GetTheatersByPortalId()
        {
            var response = await Get("api/Theater/GetTheatersByPortalId/");

            if (string.IsNullOrEmpty(response))
            {
                return new List<Theater>();
            }

            var result = JObject.Parse(response);

            return JsonConvert.DeserializeObject<List<Theater>>(result.GetValue("theaterList").ToString());
        }

        /// <summary>
        /// Asks for only 10 rows, the first page in Id order, where the other fetch methods request
        /// the full list.
        /// </summary>
        public async Task<IEnumerable<NextSession>> GetNextSessions()
        {
            var response = await Get("api/Session/GetNextSessions/", 10);

            if (string.IsNullOrEmpty(response))
            {
                return new List<NextSession>();
            }

            var result = JObject.Parse(response);

            return JsonConvert.DeserializeObject<List<NextSession>>(result.GetValue("sessionList").ToString());
        }

        /// <summary>
        /// Posts one rating. The caller gets no result, since a non-success status or an exception
        /// simply returns.
        /// </summary>
        public async Task SendSessionRating(int score, string sessionId, Guid deviceId, string deviceOS, double? latitude, double? longitude)
        {
            var uri = "api/Rate/AddRate";
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            JObject json = new JObject();
            json.Add("PortalId", _portalId);
            json.Add("Score", score);
            json.Add("SessionId", sessionId);
            json.Add("DeviceId", deviceId);
            json.Add("DeviceOS", deviceOS);
            // The coordinates are sent as strings. double.ToString uses the current culture, so in
            // a culture with a comma decimal separator 41.5 prints as "41,5" and the Replace turns
            // it back into "41.5".
            if (latitude != null)
                json.Add("Latitude", latitude.ToString().Replace(",", "."));
            if (longitude != null)
                json.Add("Longitude", longitude.ToString().Replace(",", "."));

            var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");

            try
            {
                HttpResponseMessage response = await _client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
