// Stand-in: the Google Drive REST API (v2) and its OAuth2 endpoints that Ixtelin.CloudDrive's GoogleDriveClient
// calls. Items (folders and files) live in an index by id, with one parent each ("root" at the top); the file
// contents are kept in DataDirectory/googledrive/<id>. Every API call needs a Bearer token (see CloudDriveArea).
//   GET  gaccounts/o/oauth2/auth                        a page titled "Success code=..." (plain sign-in)
//   POST gaccounts/o/oauth2/token                       {access_token, refresh_token}
//   GET  gdrive/drive/v2/about                          {quotaBytesTotal, quotaBytesUsed, ...}
//   GET  gdrive/drive/v2/files?q='<id>' in parents and trashed = false [and title = '<t>']   {items[]}
//   POST gdrive/drive/v2/files {title, mimeType, parents[{id}]}                             the new item
//   PATCH gdrive/drive/v2/files/<id>?addParents&removeParents {title}                      the item | 404
//   DELETE gdrive/drive/v2/files/<id>                   204 (a folder with all below it) | 404
//   POST gdrive/upload/drive/v2/files?uploadType=resumable {title, parents} + X-Upload-Content-Length
//                                                       200 with Location: the session | 403 over quota
//   PUT  <session> Content-Range: bytes a-b/total       308 Range: bytes=0-n (more to come) | 200 the new file
//   PUT  <session> Content-Range: bytes */total         308 as above | 200 when complete | 404 no session
//   GET  gdrive/download/<id> (Range)                   the bytes (206 for a range) | 404
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers.CloudDrive
{
    public class GoogleDriveArea : CloudDriveArea
    {
        private const string FolderMimeType = "application/vnd.google-apps.folder";

        private class Item
        {
            public string Id;
            public string Title;
            public string MimeType;
            public string Parent;
        }

        private class Session
        {
            public string Title;
            public string Parent;
            public long Length;
            public List<byte> Received = new List<byte>();
            public string CompletedId;
        }

        private readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        public override bool Handle(HttpListenerContext context, StubServer server)
        {
            var path = context.Request.Url.AbsolutePath;
            var method = context.Request.HttpMethod;
            // Any OAuth request other than a token POST gets, with no sign-in or consent, a page
            // whose title carries a fresh random code. Google shows such a page only after
            // approval in the installed-app flow. Client id, scope and redirect are not checked.
            if (path.StartsWith("/gaccounts/o/oauth2/", StringComparison.OrdinalIgnoreCase))
            {
                if (path.EndsWith("/token") && method == "POST")
                    Token(context);
                else
                    StubServer.Write(context, 200, "text/html", "<html><head><title>Success code=" + Guid.NewGuid().ToString("N") + "</title></head><body></body></html>");
                return true;
            }
            if (!path.StartsWith("/gdrive/", StringComparison.OrdinalIgnoreCase))
                return false;
            if (!Authorized(context))
                return true;

            var route = path.Substring("/gdrive/".Length);
            var folder = Folder(server, "googledrive");
            lock (this)
            {
                // rootFolderId is the alias "root" and quotaBytesUsedInTrash is fixed at "0".
                // Drive reports the root folder's actual id and the bytes held in the trash.
                if (route == "drive/v2/about" && method == "GET")
                    Json(context, 200, new { kind = "drive#about", quotaBytesTotal = Quota.ToString(), quotaBytesUsed = Used(folder).ToString(), quotaBytesUsedInTrash = "0", rootFolderId = "root" });
                else if (route == "drive/v2/files" && method == "GET")
                    List(context, server, folder);
                else if (route == "drive/v2/files" && method == "POST")
                    Create(context, server, folder);
                else if (route.StartsWith("drive/v2/files/") && method == "PATCH")
                    Update(context, server, folder, route.Substring("drive/v2/files/".Length));
                else if (route.StartsWith("drive/v2/files/") && method == "DELETE")
                    Delete(context, folder, route.Substring("drive/v2/files/".Length));
                else if (route == "upload/drive/v2/files" && method == "POST")
                    StartSession(context, server, folder);
                else if (route.StartsWith("upload/session/") && method == "PUT")
                    PutSession(context, server, folder, route.Substring("upload/session/".Length));
                else if (route.StartsWith("download/") && method == "GET" && items.ContainsKey(route.Substring("download/".Length)))
                    SendFile(context, Path.Combine(folder, route.Substring("download/".Length)));
                else
                    Json(context, 404, Error(404, "notFound", "Unknown call or item " + method + " " + path));
            }
            return true;
        }

        private static object Error(int code, string reason, string message)
        {
            return new { error = new { errors = new[] { new { reason = reason, message = message } }, code = code, message = message } };
        }

        private static JObject Body(HttpListenerContext context)
        {
            var text = StubServer.ReadBody(context);
            return string.IsNullOrEmpty(text) ? new JObject() : JObject.Parse(text);
        }

        private object Resource(StubServer server, string folder, Item item)
        {
            var resource = new Dictionary<string, object>
            {
                { "kind", "drive#file" }, { "id", item.Id }, { "title", item.Title }, { "mimeType", item.MimeType },
                { "parents", new[] { new { id = item.Parent } } }, { "labels", new { trashed = false } }
            };
            if (item.MimeType != FolderMimeType)
            {
                resource["fileSize"] = new FileInfo(Path.Combine(folder, item.Id)).Length.ToString();
                resource["downloadUrl"] = server.BaseAddress + "gdrive/download/" + item.Id;
            }
            return resource;
        }

        /// <summary>
        /// Only the "'&lt;id&gt;' in parents" and "title = '&lt;t&gt;'" clauses of q are read, and
        /// the rest, such as trashed = false, is ignored. Every match comes back in one response
        /// with no nextPageToken, whereas Drive pages its results.
        /// </summary>
        private void List(HttpListenerContext context, StubServer server, string folder)
        {
            var q = context.Request.QueryString["q"] ?? string.Empty;
            var parent = Regex.Match(q, @"'([^']*)' in parents");
            var title = Regex.Match(q, @"title = '((?:[^'\\]|\\.)*)'");
            var found = items.Values.Where(i => !parent.Success || i.Parent == parent.Groups[1].Value)
                .Where(i => !title.Success || i.Title == Regex.Replace(title.Groups[1].Value, @"\\(.)", "$1"));
            Json(context, 200, new { kind = "drive#fileList", items = found.Select(i => Resource(server, folder, i)).ToList() });
        }

        /// <summary>
        /// Only the first listed parent is kept, because items here have a single parent; Drive
        /// lets a file have several.
        /// </summary>
        private static string FirstParent(JObject body)
        {
            var parents = body["parents"] as JArray;
            return parents != null && parents.Count > 0 ? (string)parents[0]["id"] : "root";
        }

        private void Create(HttpListenerContext context, StubServer server, string folder)
        {
            var body = Body(context);
            var parent = FirstParent(body);
            if (parent != "root" && !items.ContainsKey(parent))
            {
                Json(context, 404, Error(404, "notFound", "File not found: " + parent));
                return;
            }
            var item = new Item { Id = Guid.NewGuid().ToString("N"), Title = (string)body["title"] ?? "Untitled", MimeType = (string)body["mimeType"] ?? "application/octet-stream", Parent = parent };
            items[item.Id] = item;
            if (item.MimeType != FolderMimeType)
                File.WriteAllBytes(Path.Combine(folder, item.Id), new byte[0]);
            Json(context, 200, Resource(server, folder, item));
        }

        private void Update(HttpListenerContext context, StubServer server, string folder, string id)
        {
            Item item;
            if (!items.TryGetValue(id, out item))
            {
                Json(context, 404, Error(404, "notFound", "File not found: " + id));
                return;
            }
            var body = Body(context);
            var add = context.Request.QueryString["addParents"];
            if (!string.IsNullOrEmpty(add) && add != "root" && !items.ContainsKey(add))
            {
                Json(context, 404, Error(404, "notFound", "File not found: " + add));
                return;
            }
            // addParents replaces the one parent and removeParents is never read. Drive adds and
            // removes parents separately, so there an add without a remove leaves the file in both
            // folders.
            if (!string.IsNullOrEmpty(add))
                item.Parent = add;
            if (body["title"] != null)
                item.Title = (string)body["title"];
            Json(context, 200, Resource(server, folder, item));
        }

        private void Delete(HttpListenerContext context, string folder, string id)
        {
            if (!items.ContainsKey(id))
            {
                Json(context, 404, Error(404, "notFound", "File not found: " + id));
                return;
            }
            var doomed = new List<string> { id };
            for (int i = 0; i < doomed.Count; i++)
                doomed.AddRange(items.Values.Where(c => c.Parent == doomed[i]).Select(c => c.Id));
            foreach (var gone in doomed)
            {
                items.Remove(gone);
                File.Delete(Path.Combine(folder, gone));
            }
            StubServer.Write(context, 204, "text/plain", "");
        }

        private void StartSession(HttpListenerContext context, StubServer server, string folder)
        {
            var body = Body(context);
            long length;
            long.TryParse(context.Request.Headers["X-Upload-Content-Length"], out length);
            if (Used(folder) + length > Quota)
            {
                Json(context, 403, Error(403, "storageQuotaExceeded", "The user's Drive storage quota has been exceeded."));
                return;
            }
            var id = Guid.NewGuid().ToString("N");
            sessions[id] = new Session { Title = (string)body["title"] ?? "Untitled", Parent = FirstParent(body), Length = length };
            context.Response.AddHeader("Location", server.BaseAddress + "gdrive/upload/session/" + id);
            Json(context, 200, new { });
        }

        private void PutSession(HttpListenerContext context, StubServer server, string folder, string id)
        {
            Session session;
            if (!sessions.TryGetValue(id, out session))
            {
                Json(context, 404, Error(404, "notFound", "No upload session " + id));
                return;
            }
            // The total after the slash in Content-Range is not used here, unlike Drive, which can
            // take the size from it. Completion depends only on X-Upload-Content-Length, which
            // counts as 0 when absent, so such a session completes on its first PUT.
            var range = Regex.Match(context.Request.Headers["Content-Range"] ?? string.Empty, @"bytes (\d+)-(\d+)/(\d+)");
            var bytes = ReadBytes(context);
            if (session.CompletedId == null && range.Success && long.Parse(range.Groups[1].Value) == session.Received.Count)
                session.Received.AddRange(bytes);
            if (session.CompletedId == null && session.Received.Count >= session.Length)
            {
                var item = new Item { Id = Guid.NewGuid().ToString("N"), Title = session.Title, MimeType = "application/octet-stream", Parent = session.Parent };
                File.WriteAllBytes(Path.Combine(folder, item.Id), session.Received.ToArray());
                items[item.Id] = item;
                session.CompletedId = item.Id;
            }
            if (session.CompletedId != null)
            {
                Json(context, 200, Resource(server, folder, items[session.CompletedId]));
                return;
            }
            if (session.Received.Count > 0)
                context.Response.AddHeader("Range", "bytes=0-" + (session.Received.Count - 1));
            StubServer.Write(context, 308, "text/plain", "");
        }
    }
}
