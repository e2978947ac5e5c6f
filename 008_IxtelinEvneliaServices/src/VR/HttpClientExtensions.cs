/*
 * Extension methods on HttpClient that fetch a remote file's size and download it into a local
 * file, resuming from however many bytes the file already holds. DownloadAsync is the public loop
 * around DownloadBaseAsync. Each attempt appends via an HTTP Range request and, when isRetry is
 * set, failed attempts are retried after a randomized back-off until the token is cancelled.
 * Progress is reported through an optional callback as (bytes in file, bytes per second).
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.VR
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Asks only for bytes 0-1 so the size can be learned without transferring the body; for
        /// example, a 206 reply with Content-Range "bytes 0-1/5000" yields 5000.
        /// </summary>
        public static async Task<long> GetTotalBytesAsync(this HttpClient client, string url, CancellationToken ct)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                request.Headers.Range = new RangeHeaderValue()
                {
                    Unit = "bytes",
                    Ranges = { new RangeItemHeaderValue(0L, 1L) }
                };

                // ResponseHeadersRead returns as soon as headers arrive, so a server that ignores
                // Range and streams the whole body is not read into memory.
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct))
                {
                    response.EnsureSuccessStatusCode();
                    // With a Content-Range header its total length is used, and if that length is
                    // unknown the result is null and the exception below is thrown; without
                    // Content-Range (a plain 200) the full Content-Length is the size.
                    var totalBytes = response.Content.Headers.ContentRange != null ? response.Content.Headers.ContentRange.Length : response.Content.Headers.ContentLength;
                    if (totalBytes.HasValue == false)
                    {
                        throw new Exception("There is no Content-Length header");
                    }
                    return totalBytes.Value;
                }
            }
        }

        /// <summary>
        /// Each pass calls DownloadBaseAsync, which resumes from the current file length, and
        /// returns on the first pass that completes. isRetry false turns the first failure other
        /// than cancellation into a rethrow. notifyAction gets the total bytes now in the file and
        /// the last measured speed.
        /// </summary>
        public static async Task DownloadAsync(this HttpClient client, string url, 
            string path, CancellationToken ct, bool isRetry, Action<long, double> notifyAction = null)
        {
            long downloadedBytes = 0;
            // Retry delay in milliseconds; it starts at one second and is recomputed after every
            // failed pass below.
            var retryDelay = 1000;
            var random = new Random();
            do
            {
                // File length before this pass, used after a failure to tell whether the pass
                // wrote anything.
                long startBytes = File.Exists(path) ? new FileInfo(path).Length : 0;
                try
                {
                    // Reset first so a throw from DownloadBaseAsync cannot leave the previous
                    // pass's count here.
                    downloadedBytes = 0;
                    downloadedBytes = await DownloadBaseAsync(client, url, path, ct, notifyAction);
                    return;
                }
                catch (global::System.IO.IOException ex)
                {
                    // IO exceptions end the loop at once, whatever isRetry says; other exceptions
                    // fall to the retry path below.
                    Debug.WriteLine("HttpClientExtensions.DownloadAsync:" + ex);
                    throw ex;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("HttpClientExtensions.DownloadAsync:" + ex);
                    // Bytes appended during the failed pass: current file length minus the length
                    // measured before it, zero if the file is gone or unchanged.
                    downloadedBytes = (File.Exists(path) ? new FileInfo(path).Length : 0) - startBytes;

                    // A failure caused by cancellation (for example the stream disposed by the
                    // registration in DownloadBaseAsync) surfaces as TaskCanceledException with
                    // the original as inner exception.
                    if (ct.IsCancellationRequested)
                    {
                        throw new TaskCanceledException("Download cancelled.", ex);
                    }

                    if (isRetry == false)
                    {
                        throw ex;
                    }
                }

                // No progress grows the delay: it is capped at 30000 and then drawn from [1.5x,
                // 2x). Trace: 1000 gives 1500-1999; a drawn 1700 next gives 2550-3399; once past
                // 30000 it is clamped, so the draw stays in 45000-59999. Any progress drops it
                // back to one second.
                if(downloadedBytes == 0)
                {
                    retryDelay = Math.Min(30000, retryDelay);
                    retryDelay = random.Next((int)(retryDelay * 1.5), retryDelay*2);
                }
                else
                {
                    retryDelay = 1000;
                }


                // Passing the token makes a cancel during the wait throw TaskCanceledException
                // from here.
                await Task.Delay(retryDelay, ct);

            } while (ct.IsCancellationRequested == false);

            // Reached only when cancellation is seen at the loop test after a delay has completed.
            throw new TaskCanceledException("Download retry cancelled.");
        } 

        /// <summary>
        /// Appends the remote content from the current end of the file at path and returns the
        /// bytes received in this call only, not the file total. It throws whatever the request,
        /// the read or the file write throws.
        /// </summary>
        private static async Task<long> DownloadBaseAsync(HttpClient client, 
                string url, string path,
                CancellationToken ct, Action<long, double> notifyAction)
        {
            long downloadedBytes = 0;
            long fileBytes = 0;
            long speedBytes = 0;
            double speed = 0;
            // Read size per loop pass; each pass writes at most 1024 bytes.
            byte[] buffer = new byte[1024];
            int bytesRead = 0;

            // Minimum time between progress callbacks and the window over which speed is averaged.
            TimeSpan notifyInterval = TimeSpan.FromSeconds(1);

            // The parent directory is created first because FileStream does not create missing
            // directories.
            string directoryName = global::System.IO.Path.GetDirectoryName(path);
            if (global::System.IO.Directory.Exists(directoryName) == false)
            {
                global::System.IO.Directory.CreateDirectory(directoryName);
            }

            // OpenOrCreate keeps existing bytes so an earlier partial download can be continued.
            using (var fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
            {

                Stream httpStream = null;
                HttpResponseMessage response = null;
                // On cancellation the response and stream are disposed so a pending read stops;
                // the lambda reads the variables when it runs, so it disposes whichever of them
                // has been assigned by then.
                using (ct.Register(() =>
                {
                    if (httpStream != null)
                        httpStream.Dispose();
                    if (response != null)
                        response.Dispose();
                }))
                {
                    // The write position moves to the end and the existing length becomes the
                    // resume offset; with 4096 bytes on disk the header is "bytes=4096-".
                    fs.Seek(0L, SeekOrigin.End);
                    fileBytes = fs.Length;
                    var request = new HttpRequestMessage(HttpMethod.Get, url);
                    request.Headers.Range = new RangeHeaderValue()
                    {
                        Unit = "bytes",
                        Ranges = { new RangeItemHeaderValue(fileBytes, null) }
                    };

                    using (request)
                    using (response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct))
                    {
                        response.EnsureSuccessStatusCode();

                        // Any success other than 206 means the server sent the whole body, so the
                        // file is emptied and rewritten from zero instead of appending a second
                        // copy after the existing bytes.
                        if (response.StatusCode != global::System.Net.HttpStatusCode.PartialContent)
                        {
                            fs.SetLength(0);
                            fs.Seek(0L, SeekOrigin.Begin);
                            fileBytes = 0;
                        }

                        var totalBytes = response.Content.Headers.ContentRange != null ? response.Content.Headers.ContentRange.Length : response.Content.Headers.ContentLength;

                        using (httpStream = await response.Content.ReadAsStreamAsync())
                        {
                            // Start of the first speed window, measured once the body stream is
                            // open.
                            var preNotifyTime = DateTime.Now;
                            while ((bytesRead = await httpStream.ReadAsync(buffer, 0, buffer.Length, ct)) != 0)
                            {
                                fs.Write(buffer, 0, bytesRead);
                                downloadedBytes += bytesRead;
                                fileBytes += bytesRead;
                                speedBytes += bytesRead;

                                var now = DateTime.Now;
                                // At most one callback per window of at least one second; speed is
                                // the window's bytes over its real length, so 1,200,000 bytes over
                                // 1.2 s gives 1,000,000 bytes per second.
                                if (now - preNotifyTime >= notifyInterval)
                                {
                                    speed = speedBytes / ((now - preNotifyTime).TotalSeconds);
                                    
                                    if (notifyAction != null)
                                    {
                                        notifyAction.Invoke(fileBytes, speed);
                                    }

                                    preNotifyTime = now;
                                    // Window counters restart so each report covers only the bytes
                                    // since the previous one.
                                    speedBytes = 0;
                                }
                            }
                        }
                    }
                }
            }

            // A final callback after the body ends reports the full file length; speed keeps the
            // last window's value, or 0 if no window completed.
            if (notifyAction != null)
            {
                notifyAction.Invoke(fileBytes, speed);
            }

            // Bytes received in this call only; DownloadAsync measures a failed pass from the file
            // length instead.
            return downloadedBytes;
        }
    }
}
