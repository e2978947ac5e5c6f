// Stand-in: the VR store's package and cover downloads, with byte ranges (see VRArea.cs).
using System;
using System.Net;
using System.Threading;

namespace Ixtelin.Stubs.Servers
{
    public partial class VRArea
    {
        private void ServePackage(HttpListenerContext context, string name)
        {
            byte[] content;
            int bytesPerSecond;
            lock (sync)
            {
                packages.TryGetValue(name, out content);
                ranges.Add(context.Request.Headers["Range"] ?? "");
                bytesPerSecond = PackageBytesPerSecond;
            }
            if (content == null)
            {
                StubServer.Write(context, 404, "text/plain", "no package " + name);
                return;
            }
            long from = 0, to = content.Length - 1;
            string range = context.Request.Headers["Range"];
            bool partial = range != null && range.StartsWith("bytes=", StringComparison.OrdinalIgnoreCase);
            if (partial)
            {
                string[] bounds = range.Substring(6).Split(',')[0].Split('-');
                if (bounds[0].Length > 0) from = long.Parse(bounds[0]);
                if (bounds.Length > 1 && bounds[1].Length > 0) to = Math.Min(to, long.Parse(bounds[1]));
                if (from >= content.Length || from > to)
                {
                    context.Response.AddHeader("Content-Range", "bytes */" + content.Length);
                    StubServer.Write(context, 416, "text/plain", "");
                    return;
                }
            }
            var response = context.Response;
            response.StatusCode = partial ? 206 : 200;
            response.ContentType = "application/octet-stream";
            if (partial)
                response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, to, content.Length));
            response.ContentLength64 = to - from + 1;
            try
            {
                const int chunk = 4096;
                for (long offset = from; offset <= to; offset += chunk)
                {
                    int length = (int)Math.Min(chunk, to - offset + 1);
                    response.OutputStream.Write(content, (int)offset, length);
                    if (bytesPerSecond > 0)
                        Thread.Sleep(Math.Max(1, length * 1000 / bytesPerSecond));
                }
                response.OutputStream.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // the client stopped the download
                try { response.Abort(); } catch (Exception) { }
            }
        }
    }
}
