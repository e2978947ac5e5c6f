// Stand-in: the maker's sign-in and user storage server that Ixtelin.Storage's MainStorage talks to.
// Accounts (salted password hashes), log-in tokens, user info, avatar, cloud-synced setting files and feedback reports,
// all kept in memory. A plain stand-in for sign-in: it checks what it stores, nothing more.
//   POST storage/accounts {email,password}      201 {id} | 409 email registered | 400 bad data
//   POST storage/login    {email,password}      200 user with a new token | 401
//   POST storage/token    {email,token}         200 user (the token still holds) | 401
//   POST storage/password {oldPassword,newPassword} + Bearer   200 user with a new token | 401 | 400
//   GET/PUT storage/userinfo, storage/avatar + Bearer
//   GET storage/settings/{folder}?list=1, GET/PUT storage/settings/{folder}/{name} + Bearer
//   POST storage/feedback                        201 {id}
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Stubs.Servers
{
    /// <summary>
    /// Keeps accounts in memory, keyed by email without regard to case, each holding one current
    /// log-in token. Login and a password change replace that token, so an older token stops
    /// matching. Every call except accounts, login, token and feedback needs a Bearer token that
    /// belongs to an account. Passwords are stored as the SHA-256 of a fresh salt followed by the
    /// password.
    /// </summary>
    public class SignInArea : IStubArea
    {
        public class Account
        {
            public string Id;
            public string Email;
            public string NickName;
            public string Salt;
            public string PasswordHash;
            public string Token;
            public string UserInfo;
            public byte[] Avatar;
            public readonly Dictionary<string, byte[]> Settings = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        }

        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly List<JObject> feedback = new List<JObject>();

        /// <summary>The feedback reports received, in order.</summary>
        public IList<JObject> Feedback { get { lock (feedback) return feedback.ToList(); } }

        /// <summary>True when the token belongs to an account that is logged in.</summary>
        public bool IsValidToken(string token)
        {
            return FindByToken(token) != null;
        }

        public bool Handle(HttpListenerContext context, StubServer server)
        {
            string path = context.Request.Url.AbsolutePath;
            if (!path.StartsWith("/storage/", StringComparison.OrdinalIgnoreCase))
                return false;
            string route = path.Substring("/storage/".Length).TrimEnd('/');
            string method = context.Request.HttpMethod;
            lock (accounts)
            {
                if (route == "accounts" && method == "POST") { CreateAccount(context); return true; }
                if (route == "login" && method == "POST") { Login(context); return true; }
                if (route == "token" && method == "POST") { CheckToken(context); return true; }
                if (route == "feedback" && method == "POST") { AddFeedback(context); return true; }

                Account account = FindByToken(Bearer(context));
                if (account == null)
                {
                    Error(context, 401, "Unauthorized");
                    return true;
                }
                if (route == "password" && method == "POST") ChangePassword(context, account);
                else if (route == "userinfo") UserInfo(context, account, method);
                else if (route == "avatar") Avatar(context, account, method);
                else if (route.StartsWith("settings/", StringComparison.OrdinalIgnoreCase)) Settings(context, account, route.Substring("settings/".Length), method);
                else Error(context, 404, "NotFound");
            }
            return true;
        }

        private void CreateAccount(HttpListenerContext context)
        {
            JObject body = ReadJson(context);
            string email = (string)body["email"];
            string password = (string)body["password"];
            if (string.IsNullOrWhiteSpace(email) || !email.Contains("@"))
            {
                Error(context, 400, "InvalidEmail");
                return;
            }
            if (string.IsNullOrEmpty(password) || password.Length < 8)
            {
                Error(context, 400, "PasswordLengthError");
                return;
            }
            if (accounts.ContainsKey(email))
            {
                Error(context, 409, "EmailRegistered");
                return;
            }
            var account = new Account { Id = Guid.NewGuid().ToString("N"), Email = email, NickName = (string)body["nickname"] ?? email.Split('@')[0] };
            SetPassword(account, password);
            accounts[email] = account;
            StubServer.Write(context, 201, "application/json", JsonConvert.SerializeObject(new { id = account.Id, email = account.Email }));
        }

        private void Login(HttpListenerContext context)
        {
            JObject body = ReadJson(context);
            Account account;
            if (!accounts.TryGetValue((string)body["email"] ?? "", out account) || !PasswordMatches(account, (string)body["password"]))
            {
                Error(context, 401, "InvalidEmailAndOrPassword");
                return;
            }
            account.Token = NewToken();
            WriteUser(context, account);
        }

        private void CheckToken(HttpListenerContext context)
        {
            JObject body = ReadJson(context);
            Account account;
            string token = (string)body["token"];
            if (!accounts.TryGetValue((string)body["email"] ?? "", out account) || string.IsNullOrEmpty(token) || account.Token != token)
            {
                Error(context, 401, "Unauthorized");
                return;
            }
            WriteUser(context, account);
        }

        private void ChangePassword(HttpListenerContext context, Account account)
        {
            JObject body = ReadJson(context);
            string newPassword = (string)body["newPassword"];
            if (!PasswordMatches(account, (string)body["oldPassword"]))
            {
                Error(context, 401, "InvalidPassword");
                return;
            }
            if (string.IsNullOrEmpty(newPassword) || newPassword.Length < 8)
            {
                Error(context, 400, "PasswordLengthError");
                return;
            }
            SetPassword(account, newPassword);
            account.Token = NewToken();
            WriteUser(context, account);
        }

        private void UserInfo(HttpListenerContext context, Account account, string method)
        {
            if (method == "PUT" || method == "POST")
            {
                account.UserInfo = StubServer.ReadBody(context);
                StubServer.Write(context, 200, "application/xml", account.UserInfo);
            }
            else if (account.UserInfo == null)
                Error(context, 404, "NoUserInfo");
            else
                StubServer.Write(context, 200, "application/xml", account.UserInfo);
        }

        private void Avatar(HttpListenerContext context, Account account, string method)
        {
            if (method == "PUT" || method == "POST")
            {
                account.Avatar = ReadBytes(context);
                StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(new { size = account.Avatar.Length }));
            }
            else if (account.Avatar == null)
                Error(context, 404, "NoAvatar");
            else
                StubServer.Write(context, 200, "application/octet-stream", account.Avatar);
        }

        private void Settings(HttpListenerContext context, Account account, string rest, string method)
        {
            rest = Uri.UnescapeDataString(rest);
            if (method == "GET" && context.Request.QueryString["list"] != null)
            {
                var list = account.Settings.Where(p => p.Key.StartsWith(rest + "/", StringComparison.OrdinalIgnoreCase))
                    .Select(p => new { name = p.Key.Substring(rest.Length + 1), hash = Hash(p.Value) });
                StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(list));
                return;
            }
            if (method == "PUT" || method == "POST")
            {
                account.Settings[rest] = ReadBytes(context);
                StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(new { name = rest, hash = Hash(account.Settings[rest]) }));
                return;
            }
            byte[] content;
            if (account.Settings.TryGetValue(rest, out content))
                StubServer.Write(context, 200, "application/octet-stream", content);
            else
                Error(context, 404, "NotFound");
        }

        private void AddFeedback(HttpListenerContext context)
        {
            JObject body = ReadJson(context);
            if (string.IsNullOrEmpty((string)body["description"]) && string.IsNullOrEmpty((string)body["title"]))
            {
                Error(context, 400, "InvalidData");
                return;
            }
            string id = Guid.NewGuid().ToString("N");
            body["id"] = id;
            lock (feedback) feedback.Add(body);
            StubServer.Write(context, 201, "application/json", JsonConvert.SerializeObject(new { id }));
        }

        private Account FindByToken(string token)
        {
            if (string.IsNullOrEmpty(token))
                return null;
            lock (accounts)
                return accounts.Values.FirstOrDefault(a => a.Token == token);
        }

        private static void WriteUser(HttpListenerContext context, Account account)
        {
            StubServer.Write(context, 200, "application/json", JsonConvert.SerializeObject(new
            {
                id = account.Id,
                email = account.Email,
                nickname = account.NickName,
                token = account.Token
            }));
        }

        private static void Error(HttpListenerContext context, int status, string error)
        {
            StubServer.Write(context, status, "application/json", JsonConvert.SerializeObject(new { error }));
        }

        private static string Bearer(HttpListenerContext context)
        {
            string header = context.Request.Headers["Authorization"] ?? "";
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
        }

        private static JObject ReadJson(HttpListenerContext context)
        {
            string text = StubServer.ReadBody(context);
            try { return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text); }
            catch (JsonException) { return new JObject(); }
        }

        private static byte[] ReadBytes(HttpListenerContext context)
        {
            using (var memory = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private static void SetPassword(Account account, string password)
        {
            account.Salt = Guid.NewGuid().ToString("N");
            account.PasswordHash = Hash(Encoding.UTF8.GetBytes(account.Salt + password));
        }

        private static bool PasswordMatches(Account account, string password)
        {
            return password != null && account.PasswordHash == Hash(Encoding.UTF8.GetBytes(account.Salt + password));
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
        }

        private static string Hash(byte[] data)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }
    }
}
