// Stand-in: the telemetry sink that Ixtelin.DCS's DataCaptureService uploads usage-record files to, under /dcs/.
// A client signs in with its client id and the user's sign-in token (checked against SignInArea), asks for an upload
// address, then PUTs the file there. Uploaded files are kept in memory per user, in order.
//   POST dcs/auth/token/    {client_id, client_secret, uid, token}   200 {access_token} | 401
//   POST dcs/api/upload_uri/ {file_name} + Bearer access token       200 {upload_uri} | 401
//   PUT  dcs/upload/{id}     file bytes                               200 | 404 unknown address
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers
{
    /// <summary>
    /// Every request under /dcs/ is answered here, and unknown routes get a 404 JSON error, so no
    /// later area sees them. A single lock on the upload list serializes all three steps and also
    /// guards the token and address tables. An access token maps to its uid and is never removed.
    /// An upload address works only once: Receive removes it before storing the bytes, so a second
    /// PUT to it gets 404.
    /// </summary>
    public class TelemetryArea : IStubArea
    {
        public class Upload
        {
            public string Uid;
            public string FileName;
            public byte[] Content;
        }

        private readonly Dictionary<string, string> accessTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, Upload> pending = new Dictionary<string, Upload>();
        private readonly List<Upload> uploads = new List<Upload>();

        /// <summary>The files received, in order.</summary>
        public IList<Upload> Uploads { get { lock (uploads) return uploads.ToList(); } }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string path = context.Request.Url.AbsolutePath;
            if (!path.StartsWith("/dcs/", StringComparison.OrdinalIgnoreCase))
                return false;
            string route = path.Substring("/dcs/".Length).TrimEnd('/').ToLowerInvariant();
            string method = context.Request.HttpMethod;
            lock (uploads)
            {
                if (route == "auth/token" && method == "POST") SignIn(context, server);
                else if (route == "api/upload_uri" && method == "POST") UploadAddress(context, server);
                else if (route.StartsWith("upload/") && method == "PUT") Receive(context, route.Substring("upload/".Length));
                else Error(context, 404, "NotFound");
            }
            return true;
        }

        private void SignIn(HttpListenerContext context, StubServer server)
        {
            JObject body = ReadJson(context);
            string uid = (string)body["uid"];
            if (string.IsNullOrEmpty((string)body["client_id"]) || string.IsNullOrEmpty(uid)
                || !server.Area<SignInArea>().IsValidToken((string)body["token"]))
            {
                Error(context, 401, "Unauthorized");
                return;
            }
            string accessToken = Guid.NewGuid().ToString("N");
            accessTokens[accessToken] = uid;
            StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(new { access_token = accessToken, expires_in = 3600 }));
        }

        private void UploadAddress(HttpListenerContext context, StubServer server)
        {
            string header = context.Request.Headers["Authorization"] ?? "";
            string accessToken = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
            JObject body = ReadJson(context);
            string uid;
            if (!accessTokens.TryGetValue(accessToken, out uid))
            {
                Error(context, 401, "Unauthorized");
                return;
            }
            string id = Guid.NewGuid().ToString("N");
            pending[id] = new Upload { Uid = uid, FileName = (string)body["file_name"] ?? id };
            StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(new { upload_uri = server.BaseAddress + "dcs/upload/" + id }));
        }

        private void Receive(HttpListenerContext context, string id)
        {
            Upload upload;
            if (!pending.TryGetValue(id, out upload))
            {
                Error(context, 404, "UnknownUploadAddress");
                return;
            }
            pending.Remove(id);
            using (var memory = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(memory);
                upload.Content = memory.ToArray();
            }
            uploads.Add(upload);
            StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(new { size = upload.Content.Length }));
        }

        private static void Error(HttpListenerContext context, int status, string error)
        {
            StubServer.Write(context, status, "application/json", JsonConvert.SerializeObject(new { error }));
        }

        private static JObject ReadJson(HttpListenerContext context)
        {
            string text = StubServer.ReadBody(context);
            try { return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text); }
            catch (JsonException) { return new JObject(); }
        }
    }
}
