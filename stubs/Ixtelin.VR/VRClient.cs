// Stand-in for the maker's VR store client library (Ixtelin.VR): the store's client. It speaks JSON over HTTP to
// <address>/vr/<version>/... (stubs/Servers VRArea here), sending the user's id, account and token with each call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.VR
{
    public interface IVRClient : IDisposable
    {
        Task<Product> GetProductAsync(int id);

        Task<ProductsPage> GetProductsAsync(int offset, int count, string key, ProductGroups group,
            IEnumerable<ProductCategories> categories, Dictionary<int, IEnumerable<int>> devices, ProductOrders order,
            IEnumerable<ProductPlatforms> platforms, IEnumerable<ProductGenres> genres);

        Task<List<string>> GetProductSpellingSuggestionAsync(int count, string key);

        Task<List<Region>> GetRegionsAsync();

        Task<List<ExchangeRate>> GetExchangeRatesAsync();

        Task<DeviceTypesPage> GetDeviceTypesAsync();

        Task<DevicesPage> GetDevicesAsync(IEnumerable<int> types, int offset, int count, string key);

        Task<List<string>> GetDeviceSpellingSuggestionAsync(IEnumerable<int> types, int count, string key);

        Task<DevicesPage> GetUserDevicesAsync(int offset, int count, string key);

        Task PostUserDeviceAsync(int deviceId);

        Task DeleteUserDeviceAsync(int deviceId);

        Task PostDeviceFeedbackAsync(string name, string type, string comment);

        Task<CommentsPage> GetCommentsAsync(int offset, int count, int reviewId);

        Task PostCommentAsync(int reviewId, string content);

        Task ReportReviewAsync(int reviewId, ReportStatuses report);

        Task ApproveReviewAsync(int reviewId, ApprovalStatuses approval);
    }

    /// <summary>The store answered with an error status.</summary>
    public class VRClientException : Exception
    {
        public int StatusCode { get; private set; }

        public VRClientException(int statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }
    }

    public class VRClient : IVRClient
    {
        private readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        private readonly string _baseAddress;
        private readonly string _userId;
        private readonly string _account;
        private readonly string _token;

        /// <summary>Store time minus local time, known after InitializeAsync.</summary>
        public static TimeSpan ServerTimeOffset { get; private set; }

        public VRClient(string address, string version, string userId, string account, string token)
        {
            _baseAddress = (address ?? string.Empty).TrimEnd('/') + "/vr/" + (version ?? string.Empty).Trim('/') + "/";
            _userId = userId ?? string.Empty;
            _account = account ?? string.Empty;
            _token = token ?? string.Empty;
        }

        /// <summary>Reads the store's time, so times the store sends can be compared with local ones.</summary>
        public async Task InitializeAsync()
        {
            JObject time = await SendAsync<JObject>(HttpMethod.Get, "time", null);
            ServerTimeOffset = ((DateTime)time["Now"]).ToUniversalTime() - DateTime.UtcNow;
        }

        public Task<Product> GetProductAsync(int id)
        {
            return SendAsync<Product>(HttpMethod.Get, "products/" + id, null);
        }

        public Task<ProductsPage> GetProductsAsync(int offset, int count, string key, ProductGroups group,
            IEnumerable<ProductCategories> categories, Dictionary<int, IEnumerable<int>> devices, ProductOrders order,
            IEnumerable<ProductPlatforms> platforms, IEnumerable<ProductGenres> genres)
        {
            string deviceQuery = string.Join(";", (devices ?? new Dictionary<int, IEnumerable<int>>())
                .Select(p => p.Key + ":" + string.Join(",", p.Value ?? new int[0])));
            return SendAsync<ProductsPage>(HttpMethod.Get, "products" + Query(
                "offset", offset, "count", count, "key", key, "group", group,
                "categories", List(categories), "devices", deviceQuery, "order", order,
                "platforms", List(platforms), "genres", List(genres)), null);
        }

        public Task<List<string>> GetProductSpellingSuggestionAsync(int count, string key)
        {
            return SendAsync<List<string>>(HttpMethod.Get, "products/suggestions" + Query("count", count, "key", key), null);
        }

        public Task<List<Region>> GetRegionsAsync()
        {
            return SendAsync<List<Region>>(HttpMethod.Get, "regions", null);
        }

        public Task<List<ExchangeRate>> GetExchangeRatesAsync()
        {
            return SendAsync<List<ExchangeRate>>(HttpMethod.Get, "rates", null);
        }

        public Task<DeviceTypesPage> GetDeviceTypesAsync()
        {
            return SendAsync<DeviceTypesPage>(HttpMethod.Get, "devicetypes", null);
        }

        public Task<DevicesPage> GetDevicesAsync(IEnumerable<int> types, int offset, int count, string key)
        {
            return SendAsync<DevicesPage>(HttpMethod.Get, "devices" + Query("types", List(types), "offset", offset, "count", count, "key", key), null);
        }

        public Task<List<string>> GetDeviceSpellingSuggestionAsync(IEnumerable<int> types, int count, string key)
        {
            return SendAsync<List<string>>(HttpMethod.Get, "devices/suggestions" + Query("types", List(types), "count", count, "key", key), null);
        }

        public Task<DevicesPage> GetUserDevicesAsync(int offset, int count, string key)
        {
            return SendAsync<DevicesPage>(HttpMethod.Get, "user/devices" + Query("offset", offset, "count", count, "key", key), null);
        }

        public Task PostUserDeviceAsync(int deviceId)
        {
            return SendAsync<JToken>(HttpMethod.Post, "user/devices", new JObject { ["ID"] = deviceId });
        }

        public Task DeleteUserDeviceAsync(int deviceId)
        {
            return SendAsync<JToken>(HttpMethod.Delete, "user/devices" + Query("id", deviceId), null);
        }

        public Task PostDeviceFeedbackAsync(string name, string type, string comment)
        {
            return SendAsync<JToken>(HttpMethod.Post, "devices/feedback", new JObject { ["Name"] = name, ["Type"] = type, ["Comment"] = comment });
        }

        public Task<CommentsPage> GetCommentsAsync(int offset, int count, int reviewId)
        {
            return SendAsync<CommentsPage>(HttpMethod.Get, "reviews/" + reviewId + "/comments" + Query("offset", offset, "count", count), null);
        }

        public Task PostCommentAsync(int reviewId, string content)
        {
            return SendAsync<JToken>(HttpMethod.Post, "reviews/" + reviewId + "/comments", new JObject { ["Content"] = content });
        }

        public Task ReportReviewAsync(int reviewId, ReportStatuses report)
        {
            return SendAsync<JToken>(HttpMethod.Post, "reviews/" + reviewId + "/report", new JObject { ["Report"] = report.ToString() });
        }

        public Task ApproveReviewAsync(int reviewId, ApprovalStatuses approval)
        {
            return SendAsync<JToken>(HttpMethod.Post, "reviews/" + reviewId + "/approval", new JObject { ["Approval"] = approval.ToString() });
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string route, JObject body)
        {
            using (var request = new HttpRequestMessage(method, new Uri(_baseAddress + route)))
            {
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + _token);
                request.Headers.TryAddWithoutValidation("X-User-ID", _userId);
                request.Headers.TryAddWithoutValidation("X-Account", _account);
                if (body != null)
                {
                    request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
                }
                using (HttpResponseMessage response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new VRClientException((int)response.StatusCode, string.Format("{0} {1}: {2} {3}", method, route, (int)response.StatusCode, text));
                    }
                    return string.IsNullOrWhiteSpace(text) ? default(T) : JsonConvert.DeserializeObject<T>(text);
                }
            }
        }

        private static string List<T>(IEnumerable<T> values)
        {
            return values == null ? string.Empty : string.Join(",", values.Select(v => v.ToString()));
        }

        private static string Query(params object[] pairs)
        {
            var builder = new StringBuilder();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                builder.Append(builder.Length == 0 ? "?" : "&").Append(pairs[i]).Append('=')
                    .Append(Uri.EscapeDataString(Convert.ToString(pairs[i + 1], System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty));
            }
            return builder.ToString();
        }

        public void Dispose()
        {
            _http.Dispose();
        }
    }
}
