// Stand-in: Google's OAuth 2.0 for installed apps and the YouTube upload API (version 2) under /youtube/. The
// sign-in page (accounts/o/oauth2/auth) lets the stand-in user allow a registered client at once and shows the
// code in its title; accounts/o/oauth2/token swaps codes and refresh tokens for access tokens; uploads/… takes a
// multipart/related Atom entry and video from a valid Bearer token with a developer key, and stores the video.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace Ixtelin.Stubs.Servers.Sns
{
    public class YoutubeArea : IStubArea
    {
        public const string Prefix = "/youtube/";

        public class Video
        {
            public string Id;
            public string UserId;
            public string Title;
            public string Description;
            public string Category;
            public string Keywords;
            public string Slug;
            public byte[] Data;
        }

        private readonly Dictionary<string, string> clients = new Dictionary<string, string>();
        private readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        private readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> accessTokens = new Dictionary<string, string>();
        private readonly List<Video> videos = new List<Video>();
        private int users;

        /// <summary>Registers a client id and secret that may sign in and get tokens.</summary>
        public void RegisterClient(string clientId, string clientSecret)
        {
            lock (videos) clients[clientId] = clientSecret;
        }

        /// <summary>Makes every refresh and access token given so far invalid (the user revoked the access).</summary>
        public void RevokeTokens()
        {
            lock (videos)
            {
                refreshTokens.Clear();
                accessTokens.Clear();
            }
        }

        public IList<Video> Videos { get { lock (videos) return videos.ToList(); } }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string path = context.Request.Url.AbsolutePath;
            if (!path.StartsWith(Prefix, StringComparison.Ordinal))
                return false;
            path = path.Substring(Prefix.Length);
            bool post = context.Request.HttpMethod == "POST";
            // The body is read before the lock, so a request whose body never ends holds up no other.
            var form = post && path == "accounts/o/oauth2/token" ? SnsHttp.Form(context) : null;
            var parts = post && path == "uploads/feeds/api/users/default/uploads" ? SnsHttp.Multipart(context) : null;
            lock (videos)
            {
                if (context.Request.HttpMethod == "GET" && path == "accounts/o/oauth2/auth")
                    Approve(context);
                else if (form != null)
                    Token(context, form);
                else if (parts != null)
                    Upload(context, parts);
                else
                    StubServer.Write(context, 404, "text/plain", "Not Found");
            }
            return true;
        }

        /// <summary>The out-of-band approval page: its title carries the code, as the sign-in window reads it.</summary>
        private void Approve(HttpListenerContext context)
        {
            var query = SnsHttp.Query(context).ToDictionary(p => p.Key, p => p.Value);
            string clientId;
            // Only client_id is checked here, whereas Google's sign-in page also rejects a request
            // that lacks response_type or scope or has an unregistered redirect_uri.
            if (!query.TryGetValue("client_id", out clientId) || !clients.ContainsKey(clientId))
            {
                StubServer.Write(context, 200, "text/html", "<html><head><title>Denied error=invalid_client</title></head></html>");
                return;
            }
            string code = "4/" + SnsHttp.NewToken();
            codes[code] = clientId;
            StubServer.Write(context, 200, "text/html", "<html><head><title>Success code=" + code + "</title></head></html>");
        }

        private void Token(HttpListenerContext context, Dictionary<string, string> form)
        {
            string clientId, secret, grant, value, refresh = null;
            // No redirect_uri is compared on the code exchange, unlike Google, which requires it
            // to match the one sent to the sign-in page.
            if (!form.TryGetValue("client_id", out clientId) || !clients.TryGetValue(clientId, out secret) || !form.TryGetValue("client_secret", out value) || value != secret)
            {
                StubServer.Write(context, 401, "application/json", JsonConvert.SerializeObject(new { error = "invalid_client" }));
                return;
            }
            form.TryGetValue("grant_type", out grant);
            if (grant == "authorization_code" && form.TryGetValue("code", out value) && codes.ContainsKey(value) && codes[value] == clientId)
            {
                codes.Remove(value);
                refresh = "1/" + SnsHttp.NewToken();
                refreshTokens[refresh] = (++users + 9000).ToString();
            }
            else if (grant == "refresh_token" && form.TryGetValue("refresh_token", out value) && refreshTokens.ContainsKey(value))
            {
                refresh = value;
            }
            if (refresh == null)
            {
                StubServer.Write(context, 400, "application/json", JsonConvert.SerializeObject(new { error = "invalid_grant" }));
                return;
            }
            string access = "ya29." + SnsHttp.NewToken();
            // Access tokens here never expire, though the reply gives expires_in 3600 as Google
            // does; only RevokeTokens makes them invalid.
            accessTokens[access] = refreshTokens[refresh];
            StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(new
            {
                access_token = access,
                token_type = "Bearer",
                expires_in = 3600,
                refresh_token = grant == "authorization_code" ? refresh : null
            }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
        }

        private void Upload(HttpListenerContext context, List<SnsPart> parts)
        {
            string auth = context.Request.Headers["Authorization"] ?? "";
            string userId;
            if (!auth.StartsWith("Bearer ", StringComparison.Ordinal) || !accessTokens.TryGetValue(auth.Substring(7), out userId))
            {
                StubServer.Write(context, 401, "text/html", "<errors><error><code>Token invalid</code></error></errors>");
                return;
            }
            string devKey = context.Request.Headers["X-GData-Key"] ?? "";
            if (!devKey.StartsWith("key=", StringComparison.Ordinal) || devKey.Length == 4)
            {
                StubServer.Write(context, 403, "text/html", "<errors><error><code>InvalidDeveloperKey</code></error></errors>");
                return;
            }
            if (parts.Count != 2)
            {
                StubServer.Write(context, 400, "text/html", "<errors><error><code>InvalidRequestBodyException</code></error></errors>");
                return;
            }
            XNamespace atom = "http://www.w3.org/2005/Atom", media = "http://search.yahoo.com/mrss/";
            XElement group = XElement.Parse(parts[0].Text).Element(media + "group");
            Func<string, string> value = name => group == null || group.Element(media + name) == null ? null : group.Element(media + name).Value;
            // Ids are "v" plus a running count, not YouTube's eleven-character ids, and the entry
            // sent back below holds only id and title rather than the full entry YouTube returns.
            var video = new Video
            {
                Id = "v" + (videos.Count + 1),
                UserId = userId,
                Title = value("title"),
                Description = value("description"),
                Category = value("category"),
                Keywords = value("keywords"),
                Slug = context.Request.Headers["Slug"],
                Data = parts[1].Data
            };
            videos.Add(video);
            var entry = new XElement(atom + "entry",
                new XElement(atom + "id", "tag:youtube.com,2008:video:" + video.Id),
                new XElement(atom + "title", video.Title));
            StubServer.Write(context, 201, "application/atom+xml", entry.ToString());
        }
    }
}
