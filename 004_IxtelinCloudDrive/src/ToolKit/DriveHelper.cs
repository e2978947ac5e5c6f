using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Ixtelin.CloudDrive.InterfaceDefine;

namespace Ixtelin.CloudDrive.ToolKit
{
    /// <summary>
    /// What the Google Drive and OneDrive clients share: cloud paths, JSON answers, the OAuth2 token
    /// endpoint, and reading/writing the transferred bytes with progress and cancel.
    /// </summary>
    internal static class DriveHelper
    {
        internal const int TransferBlock = 128 * 1024;
        internal const int MaxRetry = 5;

        private static readonly JsonSerializerSettings TolerantSettings = new JsonSerializerSettings
        {
            // a field shaped otherwise than the model is skipped, the rest is read
            Error = (sender, e) => e.ErrorContext.Handled = true
        };

        /// <summary>
        /// The segments of a cloud path ('\' or '/' separated, empty ones dropped).
        /// </summary>
        internal static string[] Segments(string path)
        {
            return (path ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// "\IxtelinCortex\Savegames\Game/" becomes "/IxtelinCortex/Savegames/Game"; the root is "".
        /// </summary>
        internal static string Normalize(string path)
        {
            return string.Concat(Segments(path).Select(s => "/" + s));
        }

        internal static string Escape(string path)
        {
            return string.Concat(Segments(path).Select(s => "/" + Uri.EscapeDataString(s)));
        }

        internal static string Parent(string path)
        {
            var segments = Segments(path);
            return string.Concat(segments.Take(segments.Length - 1).Select(s => "/" + s));
        }

        internal static string Name(string path)
        {
            return Segments(path).LastOrDefault() ?? string.Empty;
        }

        internal static T Deserialize<T>(IRestResponse response) where T : class
        {
            if (!RestSharpHelper.IsSuccess(response) || string.IsNullOrEmpty(response.Content))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(response.Content, TolerantSettings);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        internal static void AddJson(IRestRequest request, object body)
        {
            request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
        }

        /// <summary>
        /// POSTs the form to an OAuth2 token endpoint; the result holds access_token and refresh_token
        /// (the given refresh token when the answer brings none).
        /// </summary>
        internal static LoginResult RequestToken(string tokenUrl, string refreshToken, params KeyValuePair<string, string>[] form)
        {
            var request = new RestRequest(Method.POST);
            foreach (var pair in form)
            {
                request.AddParameter(pair.Key, pair.Value);
            }
            var response = new RestClient(tokenUrl).Execute(request);
            var result = RestSharpHelper.ToResult<LoginResult>(response);
            var answer = Deserialize<JObject>(response);
            if (result.CustomErrorCode != CustomErrorCodeEnum.Success || answer == null || answer["access_token"] == null)
            {
                if (result.CustomErrorCode == CustomErrorCodeEnum.Success)
                {
                    result.CustomErrorCode = CustomErrorCodeEnum.UnknowError;
                }
                result.Token = string.Empty;
                result.RefreshToken = string.Empty;
                return result;
            }
            result.Token = (string)answer["access_token"];
            result.RefreshToken = (string)answer["refresh_token"] ?? refreshToken;
            return result;
        }

        internal static KeyValuePair<string, string> Pair(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }

        /// <summary>
        /// Reads length bytes from the stream, block by block, counting them; stops early on cancel.
        /// </summary>
        internal static byte[] Read(Stream stream, long length, TransferProgress progress, CancellationTokenSource tokenSource)
        {
            var buffer = new MemoryStream((int)length);
            var block = new byte[TransferBlock];
            int read = 1;
            while (buffer.Length < length && read > 0 && !IsCancelled(tokenSource))
            {
                read = stream.Read(block, 0, (int)Math.Min(block.Length, length - buffer.Length));
                buffer.Write(block, 0, read);
                progress.Add(read);
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Copies an answer into the file, block by block, counting them; stops early on cancel.
        /// </summary>
        internal static void Copy(Stream from, Stream to, TransferProgress progress, CancellationTokenSource tokenSource)
        {
            var block = new byte[TransferBlock];
            int read;
            while (!IsCancelled(tokenSource) && (read = from.Read(block, 0, block.Length)) > 0)
            {
                to.Write(block, 0, read);
                progress.Add(read);
            }
        }

        internal static bool IsCancelled(CancellationTokenSource tokenSource)
        {
            return tokenSource != null && tokenSource.IsCancellationRequested;
        }

        /// <summary>
        /// Whether a failed request is worth sending again: the connection broke (not a cancel, not an
        /// answer of the server) and retries are left; waits a little before the next try.
        /// </summary>
        internal static async Task<bool> RetryAsync(IRestResponse response, int retry)
        {
            if (response.ResponseStatus != ResponseStatus.Error || retry >= MaxRetry)
            {
                return false;
            }
            await Task.Delay(3 * 1000);
            return true;
        }

        internal static T Run<T>(Func<Task<T>> task)
        {
            return Task.Run(task).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Counts the bytes of one upload or download and reports them as HttpSendProgress events.
    /// </summary>
    internal class TransferProgress
    {
        private readonly Action<HttpSendProgressEventArgs> _report;
        private long _done;
        private long _total;

        internal TransferProgress(Action<HttpSendProgressEventArgs> report)
        {
            _report = report;
        }

        internal void Begin(long total)
        {
            _done = 0;
            _total = Math.Max(total, 0);
            Report();
        }

        internal void Add(long bytes)
        {
            if (_total <= 0)
            {
                return;
            }
            _done += bytes;
            Report();
        }

        internal void End()
        {
            _done = _total;
            Report();
            _total = 0;
        }

        private void Report()
        {
            int percentage = _total > 0 ? (int)((double)_done / _total * 100) : 0;
            _report(new HttpSendProgressEventArgs(_done, percentage, _total));
        }
    }
}
