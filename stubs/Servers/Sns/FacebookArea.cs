// Stand-in: Facebook's sign-in dialog and Graph posting under /facebook/. The dialog (www/dialog/oauth) lets the
// stand-in user allow a registered app at once and sends the browser to redirect_uri with a new token in the
// fragment; graph/me/feed, graph/me/photos and graph/me/videos take a valid token, store the post and answer its id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Ixtelin.Stubs.Servers.Sns
{
    public class FacebookArea : IStubArea
    {
        public const string Prefix = "/facebook/";

        public class Post
        {
            public string Id;
            public string UserId;
            /// <summary>feed, photos or videos.</summary>
            public string Edge;
            public string Message;
            public string Title;
            public string Description;
            public string FileName;
            public byte[] Data;
        }

        private readonly HashSet<string> apps = new HashSet<string>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly List<Post> posts = new List<Post>();
        private int users;

        /// <summary>Registers an app id that the dialog accepts.</summary>
        public void RegisterApp(string appId)
        {
            lock (tokens) apps.Add(appId);
        }

        /// <summary>Makes every token given so far invalid.</summary>
        public void RevokeTokens()
        {
            lock (tokens) tokens.Clear();
        }

        public IList<Post> Posts { get { lock (tokens) return posts.ToList(); } }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string path = context.Request.Url.AbsolutePath;
            if (!path.StartsWith(Prefix, StringComparison.Ordinal))
                return false;
            path = path.Substring(Prefix.Length);
            bool publish = context.Request.HttpMethod == "POST" && (path == "graph/me/feed" || path == "graph/me/photos" || path == "graph/me/videos");
            // The body is read before the lock, so a request whose body never ends holds up no other.
            SnsPart file = null;
            var fields = publish ? ReadPost(context, out file) : null;
            lock (tokens)
            {
                if (context.Request.HttpMethod == "GET" && path == "www/dialog/oauth")
                    Dialog(context);
                else if (publish)
                    Publish(context, path.Substring("graph/me/".Length), fields, file);
                else
                    Error(context, 404, 803, "Unknown path components: /" + path);
            }
            return true;
        }

        private void Dialog(HttpListenerContext context)
        {
            var query = SnsHttp.Query(context).ToDictionary(p => p.Key, p => p.Value);
            string appId, redirect;
            if (!query.TryGetValue("client_id", out appId) || !apps.Contains(appId) || !query.TryGetValue("redirect_uri", out redirect))
            {
                Error(context, 400, 101, "Error validating application.");
                return;
            }
            string token = SnsHttp.NewToken();
            tokens[token] = (++users + 5000).ToString();
            // The redirect goes to whatever redirect_uri was asked for and carries no state, and
            // the token never lapses whatever expires_in says; Facebook checks redirect_uri
            // against the app's settings, passes state back and lets tokens expire.
            context.Response.RedirectLocation = redirect + "#access_token=" + token + "&expires_in=5183999";
            StubServer.Write(context, 302, "text/html", "");
        }

        /// <summary>The form fields and the file part of a post, from a form or multipart body and the query.</summary>
        private static Dictionary<string, string> ReadPost(HttpListenerContext context, out SnsPart file)
        {
            var fields = new Dictionary<string, string>();
            file = null;
            if ((context.Request.ContentType ?? "").StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var part in SnsHttp.Multipart(context))
                {
                    if (part.FileName != null)
                        file = part;
                    else if (part.Name != null)
                        fields[part.Name] = part.Text;
                }
            }
            else
            {
                fields = SnsHttp.Form(context);
            }
            foreach (var p in SnsHttp.Query(context))
                fields[p.Key] = p.Value;
            return fields;
        }

        private void Publish(HttpListenerContext context, string edge, Dictionary<string, string> fields, SnsPart file)
        {
            var post = new Post { Edge = edge };
            string token;
            if (!fields.TryGetValue("access_token", out token) || !tokens.TryGetValue(token, out post.UserId))
            {
                Error(context, 401, 190, "Invalid OAuth access token.");
                return;
            }
            fields.TryGetValue("message", out post.Message);
            fields.TryGetValue("title", out post.Title);
            fields.TryGetValue("description", out post.Description);
            if (edge == "feed" ? string.IsNullOrEmpty(post.Message) : (file == null || file.Name != "source"))
            {
                Error(context, 400, 100, edge == "feed" ? "Missing message or attachment" : "Requires upload file");
                return;
            }
            if (file != null)
            {
                post.FileName = file.FileName;
                post.Data = file.Data;
            }
            post.Id = post.UserId + "_" + (posts.Count + 1);
            posts.Add(post);
            StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(new { id = post.Id, post_id = post.Id }));
        }

        private static void Error(HttpListenerContext context, int status, int code, string message)
        {
            StubServer.Write(context, status, "application/json",
                JsonConvert.SerializeObject(new { error = new { message = message, type = "OAuthException", code = code } }));
        }
    }
}
