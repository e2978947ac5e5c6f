// Stand-in: Twitter's OAuth 1.0 sign-in and status API under /twitter/ (request token, authorize, access token,
// statuses/update, statuses/update_with_media). Every call must carry a valid HMAC-SHA1 signature from a
// registered app; the stand-in user approves every authorize request; posts are stored and answered from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Ixtelin.Stubs.Servers.Sns
{
    public class TwitterArea : IStubArea
    {
        public const string Prefix = "/twitter/";

        public class Status
        {
            public long Id;
            public string UserId;
            public string Text;
            public string MediaName;
            public byte[] Media;
        }

        private class Token
        {
            public string Secret;
            public string Consumer;
            public string Verifier;
            public bool IsAccess;
            public string UserId;
        }

        private readonly Dictionary<string, string> consumers = new Dictionary<string, string>();
        private readonly Dictionary<string, Token> tokens = new Dictionary<string, Token>();
        private readonly List<Status> statuses = new List<Status>();
        private int users;

        /// <summary>Registers an app: only registered consumer keys may call, signing with their secret.</summary>
        public void RegisterApp(string consumerKey, string consumerSecret)
        {
            lock (tokens) consumers[consumerKey] = consumerSecret;
        }

        /// <summary>Makes every access token given so far invalid (as when the user revokes the app).</summary>
        public void RevokeAccessTokens()
        {
            lock (tokens)
                foreach (string key in tokens.Where(t => t.Value.IsAccess).Select(t => t.Key).ToList())
                    tokens.Remove(key);
        }

        public IList<Status> Statuses { get { lock (tokens) return statuses.ToList(); } }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string path = context.Request.Url.AbsolutePath;
            if (!path.StartsWith(Prefix, StringComparison.Ordinal))
                return false;
            path = path.Substring(Prefix.Length);
            string method = context.Request.HttpMethod;
            // The body is read before the lock, so a request whose body never ends holds up no other.
            var parts = method == "POST" && path == "1.1/statuses/update_with_media.json" ? SnsHttp.Multipart(context) : null;
            lock (tokens)
            {
                if (method == "GET" && path == "oauth/authorize")
                    Authorize(context, server);
                else if (method == "GET" && path == "callback")
                    StubServer.Write(context, 200, "text/html", "<html><head><title>Signed in</title></head></html>");
                else if (method == "POST" && path == "oauth/request_token")
                    RequestToken(context);
                else if (method == "POST" && path == "oauth/access_token")
                    AccessToken(context);
                else if (method == "POST" && (path == "1.1/statuses/update.json" || path == "1.1/statuses/update_with_media.json"))
                    Update(context, parts);
                else
                    Error(context, 404, 34, "Sorry, that page does not exist");
            }
            return true;
        }

        /// <summary>
        /// Checks the request's signature: the consumer must be registered and, when token is given,
        /// the oauth_token must be one it knows. Answers 401 and returns null on failure.
        /// </summary>
        private Dictionary<string, string> Verify(HttpListenerContext context, IEnumerable<KeyValuePair<string, string>> extra, Func<Token, bool> tokenOk)
        {
            var oauth = SnsHttp.OAuthHeader(context);
            string consumerKey, signature, tokenKey, consumerSecret;
            oauth.TryGetValue("oauth_token", out tokenKey);
            Token token = null;
            // Neither oauth_timestamp nor oauth_nonce is checked, so an old or repeated signed
            // request passes, whereas Twitter rejects both.
            bool ok = oauth.TryGetValue("oauth_consumer_key", out consumerKey) && oauth.TryGetValue("oauth_signature", out signature)
                && consumers.TryGetValue(consumerKey, out consumerSecret)
                && (tokenOk == null || (tokenKey != null && tokens.TryGetValue(tokenKey, out token) && token.Consumer == consumerKey && tokenOk(token)))
                && signature == SnsHttp.Signature(context.Request.HttpMethod, context.Request.Url,
                    SnsHttp.Query(context).Concat(oauth).Concat(extra), consumerSecret, token == null ? "" : token.Secret);
            if (ok)
                return oauth;
            Error(context, 401, 32, "Could not authenticate you.");
            return null;
        }

        private void RequestToken(HttpListenerContext context)
        {
            var oauth = Verify(context, Enumerable.Empty<KeyValuePair<string, string>>(), null);
            if (oauth == null)
                return;
            string key = SnsHttp.NewToken();
            var token = new Token { Secret = SnsHttp.NewToken(), Consumer = oauth["oauth_consumer_key"] };
            tokens[key] = token;
            StubServer.Write(context, 200, "text/html", "oauth_token=" + key + "&oauth_token_secret=" + token.Secret + "&oauth_callback_confirmed=true");
        }

        /// <summary>The stand-in user signs in and allows the app: the browser goes on to the callback with the verifier.</summary>
        private void Authorize(HttpListenerContext context, StubServer server)
        {
            string key = SnsHttp.Query(context).Where(p => p.Key == "oauth_token").Select(p => p.Value).FirstOrDefault();
            Token token;
            if (key == null || !tokens.TryGetValue(key, out token) || token.IsAccess)
            {
                Error(context, 401, 89, "Invalid or expired token.");
                return;
            }
            token.Verifier = SnsHttp.NewToken();
            context.Response.RedirectLocation = server.BaseAddress + "twitter/callback?oauth_token=" + key + "&oauth_verifier=" + token.Verifier;
            StubServer.Write(context, 302, "text/html", "");
        }

        private void AccessToken(HttpListenerContext context)
        {
            var oauth = Verify(context, Enumerable.Empty<KeyValuePair<string, string>>(), t => !t.IsAccess && t.Verifier != null);
            if (oauth == null)
                return;
            Token request = tokens[oauth["oauth_token"]];
            string verifier;
            if (!oauth.TryGetValue("oauth_verifier", out verifier) || verifier != request.Verifier)
            {
                Error(context, 401, 89, "Invalid or expired token.");
                return;
            }
            tokens.Remove(oauth["oauth_token"]);
            string userId = (++users + 1000).ToString();
            string key = userId + "-" + SnsHttp.NewToken();
            var token = new Token { Secret = SnsHttp.NewToken(), Consumer = request.Consumer, IsAccess = true, UserId = userId };
            tokens[key] = token;
            StubServer.Write(context, 200, "text/html", "oauth_token=" + key + "&oauth_token_secret=" + token.Secret
                + "&user_id=" + userId + "&screen_name=user" + userId);
        }

        /// <summary>A status from the query (update) or from the multipart form with its media[] (update_with_media).</summary>
        private void Update(HttpListenerContext context, List<SnsPart> parts)
        {
            var oauth = Verify(context, Enumerable.Empty<KeyValuePair<string, string>>(), t => t.IsAccess);
            if (oauth == null)
                return;
            var status = new Status { Id = statuses.Count + 1, UserId = tokens[oauth["oauth_token"]].UserId };
            // Only the query is signed and read for the status, as every caller passes no extra
            // parameters; Twitter also takes status as a field of a url-encoded body and signs it
            // with the rest.
            status.Text = SnsHttp.Query(context).Where(p => p.Key == "status").Select(p => p.Value).FirstOrDefault();
            if (parts != null)
            {
                var media = parts.FirstOrDefault(p => p.Name == "media[]" || p.Name == "media");
                if (media == null)
                {
                    Error(context, 400, 195, "Missing or invalid url parameter.");
                    return;
                }
                status.Media = media.Data;
                status.MediaName = media.FileName;
                status.Text = parts.Where(p => p.Name == "status").Select(p => p.Text).FirstOrDefault() ?? status.Text ?? "";
            }
            if (status.Text == null)
            {
                Error(context, 400, 170, "Missing required parameter: status.");
                return;
            }
            // Neither a repeated text nor its length is checked, unlike Twitter, which refuses
            // duplicate statuses and overlong text; the answer also holds only a few of the fields
            // of a real tweet.
            statuses.Add(status);
            StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(new
            {
                id = status.Id,
                id_str = status.Id.ToString(),
                text = status.Text,
                user = new { id_str = status.UserId },
                entities = new { media = status.Media == null ? new object[0] : new object[] { new { type = "photo", id = status.Id } } }
            }));
        }

        private static void Error(HttpListenerContext context, int status, int code, string message)
        {
            StubServer.Write(context, status, "application/json",
                JsonConvert.SerializeObject(new { errors = new[] { new { code = code, message = message } } }));
        }
    }
}
