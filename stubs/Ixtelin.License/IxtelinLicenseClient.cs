// Stand-in for the maker's licence client (Ixtelin.License): asks the licence server at ServerUrl about this user's
// licence and raises IxtelinLicenseRequestException from every answer that is not a licence. It makes no key and
// grants nothing by itself: the licence server stand-in (stubs/Servers LicenseArea) refuses every request.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Ixtelin.Emily.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.License
{
    public class IxtelinLicenseClient
    {
        public string ServerUrl { get; set; }
        public string AppID { get; set; }
        public string ServiceCode { get; set; }
        public string UserUUID { get; set; }
        public string UserToken { get; set; }
        public string APIVersion { get; set; }

        /// <summary>The licence this user holds on this machine.</summary>
        public Task<LicenseResponse> GetCurrentLicenseAsync(MachineID machineId)
        {
            string fingerprint = machineId == null ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(
                string.Format("{0}_{1}_{2}", machineId.MacAddress, machineId.VolumeSerialNumber, machineId.SystemOSId)));
            return PostAsync("license/verify", new JObject { ["deviceFingerprint"] = fingerprint });
        }

        /// <summary>Registers a licence key for this user.</summary>
        public Task<LicenseResponse> RegisterAsync(string key)
        {
            return PostAsync("license/register", new JObject { ["licenseKey"] = key ?? string.Empty });
        }

        private async Task<LicenseResponse> PostAsync(string route, JObject body)
        {
            if (string.IsNullOrEmpty(ServerUrl))
                throw new InvalidOperationException("ServerUrl is not set.");
            body["appId"] = AppID ?? string.Empty;
            body["serviceCode"] = ServiceCode ?? string.Empty;
            body["uuid"] = UserUUID ?? string.Empty;
            body["apiVersion"] = APIVersion ?? string.Empty;

            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(ServerUrl.TrimEnd('/') + "/"), route)))
            {
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + (UserToken ?? string.Empty));
                request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    JObject answer = null;
                    try { answer = JObject.Parse(text); } catch (JsonException) { }

                    int errorNumber = answer?["errorNumber"]?.Value<int?>() ?? -1;
                    int resultCode = answer?["resultCode"]?.Value<int?>() ?? 0;
                    if (response.StatusCode != HttpStatusCode.OK || answer == null || resultCode != 0 || answer["data"] == null)
                    {
                        throw new IxtelinLicenseRequestException(response.StatusCode, errorNumber, resultCode,
                            (string)answer?["errorCode"] ?? string.Empty, (string)answer?["message"] ?? text);
                    }
                    return answer.ToObject<LicenseResponse>();
                }
            }
        }
    }

    /// <summary>An answer of the licence server that holds a licence.</summary>
    public class LicenseResponse
    {
        [JsonProperty("time")]
        public DateTime Time { get; set; }

        [JsonProperty("data")]
        public LicenseData Data { get; set; }
    }

    public class LicenseData
    {
        [JsonProperty("registerTime")]
        public DateTime RegisterTime { get; set; }

        [JsonProperty("expireTime")]
        public DateTime ExpireTime { get; set; }
    }

    /// <summary>The licence server answered, but with no licence: its HTTP status, error number (below 0: a system error),
    /// result code (the business answer) and error code.</summary>
    public class IxtelinLicenseRequestException : Exception
    {
        public HttpStatusCode HttpStatusCode { get; private set; }
        public int ErrorNumber { get; private set; }
        public int ResultCode { get; private set; }
        public string ErrorCode { get; private set; }

        public IxtelinLicenseRequestException(HttpStatusCode httpStatusCode, int errorNumber, int resultCode, string errorCode, string message)
            : base(message)
        {
            HttpStatusCode = httpStatusCode;
            ErrorNumber = errorNumber;
            ResultCode = resultCode;
            ErrorCode = errorCode;
        }
    }
}
