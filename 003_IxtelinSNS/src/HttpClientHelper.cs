/*
 * Sends the HTTP requests of the social-network clients. SendAsync sends a prepared request and
 * returns the body of a successful answer; an error status throws. PostMultipartFormDataAsync posts
 * a ready multipart body and tells whether the server accepted it. PostAsync streams a body made of
 * several parts (bytes and files) in chunks, so a large video is never held in memory whole; it
 * reports progress after each chunk and stops when the token is cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.SNS
{
    internal static class HttpClientHelper
    {
        private const int ChunkSize = 5 * 8192;

        internal static async Task<string> SendAsync(HttpRequestMessage request)
        {
            using (HttpClient client = new HttpClient())
            using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        internal static async Task<bool> PostMultipartFormDataAsync(string url, byte[] postData, string boundary,
            CancellationToken token = default(CancellationToken), Action<HttpSendProgressEventArgs> progress = null)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
                using (HttpResponseMessage response = await PostAsync(request, "multipart/form-data; boundary=" + boundary,
                    new Stream[] { new MemoryStream(postData) }, null, token, progress).ConfigureAwait(false))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                // A failed connection or a cancelled upload is a failed post.
                return false;
            }
        }

        /// <summary>
        /// Sends request with the parts, one after another, as its body of type contentType. Progress
        /// carries onlyKey. The answer comes back whatever its status; the parts are closed once sent.
        /// </summary>
        internal static async Task<HttpResponseMessage> PostAsync(HttpRequestMessage request, string contentType, IList<Stream> parts,
            string onlyKey, CancellationToken token, Action<HttpSendProgressEventArgs> progress)
        {
            request.Content = new PartsContent(parts, onlyKey, token, progress);
            request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            using (HttpClient client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan })
            {
                return await client.SendAsync(request, token).ConfigureAwait(false);
            }
        }

        private class PartsContent : HttpContent
        {
            private readonly IList<Stream> _parts;
            private readonly string _onlyKey;
            private readonly CancellationToken _token;
            private readonly Action<HttpSendProgressEventArgs> _progress;

            public PartsContent(IList<Stream> parts, string onlyKey, CancellationToken token, Action<HttpSendProgressEventArgs> progress)
            {
                _parts = parts;
                _onlyKey = onlyKey;
                _token = token;
                _progress = progress;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                long total = _parts.Sum(p => p.Length);
                long sent = 0;
                byte[] buffer = new byte[ChunkSize];
                foreach (Stream part in _parts)
                {
                    int read;
                    while ((read = await part.ReadAsync(buffer, 0, buffer.Length, _token).ConfigureAwait(false)) > 0)
                    {
                        _token.ThrowIfCancellationRequested();
                        await stream.WriteAsync(buffer, 0, read, _token).ConfigureAwait(false);
                        sent += read;
                        if (_progress != null)
                            _progress(new HttpSendProgressEventArgs(sent, (int)(sent * 100 / total), total, _onlyKey));
                    }
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = _parts.Sum(p => p.Length);
                return true;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    foreach (Stream part in _parts)
                        part.Dispose();
                }
                base.Dispose(disposing);
            }
        }
    }
}
