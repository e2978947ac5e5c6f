// Stand-in: what the cloud drive stand-ins (Dropbox, Google Drive, OneDrive) share. Each keeps its files in a
// folder of its own under the server's DataDirectory and a quota (settable by tests). A plain stand-in for
// sign-in: any non-empty Bearer token is taken unless it was expired (ExpireToken), and the OAuth2 token
// endpoint gives tokens for any code or refresh token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;

namespace Ixtelin.Stubs.Servers.CloudDrive
{
    public abstract class CloudDriveArea : IStubArea
    {
        private readonly HashSet<string> expiredTokens = new HashSet<string>();

        /// <summary>Bytes the drive holds at most; uploads past it are refused.</summary>
        public long Quota { get; set; } = 2L * 1024 * 1024 * 1024;

        /// <summary>The token is refused from now on (as an expired access token).</summary>
        public void ExpireToken(string token)
        {
            lock (expiredTokens)
                expiredTokens.Add(token);
        }

        /// <summary>The folder where this drive keeps its files.</summary>
        public string Folder(StubServer server, string name)
        {
            var folder = Path.Combine(server.DataDirectory, name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public abstract bool Handle(HttpListenerContext context, StubServer server);

        /// <summary>Bytes of all files under the folder.</summary>
        protected static long Used(string folder)
        {
            return Directory.Exists(folder) ? new DirectoryInfo(folder).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
        }

        /// <summary>True when the request has a Bearer token that holds; else answers 401.</summary>
        protected bool Authorized(HttpListenerContext context)
        {
            var header = context.Request.Headers["Authorization"] ?? string.Empty;
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : string.Empty;
            bool expired;
            lock (expiredTokens)
                expired = expiredTokens.Contains(token);
            if (token.Length > 0 && !expired)
                return true;
            Json(context, 401, new { error = "invalid_token" });
            return false;
        }

        /// <summary>POST form {grant_type: authorization_code + code | refresh_token + refresh_token} gives new tokens.</summary>
        protected static void Token(HttpListenerContext context)
        {
            var form = HttpUtility.ParseQueryString(StubServer.ReadBody(context));
            var grant = form["grant_type"];
            var refresh = grant == "refresh_token" ? form["refresh_token"] : grant == "authorization_code" && !string.IsNullOrEmpty(form["code"]) ? "refresh-" + Guid.NewGuid().ToString("N") : null;
            if (string.IsNullOrEmpty(refresh))
            {
                Json(context, 400, new { error = "invalid_grant" });
                return;
            }
            Json(context, 200, new { access_token = "access-" + Guid.NewGuid().ToString("N"), refresh_token = refresh, token_type = "bearer", expires_in = 3600 });
        }

        /// <summary>The body as bytes.</summary>
        protected static byte[] ReadBytes(HttpListenerContext context)
        {
            using (var memory = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        protected static void Json(HttpListenerContext context, int status, object body)
        {
            StubServer.Write(context, status, "application/json", JsonConvert.SerializeObject(body));
        }

        /// <summary>Sends the file, or the part a "Range: bytes=a-[b]" header asks for (206).</summary>
        protected static void SendFile(HttpListenerContext context, string file)
        {
            var bytes = File.ReadAllBytes(file);
            var match = Regex.Match(context.Request.Headers["Range"] ?? string.Empty, @"bytes=(\d+)-(\d*)");
            if (!match.Success)
            {
                StubServer.Write(context, 200, "application/octet-stream", bytes);
                return;
            }
            long start = long.Parse(match.Groups[1].Value);
            long end = match.Groups[2].Value.Length > 0 ? Math.Min(long.Parse(match.Groups[2].Value), bytes.Length - 1) : bytes.Length - 1;
            if (start >= bytes.Length || end < start)
            {
                StubServer.Write(context, 416, "text/plain", "range not satisfiable");
                return;
            }
            context.Response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", start, end, bytes.Length));
            StubServer.Write(context, 206, "application/octet-stream", bytes.Skip((int)start).Take((int)(end - start + 1)).ToArray());
        }

        /// <summary>"a/b%20c" (URL-escaped, '/' separated) as a relative local path; null when a segment would leave the folder.</summary>
        protected static string LocalRelative(string path)
        {
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            if (segments.Any(s => s == "." || s == ".." || s.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
                return null;
            return segments.Length == 0 ? string.Empty : Path.Combine(segments);
        }

        /// <summary>Moves a file or folder; the target's folder is made when missing.</summary>
        protected static void MoveEntry(string from, string to)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            if (Directory.Exists(from))
                Directory.Move(from, to);
            else
                File.Move(from, to);
        }

        protected static void DeleteEntry(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            else
                File.Delete(path);
        }

        protected static bool Exists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }
    }
}
