// Stand-in: the Dropbox REST API (version 1) that Ixtelin.CloudDrive's DropboxClient calls, keeping the files in
// DataDirectory/dropbox/<root>/ ("sandbox" or "dropbox"). Every API call needs a Bearer token (see CloudDriveArea).
//   GET  dropbox/www/1/oauth2/authorize?redirect_uri&state           302 to redirect_uri#access_token=... (plain sign-in)
//   GET  dropbox/api/1/account/info                                  {quota_info{quota, normal, shared}}
//   GET  dropbox/api/1/metadata/<root>/<path>?list=true              {path, is_dir, is_deleted, bytes, contents[]} | 404
//   POST dropbox/api/1/fileops/move   {root, from_path, to_path}     metadata | 404 | 403 target exists
//   POST dropbox/api/1/fileops/delete {root, path}                   metadata (is_deleted) | 404
//   GET  dropbox/content/1/files/<root>/<path>  (Range)              the bytes (206 for a range) | 404
//   PUT  dropbox/content/1/files_put/<root>/<path>?overwrite         metadata | 507 over quota
//   PUT  dropbox/content/1/chunked_upload[?upload_id&offset]         {upload_id, offset} | 400 wrong offset (with the right one)
//   POST dropbox/content/1/commit_chunked_upload/<root>/<path> {upload_id}   metadata | 404 | 507
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;

namespace Ixtelin.Stubs.Servers.CloudDrive
{
    public class DropboxArea : CloudDriveArea
    {
        private const string Www = "/dropbox/www/1/";
        private const string Api = "/dropbox/api/1/";
        private const string Content = "/dropbox/content/1/";

        public override bool Handle(HttpListenerContext context, StubServer server)
        {
            var path = context.Request.Url.AbsolutePath;
            var method = context.Request.HttpMethod;
            // The stub answers sign-in at once with a redirect carrying a fresh random token and
            // the echoed state. Dropbox first shows its sign-in and consent pages. The stub reads
            // only redirect_uri and state and checks no client_id or response_type.
            if (path.StartsWith(Www + "oauth2/authorize", StringComparison.OrdinalIgnoreCase))
            {
                var query = context.Request.QueryString;
                context.Response.Redirect(query["redirect_uri"] + "#access_token=" + Guid.NewGuid().ToString("N") + "&token_type=bearer&state=" + Uri.EscapeDataString(query["state"] ?? ""));
                context.Response.Close();
                return true;
            }
            bool api = path.StartsWith(Api, StringComparison.OrdinalIgnoreCase);
            if (!api && !path.StartsWith(Content, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!Authorized(context))
                return true;

            var route = path.Substring((api ? Api : Content).Length);
            var folder = Folder(server, "dropbox");
            lock (this)
            {
                // Only quota_info is sent here, with shared fixed at 0. Dropbox's account info
                // also carries fields such as uid, display_name and email, and counts
                // shared-folder bytes in shared.
                if (api && route == "account/info" && method == "GET")
                    Json(context, 200, new { quota_info = new { quota = Quota, normal = Used(folder), shared = 0 } });
                else if (api && route.StartsWith("metadata/") && method == "GET")
                    Metadata(context, folder, route.Substring("metadata/".Length));
                else if (api && route == "fileops/move" && method == "POST")
                    Move(context, folder);
                else if (api && route == "fileops/delete" && method == "POST")
                    Delete(context, folder);
                else if (!api && route.StartsWith("files/") && method == "GET")
                    GetFile(context, folder, route.Substring("files/".Length));
                else if (!api && route.StartsWith("files_put/") && method == "PUT")
                    PutFile(context, folder, route.Substring("files_put/".Length), ReadBytes(context));
                else if (!api && route == "chunked_upload" && method == "PUT")
                    ChunkedUpload(context, server);
                else if (!api && route.StartsWith("commit_chunked_upload/") && method == "POST")
                    Commit(context, server, folder, route.Substring("commit_chunked_upload/".Length));
                else
                    Json(context, 400, new { error = "Unknown call " + method + " " + path });
            }
            return true;
        }

        /// <summary>"root/a/b" as the cloud path "/a/b" and its local file; false (answered) when the root or path is bad.</summary>
        private static bool Resolve(HttpListenerContext context, string folder, string rootAndPath, out string cloudPath, out string local)
        {
            var slash = rootAndPath.IndexOf('/');
            var root = slash < 0 ? rootAndPath : rootAndPath.Substring(0, slash);
            var relative = LocalRelative(slash < 0 ? string.Empty : rootAndPath.Substring(slash + 1));
            cloudPath = local = null;
            // Only the sandbox and dropbox roots are accepted, so the auto root of the Dropbox v1
            // API gets a 400 here.
            if ((root != "sandbox" && root != "dropbox") || relative == null)
            {
                Json(context, 400, new { error = "Bad root or path: " + rootAndPath });
                return false;
            }
            cloudPath = "/" + relative.Replace(Path.DirectorySeparatorChar, '/');
            local = Path.Combine(folder, root, relative);
            return true;
        }

        /// <summary>
        /// Metadata here holds only path, is_dir, is_deleted, bytes and, for a listed folder,
        /// contents. Dropbox also sends fields such as rev, modified, size, root and icon, plus a
        /// hash for folders.
        /// </summary>
        private static Dictionary<string, object> Meta(string cloudPath, string local, bool list, bool deleted = false)
        {
            bool isDir = Directory.Exists(local);
            var meta = new Dictionary<string, object>
            {
                { "path", cloudPath }, { "is_dir", isDir }, { "is_deleted", deleted }, { "bytes", isDir || deleted ? 0 : new FileInfo(local).Length }
            };
            if (list && isDir)
            {
                meta["contents"] = new DirectoryInfo(local).EnumerateFileSystemInfos()
                    .Select(child => Meta(cloudPath.TrimEnd('/') + "/" + child.Name, child.FullName, false)).ToList();
            }
            return meta;
        }

        private static void Metadata(HttpListenerContext context, string folder, string rootAndPath)
        {
            string cloudPath, local;
            if (!Resolve(context, folder, rootAndPath, out cloudPath, out local))
                return;
            if (!Exists(local))
            {
                Json(context, 404, new { error = "Path '" + cloudPath + "' not found" });
                return;
            }
            Json(context, 200, Meta(cloudPath, local, context.Request.QueryString["list"] != "false"));
        }

        private static void GetFile(HttpListenerContext context, string folder, string rootAndPath)
        {
            string cloudPath, local;
            if (!Resolve(context, folder, rootAndPath, out cloudPath, out local))
                return;
            if (!File.Exists(local))
            {
                Json(context, 404, new { error = "File not found" });
                return;
            }
            SendFile(context, local);
        }

        /// <summary>
        /// The overwrite query parameter is ignored, so an existing file is always replaced. With
        /// overwrite=false, Dropbox keeps the old file and stores the upload under a changed name.
        /// </summary>
        private void PutFile(HttpListenerContext context, string folder, string rootAndPath, byte[] bytes)
        {
            string cloudPath, local;
            if (!Resolve(context, folder, rootAndPath, out cloudPath, out local))
                return;
            if (Directory.Exists(local))
            {
                Json(context, 403, new { error = "A folder exists at " + cloudPath });
                return;
            }
            long replaced = File.Exists(local) ? new FileInfo(local).Length : 0;
            if (Used(folder) - replaced + bytes.Length > Quota)
            {
                Json(context, 507, new { error = "Over quota" });
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllBytes(local, bytes);
            Json(context, 200, Meta(cloudPath, local, false));
        }

        private static string Upload(StubServer server, string id)
        {
            return Path.Combine(server.DataDirectory, "dropbox-uploads", id);
        }

        private static void ChunkedUpload(HttpListenerContext context, StubServer server)
        {
            var id = context.Request.QueryString["upload_id"];
            long offset = long.Parse(context.Request.QueryString["offset"] ?? "0");
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Path.GetDirectoryName(Upload(server, id)));
                File.WriteAllBytes(Upload(server, id), new byte[0]);
            }
            var file = Upload(server, id);
            if (!File.Exists(file))
            {
                Json(context, 404, new { error = "Unknown upload_id" });
                return;
            }
            long length = new FileInfo(file).Length;
            if (offset != length)
            {
                Json(context, 400, new { upload_id = id, offset = length });
                return;
            }
            using (var stream = new FileStream(file, FileMode.Append))
            {
                var bytes = ReadBytes(context);
                stream.Write(bytes, 0, bytes.Length);
            }
            Json(context, 200, new { upload_id = id, offset = new FileInfo(file).Length, expires = DateTime.UtcNow.AddDays(2).ToString("R") });
        }

        /// <summary>
        /// Commit options such as overwrite and parent_rev are ignored. The upload goes through
        /// PutFile, so it too always replaces an existing file.
        /// </summary>
        private void Commit(HttpListenerContext context, StubServer server, string folder, string rootAndPath)
        {
            var form = HttpUtility.ParseQueryString(StubServer.ReadBody(context));
            var file = Upload(server, form["upload_id"] ?? "-");
            if (!File.Exists(file))
            {
                Json(context, 404, new { error = "Unknown upload_id" });
                return;
            }
            PutFile(context, folder, rootAndPath, File.ReadAllBytes(file));
            File.Delete(file);
        }

        private static bool ResolveForm(HttpListenerContext context, string folder, string root, string path, out string cloudPath, out string local)
        {
            return Resolve(context, folder, root + "/" + string.Join("/", (path ?? string.Empty).Split('/').Select(Uri.EscapeDataString)), out cloudPath, out local);
        }

        private static void Move(HttpListenerContext context, string folder)
        {
            var form = HttpUtility.ParseQueryString(StubServer.ReadBody(context));
            string fromPath, from, toPath, to;
            if (!ResolveForm(context, folder, form["root"], form["from_path"], out fromPath, out from) || !ResolveForm(context, folder, form["root"], form["to_path"], out toPath, out to))
                return;
            if (!Exists(from))
            {
                Json(context, 404, new { error = "Path '" + fromPath + "' not found" });
                return;
            }
            if (Exists(to))
            {
                Json(context, 403, new { error = "A file already exists at " + toPath });
                return;
            }
            MoveEntry(from, to);
            Json(context, 200, Meta(toPath, to, false));
        }

        private static void Delete(HttpListenerContext context, string folder)
        {
            var form = HttpUtility.ParseQueryString(StubServer.ReadBody(context));
            string cloudPath, local;
            if (!ResolveForm(context, folder, form["root"], form["path"], out cloudPath, out local))
                return;
            if (!Exists(local))
            {
                Json(context, 404, new { error = "Path '" + cloudPath + "' not found" });
                return;
            }
            bool isDir = Directory.Exists(local);
            DeleteEntry(local);
            var meta = Meta(cloudPath, local, false, true);
            meta["is_dir"] = isDir;
            Json(context, 200, meta);
        }
    }
}
