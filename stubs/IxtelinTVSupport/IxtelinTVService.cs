// Stand-in for the maker's streaming-server client (IxtelinTVSupport): asks the streaming server at the given address
// (stubs/Servers StreamingArea here) to create a stream for the signed-in user's token, and hands back the HTTP result
// with the stream id and ingest endpoint.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxtelinTVSupport
{
    public class StreamInfo
    {
        public string streaming_id { get; set; }
        public string endpoint { get; set; }
    }

    /// <summary>Answer of the streaming server: the HTTP status, the data of a success, and the error code and message.</summary>
    public class TVResult<T>
    {
        public HttpStatusCode Result { get; set; }
        public T Data { get; set; }
        public int StatusCode { get; set; }
        public string StatusMsg { get; set; }
    }

    public interface ITVService
    {
        Task<TVResult<StreamInfo>> CreateStream(string title, string tag, string description);
    }

    public class IxtelinTVService : ITVService
    {
        private readonly string token;
        private readonly string serverUrl;
        private readonly string clientId;

        public IxtelinTVService(string token, string serverUrl, string clientId)
        {
            this.token = token;
            this.serverUrl = serverUrl;
            this.clientId = clientId;
        }

        public async Task<TVResult<StreamInfo>> CreateStream(string title, string tag, string description)
        {
            var result = new TVResult<StreamInfo>();
            try
            {
                using (var client = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(serverUrl.TrimEnd('/') + "/"), "tv/streams")))
                {
                    request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
                    request.Headers.TryAddWithoutValidation("client_id", clientId ?? string.Empty);
                    var body = new JObject { ["title"] = title, ["tag"] = tag, ["description"] = description };
                    request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        result.Result = response.StatusCode;
                        result.StatusCode = (int)response.StatusCode;
                        if (response.IsSuccessStatusCode)
                            result.Data = JsonConvert.DeserializeObject<StreamInfo>(text);
                        else
                            result.StatusMsg = text;
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is JsonException || e is UriFormatException || e is ArgumentNullException)
            {
                result.Result = HttpStatusCode.ServiceUnavailable;
                result.StatusCode = -1;
                result.StatusMsg = e.Message;
            }
            return result;
        }
    }
}
