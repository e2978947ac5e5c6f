// Stand-in: the OneDrive REST API (v1.0, items by path) and the Live OAuth2 endpoints that Ixtelin.CloudDrive's
// OneDriveClient calls, keeping the files in DataDirectory/onedrive/. Every API call needs a Bearer token (see
// CloudDriveArea). Errors are {error{code, message}}.
//   GET  live/oauth20_authorize.srf?redirect_uri        302 to redirect_uri?code=... (plain sign-in)
//   POST live/oauth20_token.srf                         {access_token, refresh_token}
//   GET  onedrive/v1.0/drive                            {id, driveType, quota{total, used, remaining, deleted, state}}
//   GET  onedrive/v1.0/drive/root:/<path>:              the item {id, name, size, folder|file, parentReference} | 404
//   GET  onedrive/v1.0/drive/root:/<path>:/children     {value[]} | 404
//   GET  onedrive/v1.0/drive/root:/<path>:/content (Range)   the bytes (206 for a range) | 404
//   PUT  onedrive/v1.0/drive/root:/<path>:/content      201 the item (folders made as needed) | 507 over quota
//   POST onedrive/v1.0/drive/root:/<path>:/upload.createSession   {uploadUrl, expirationDateTime, nextExpectedRanges}
//   PUT  <uploadUrl> Content-Range: bytes a-b/total     202 {nextExpectedRanges} | 201 the item | 416 wrong start | 507
//   PATCH onedrive/v1.0/drive/root:/<path>: {parentReference{path}, name}   the moved item | 404 | 409 target exists
//   DELETE onedrive/v1.0/drive/root:/<path>:            204 | 404
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers.CloudDrive
{
    /// <summary>
    /// Serves the Live sign-in calls and the OneDrive item calls from files under the onedrive data
    /// folder, with one lock around each call. Resumable upload sessions are kept in memory and,
    /// once their last fragment arrives, are stored like a simple content PUT. Unlike OneDrive,
    /// which keeps an item's id when the item is moved or renamed, an id here is a hash of the
    /// relative path, so it changes with the path. A content download is answered with the bytes
    /// themselves, whereas OneDrive answers with a 302 to a download URL.
    /// </summary>
    public class OneDriveArea : CloudDriveArea
    {
        private const string Api = "/onedrive/v1.0/";

        private readonly Dictionary<string, Tuple<string, List<byte>>> sessions = new Dictionary<string, Tuple<string, List<byte>>>();

        public override bool Handle(HttpListenerContext context, StubServer server)
        {
            var path = context.Request.Url.AbsolutePath;
            var method = context.Request.HttpMethod;
            if (path.StartsWith("/live/", StringComparison.OrdinalIgnoreCase))
            {
                if (path.EndsWith("/oauth20_token.srf") && method == "POST")
                    Token(context);
                else
                {
                    // Unlike the Live endpoint, which returns any state parameter with the code,
                    // this stub never passes state back, and it does not check client_id. A
                    // missing redirect_uri gives a redirect to just ?code=...
                    context.Response.Redirect(context.Request.QueryString["redirect_uri"] + "?code=" + Guid.NewGuid().ToString("N"));
                    context.Response.Close();
                }
                return true;
            }
            bool upload = path.StartsWith("/onedrive/upload/", StringComparison.OrdinalIgnoreCase);
            if (!upload && !path.StartsWith(Api, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!Authorized(context))
                return true;

            var folder = Folder(server, "onedrive");
            lock (this)
            {
                var route = path.Substring(upload ? "/onedrive/upload/".Length : Api.Length);
                if (upload && method == "PUT")
                {
                    PutFragment(context, folder, route);
                    return true;
                }
                if (route == "drive" && method == "GET")
                {
                    long used = Used(folder);
                    Json(context, 200, new { id = "stand-in", driveType = "personal", quota = new { total = Quota, used = used, remaining = Math.Max(Quota - used, 0), deleted = 0, state = "normal" } });
                    return true;
                }
                if (!route.StartsWith("drive/root"))
                {
                    Error(context, 400, "invalidRequest", "Unknown call " + method + " " + path);
                    return true;
                }

                // drive/root | drive/root:/a/b: , then an optional /action
                var rest = route.Substring("drive/root".Length);
                var itemPath = string.Empty;
                if (rest.StartsWith(":"))
                {
                    var end = rest.IndexOf(':', 1);
                    itemPath = end < 0 ? rest.Substring(1) : rest.Substring(1, end - 1);
                    rest = end < 0 ? string.Empty : rest.Substring(end + 1);
                }
                var action = rest.Trim('/');
                var relative = LocalRelative(itemPath);
                if (relative == null)
                {
                    Error(context, 400, "invalidRequest", "Bad path " + itemPath);
                    return true;
                }
                var local = Path.Combine(folder, relative);

                if (method == "PUT" && action == "content")
                    Store(context, folder, local, ReadBytes(context));
                else if (method == "POST" && action == "upload.createSession")
                {
                    var id = Guid.NewGuid().ToString("N");
                    // Here a session never expires, whatever expirationDateTime says, and is
                    // dropped only when its last byte arrives; OneDrive drops a session once it
                    // passes its expiry.
                    sessions[id] = Tuple.Create(local, new List<byte>());
                    Json(context, 200, new { uploadUrl = server.BaseAddress + "onedrive/upload/" + id, expirationDateTime = DateTime.UtcNow.AddDays(1).ToString("o"), nextExpectedRanges = new[] { "0-" } });
                }
                else if (!Exists(local))
                    Error(context, 404, "itemNotFound", "Item does not exist");
                else if (method == "GET" && action == "")
                    Json(context, 200, Item(folder, local));
                else if (method == "GET" && action == "children" && Directory.Exists(local))
                    Json(context, 200, new { value = new DirectoryInfo(local).EnumerateFileSystemInfos().Select(c => Item(folder, c.FullName)).ToList() });
                else if (method == "GET" && action == "content" && File.Exists(local))
                    SendFile(context, local);
                else if (method == "PATCH" && action == "")
                    Move(context, folder, local);
                else if (method == "DELETE" && action == "")
                {
                    DeleteEntry(local);
                    StubServer.Write(context, 204, "text/plain", "");
                }
                else
                    Error(context, 400, "invalidRequest", "Unknown call " + method + " " + path);
            }
            return true;
        }

        private static void Error(HttpListenerContext context, int status, string code, string message)
        {
            Json(context, status, new { error = new { code = code, message = message } });
        }

        private static object Item(string folder, string local)
        {
            var relative = local.Length > folder.Length ? local.Substring(folder.Length).Replace(Path.DirectorySeparatorChar, '/') : string.Empty;
            var parent = relative.Length == 0 ? string.Empty : relative.Substring(0, relative.LastIndexOf('/'));
            bool isDir = Directory.Exists(local);
            var item = new Dictionary<string, object>
            {
                { "id", relative.Length == 0 ? "root" : relative.GetHashCode().ToString("x") },
                { "name", relative.Length == 0 ? "root" : Path.GetFileName(local) },
                { "size", isDir ? Used(local) : new FileInfo(local).Length },
                { "parentReference", new { driveId = "stand-in", path = "/drive/root:" + parent } }
            };
            // OneDrive's file facet also carries mimeType and hashes; this stub sends it as an
            // empty object.
            if (isDir)
                item["folder"] = new { childCount = new DirectoryInfo(local).EnumerateFileSystemInfos().Count() };
            else
                item["file"] = new { };
            return item;
        }

        private void Store(HttpListenerContext context, string folder, string local, byte[] bytes)
        {
            if (Directory.Exists(local))
            {
                Error(context, 409, "nameAlreadyExists", "A folder has that name");
                return;
            }
            long replaced = File.Exists(local) ? new FileInfo(local).Length : 0;
            if (Used(folder) - replaced + bytes.Length > Quota)
            {
                Error(context, 507, "quotaLimitReached", "Insufficient Storage");
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllBytes(local, bytes);
            Json(context, replaced > 0 ? 200 : 201, Item(folder, local));
        }

        private void PutFragment(HttpListenerContext context, string folder, string id)
        {
            Tuple<string, List<byte>> session;
            if (!sessions.TryGetValue(id, out session))
            {
                Error(context, 404, "itemNotFound", "No upload session " + id);
                return;
            }
            var range = Regex.Match(context.Request.Headers["Content-Range"] ?? string.Empty, @"bytes (\d+)-(\d+)/(\d+)");
            var bytes = ReadBytes(context);
            if (!range.Success || long.Parse(range.Groups[1].Value) != session.Item2.Count)
            {
                Error(context, 416, "invalidRange", "Expected the range from " + session.Item2.Count);
                return;
            }
            session.Item2.AddRange(bytes);
            if (session.Item2.Count < long.Parse(range.Groups[3].Value))
            {
                Json(context, 202, new { expirationDateTime = DateTime.UtcNow.AddDays(1).ToString("o"), nextExpectedRanges = new[] { session.Item2.Count + "-" } });
                return;
            }
            sessions.Remove(id);
            Store(context, folder, session.Item1, session.Item2.ToArray());
        }

        private static void Move(HttpListenerContext context, string folder, string local)
        {
            var body = JObject.Parse(StubServer.ReadBody(context));
            var parentPath = ((string)body.SelectToken("parentReference.path") ?? "/drive/root:");
            parentPath = parentPath.StartsWith("/drive/root:") ? parentPath.Substring("/drive/root:".Length) : null;
            var parent = parentPath == null ? null : LocalRelative(string.Join("/", parentPath.Split('/').Select(Uri.EscapeDataString)));
            var name = (string)body["name"] ?? Path.GetFileName(local);
            if (parent == null || LocalRelative(Uri.EscapeDataString(name)) == null)
            {
                Error(context, 400, "invalidRequest", "Bad target");
                return;
            }
            var target = Path.Combine(folder, parent, name);
            if (Exists(target))
            {
                Error(context, 409, "nameAlreadyExists", "The target exists");
                return;
            }
            MoveEntry(local, target);
            Json(context, 200, Item(folder, target));
        }
    }
}
