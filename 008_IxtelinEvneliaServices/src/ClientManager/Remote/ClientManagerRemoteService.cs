/*
 * Fetches client-type lists, single client records and UI settings from a remote server using HTTP
 * GET. Each public method builds its URL through GetRequestUrl, sends it with a new HttpClient
 * that is disposed afterwards, and throws on a non-success HTTP status. The body is then parsed on
 * a pool thread by JsonDeserializeAsync. The first two methods also throw when the reply's Code is
 * not Success, while the settings method returns the reply without checking Code. Calls share no
 * state and need no particular order.
 */
using Newtonsoft.Json;
using Ixtelin.Evnelia.Services.ClientManager.Remote.Models;
using Ixtelin.Evnelia.Services.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.ClientManager.Remote
{
    class ClientManagerRemoteService
    {
        public async Task<IEnumerable<string>> GetClientTypesAsync()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // An empty dictionary yields a URL with only the route and version parts.
            string requestUrl = this.GetRequestUrl("getDistributorList", parameters);
            using (var httpClient = new HttpClient())
            {
                var httpResponse = await httpClient.GetAsync(requestUrl);
                // Throws HttpRequestException for a non-2xx status, before any body is read.
                httpResponse.EnsureSuccessStatusCode();
                var body = await httpResponse.Content.ReadAsStringAsync();
                var json = await this.JsonDeserializeAsync<RemoteClientTypeList>(body);
                // An application failure can come inside a successful HTTP reply, so Code is
                // checked separately; its numeric value goes into the exception message.
                if (json.Code != RemoteCodes.Success)
                {
                    throw new Exception(string.Format("GetClientTypesAsync failed, requestUrl:{0}, Code:{1}", requestUrl, (int)json.Code));
                }

                // A missing Platform list becomes an empty array, so callers can enumerate the
                // result without a null check.
                if (json.Platform != null)
                {
                    return json.Platform;
                }
                else
                {
                    return new string[0];
                }
            }
        }

        public async Task<RemoteClient> GetClientAsync(string clientType, string region)
        {
            Dictionary<string, object> parms = new Dictionary<string, object>();
            // Dictionary insertion order here sets the query order: location comes first, then
            // platform.
            parms.Add("location", region);
            parms.Add("platform", clientType.ToString());
            string requestUrl = this.GetRequestUrl("getDistributorClientList", parms);
            using (var httpClient = new HttpClient())
            {
                var httpResponse = await httpClient.GetAsync(requestUrl);
                httpResponse.EnsureSuccessStatusCode();
                var body = await httpResponse.Content.ReadAsStringAsync();
                var json = await this.JsonDeserializeAsync<RemoteArrayResponse<RemoteClient>>(body);
                if (json.Code != RemoteCodes.Success)
                {
                    throw new Exception(string.Format("GetClients failed, requestUrl:{0}, Code:{1}", requestUrl, (int)json.Code));
                }

                if (json.Items != null)
                {
                    // Only the first item is used; an empty list gives null, the same as a missing
                    // list.
                    return json.Items.FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }
        }

        public async Task<RemoteConfig> GetClientsUIConfigAsync(RemoteClientUIConfigTypes configType)
        {
            Dictionary<string, object> parms = new Dictionary<string, object>();
            // The enum goes into the query as its integer value, e.g. type=2.
            parms.Add("type", (int)configType);
            string requestUrl = this.GetRequestUrl("getKelSettings", parms);
            using (var httpClient = new HttpClient())
            {
                var httpResponse = await httpClient.GetAsync(requestUrl);
                httpResponse.EnsureSuccessStatusCode();
                var body = await httpResponse.Content.ReadAsStringAsync();
                var json = await this.JsonDeserializeAsync<RemoteConfig>(body);
                // A reply that parses to null is replaced with a Failed result, so callers always
                // get an object and must check Code themselves.
                if (json == null)
                {
                    json = new RemoteConfig();
                    json.Code = RemoteCodes.Failed;
                }
                return json;
            }
        }

        private Task<T> JsonDeserializeAsync<T>(string value)
        {
            // Parsing runs through Task.Run so large bodies don't block the caller; the task's
            // result is whatever Deserialize returns, including null.
            return Task.Run(() =>
            {
                JsonSerializer serializer = JsonSerializer.CreateDefault();
                using (var stringReader = new StringReader(value))
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return serializer.Deserialize<T>(jsonTextReader);
                }
            });
        }

        private string GetRequestUrl(string function, Dictionary<string, object> parameters)
        {
            // The entry assembly's version is sent with every request.
            string gsVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            Settings settings = Settings.Default;
            StringBuilder sb = new StringBuilder();
            if (parameters != null)
            {
                foreach (var item in parameters)
                {
                    // Each pair is appended as &key=value, in enumeration order and using the
                    // value's ToString form.
                    sb.Append(string.Format("&{0}={1}", item.Key, item.Value));
                }
            }
            return string.Format("{0}?r=ClientManage_{1}/{2}&version={3}{4}",
                settings.GameStoreServerBaseAddress, "5_2", function, gsVersion, sb);
        }
    }
}
