// Stand-in for the maker's sign-in and storage library (Ixtelin.Storage). A plain stand-in for sign-in: accounts, log-in
// tokens, user info and avatar, setting files and their cloud sync live on the sign-in server stand-in
// (stubs/Servers SignInArea). The server address is MainStorage.ServerAddress: the app setting "IxtelinStorageServer",
// else the stand-in server on 127.0.0.1. The last signed-in user (e-mail, id, token; never the password) is kept in
// LocalDirectory for auto-login.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using Ixtelin.Emily.Spec;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Storage
{
    public enum LoginStatus
    {
        Successful,
        InvalidEmailOrPassword,
        InvalidEmail,
        InvalidPassword,
        PasswordLengthError,
        EmailRegistered,
        NotLoggedIn,
        NetworkError,
        ServerError
    }

    public class IxtelinUser
    {
        public string ServerID { get; set; }
        public string ServerToken { get; set; }
        public string EMailAddress { get; set; }
        public string NickName { get; set; }
        /// <summary>True when the user was signed in from the remembered log-in while the server could not be reached.</summary>
        public bool OfflineMode { get; set; }
    }

    /// <summary>Where a setting file is kept and how it is read and written.</summary>
    public class StorageSpecification
    {
        public Storage_UserPreference UserPreference { get; set; }
        public Storage_LoadPreference LoadPreference { get; set; }
        public Storage_SavePreference SavePreference { get; set; }
        public Storage_Project Project { get; set; }
        public string ProjectFolder { get; set; }
    }

    public partial class MainStorage
    {
        // One state for every MainStorage object, so MainStorage.Instance and Singleton<MainStorage>.Instance agree.
        private static readonly object sync = new object();
        private static IxtelinUser currentUser;
        private static readonly MainStorage instance = new MainStorage();

        public static MainStorage Instance { get { return instance; } }

        public static string ServerAddress { get; set; }

        /// <summary>Folder of the remembered log-in and the local setting files.</summary>
        public static string LocalDirectory { get; set; }

        static MainStorage()
        {
            ServerAddress = ConfigurationManager.AppSettings["IxtelinStorageServer"] ?? "http://127.0.0.1:18080/";
            LocalDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixtelin", "Storage");
        }

        public IxtelinUser CurrentUser
        {
            get { lock (sync) return currentUser; }
        }

        private static string RememberFile { get { return Path.Combine(LocalDirectory, "user.json"); } }

        /// <summary>E-mail address of the remembered log-in, or null.</summary>
        public string RememberedEmail
        {
            get { return (string)ReadRemembered()?["email"]; }
        }

        public LoginStatus CreateAccount(string email, string password)
        {
            return Call(HttpMethod.Post, "storage/accounts", new JObject { ["email"] = email, ["password"] = password }, null).Status;
        }

        public LoginStatus Login(string email, string password, bool rememberMe)
        {
            Answer answer = Call(HttpMethod.Post, "storage/login", new JObject { ["email"] = email, ["password"] = password }, null);
            if (answer.Status == LoginStatus.Successful)
                SignIn(answer.Json, rememberMe);
            return answer.Status;
        }

        /// <summary>Signs in again with the remembered token. When the server can't be reached the remembered user is
        /// signed in offline (OfflineMode), and SwitchToOnlineMode checks the token later.</summary>
        public LoginStatus AutoLogin()
        {
            JObject remembered = ReadRemembered();
            if (remembered == null)
                return LoginStatus.NotLoggedIn;
            Answer answer = Call(HttpMethod.Post, "storage/token", new JObject { ["email"] = remembered["email"], ["token"] = remembered["token"] }, null);
            if (answer.Status == LoginStatus.Successful)
            {
                SignIn(answer.Json, true);
            }
            else if (answer.Status == LoginStatus.NetworkError)
            {
                lock (sync) currentUser = ToUser(remembered, true);
                return LoginStatus.Successful;
            }
            else
            {
                Forget();
            }
            return answer.Status;
        }

        public LoginStatus SwitchToOnlineMode()
        {
            IxtelinUser user = CurrentUser;
            if (user == null)
                return LoginStatus.NotLoggedIn;
            if (!user.OfflineMode)
                return LoginStatus.Successful;
            Answer answer = Call(HttpMethod.Post, "storage/token", new JObject { ["email"] = user.EMailAddress, ["token"] = user.ServerToken }, null);
            if (answer.Status == LoginStatus.Successful)
                SignIn(answer.Json, File.Exists(RememberFile));
            return answer.Status;
        }

        public void SwitchToOfflineMode()
        {
            lock (sync)
                if (currentUser != null)
                    currentUser.OfflineMode = true;
        }

        public LoginStatus ChangePassword(string oldPassword, string newPassword)
        {
            Answer answer = Call(HttpMethod.Post, "storage/password", new JObject { ["oldPassword"] = oldPassword, ["newPassword"] = newPassword }, Token());
            if (answer.Status == LoginStatus.Successful)
                SignIn(answer.Json, File.Exists(RememberFile));
            return answer.Status;
        }

        public void Logout()
        {
            lock (sync) currentUser = null;
            Forget();
        }

        /// <summary>The user's info document as stored on the server, or null.</summary>
        public string GetUserInfo()
        {
            byte[] body = CallBytes(HttpMethod.Get, "storage/userinfo", null);
            return body == null ? null : Encoding.UTF8.GetString(body);
        }

        public bool SetUserInfo(string userInfoXml)
        {
            return CallBytes(HttpMethod.Put, "storage/userinfo", Encoding.UTF8.GetBytes(userInfoXml ?? string.Empty)) != null;
        }

        public bool UploadAvatar(string imagePath)
        {
            return File.Exists(imagePath) && CallBytes(HttpMethod.Put, "storage/avatar", File.ReadAllBytes(imagePath)) != null;
        }

        /// <summary>Writes the user's avatar to the path; false when there is none.</summary>
        public bool DownloadAvatar(string imagePath)
        {
            byte[] image = CallBytes(HttpMethod.Get, "storage/avatar", null);
            if (image == null)
                return false;
            File.WriteAllBytes(imagePath, image);
            return true;
        }

        public bool WriteSetting(StorageSpecification spec, string fileName, string content)
        {
            try
            {
                WriteFile(LocalFolder(spec.ProjectFolder, false), fileName, content);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                if (spec.SavePreference != Storage_SavePreference.TryLocalFirst_AnyFailed_ToEnc)
                    return false;
            }
            try
            {
                string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(content ?? string.Empty));
                WriteFile(LocalFolder(spec.ProjectFolder, true), fileName, encoded);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public bool ReadSetting(StorageSpecification spec, string fileName, out string content)
        {
            content = null;
            string local = Path.Combine(LocalFolder(spec.ProjectFolder, false), fileName);
            if (File.Exists(local))
            {
                content = File.ReadAllText(local, Encoding.UTF8);
                return true;
            }
            string fallBack = Path.Combine(LocalFolder(spec.ProjectFolder, true), fileName);
            if (File.Exists(fallBack))
            {
                content = Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(fallBack)));
                return true;
            }
            return false;
        }

        /// <summary>Local folder of a project folder of the signed-in user (the encrypted fall-back copy in a folder beside it).</summary>
        internal static string LocalFolder(string projectFolder, bool fallBack)
        {
            IxtelinUser user = Instance.CurrentUser;
            string owner = user == null || string.IsNullOrEmpty(user.ServerID) ? "common" : user.ServerID;
            return Path.Combine(LocalDirectory, fallBack ? "enc" : "local", owner, (projectFolder ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar));
        }

        private static void WriteFile(string folder, string fileName, string content)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileName), content ?? string.Empty, Encoding.UTF8);
        }

        private static void SignIn(JObject json, bool remember)
        {
            IxtelinUser user = ToUser(json, false);
            lock (sync) currentUser = user;
            if (remember)
            {
                Directory.CreateDirectory(LocalDirectory);
                File.WriteAllText(RememberFile, new JObject
                {
                    ["id"] = user.ServerID, ["email"] = user.EMailAddress, ["nickname"] = user.NickName, ["token"] = user.ServerToken
                }.ToString());
            }
            else
            {
                Forget();
            }
        }

        private static IxtelinUser ToUser(JObject json, bool offline)
        {
            return new IxtelinUser
            {
                ServerID = (string)json["id"],
                EMailAddress = (string)json["email"],
                NickName = (string)json["nickname"],
                ServerToken = (string)json["token"],
                OfflineMode = offline
            };
        }

        private static JObject ReadRemembered()
        {
            try { return File.Exists(RememberFile) ? JObject.Parse(File.ReadAllText(RememberFile)) : null; }
            catch (JsonException) { return null; }
        }

        private static void Forget()
        {
            if (File.Exists(RememberFile))
                File.Delete(RememberFile);
        }

        internal static string Token()
        {
            IxtelinUser user = Instance.CurrentUser;
            return user == null ? null : user.ServerToken;
        }

        internal class Answer
        {
            public LoginStatus Status;
            public HttpStatusCode HttpStatus;
            public JObject Json;
            public byte[] Body;
        }

        internal static Answer Call(HttpMethod method, string route, JObject body, string token)
        {
            Answer answer = Send(method, route, body == null ? null : Encoding.UTF8.GetBytes(body.ToString(Formatting.None)), token, "application/json");
            if (answer.Body != null)
            {
                try { answer.Json = JObject.Parse(Encoding.UTF8.GetString(answer.Body)); } catch (JsonException) { }
            }
            if (answer.Status == LoginStatus.NetworkError || (int)answer.HttpStatus < 300)
                return answer;
            string error = answer.Json == null ? null : (string)answer.Json["error"];
            switch (error)
            {
                case "InvalidEmailAndOrPassword": answer.Status = LoginStatus.InvalidEmailOrPassword; break;
                case "InvalidPassword": answer.Status = LoginStatus.InvalidPassword; break;
                case "InvalidEmail": answer.Status = LoginStatus.InvalidEmail; break;
                case "PasswordLengthError": answer.Status = LoginStatus.PasswordLengthError; break;
                case "EmailRegistered": answer.Status = LoginStatus.EmailRegistered; break;
                case "Unauthorized": answer.Status = LoginStatus.NotLoggedIn; break;
                default: answer.Status = LoginStatus.ServerError; break;
            }
            return answer;
        }

        /// <summary>Sends with the signed-in user's token; the body of a success, else null.</summary>
        internal static byte[] CallBytes(HttpMethod method, string route, byte[] body)
        {
            string token = Token();
            if (token == null)
                return null;
            Answer answer = Send(method, route, body, token, "application/octet-stream");
            return answer.Status == LoginStatus.Successful && (int)answer.HttpStatus < 300 ? answer.Body : null;
        }

        private static Answer Send(HttpMethod method, string route, byte[] body, string token, string contentType)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                using (var request = new HttpRequestMessage(method, new Uri(new Uri(ServerAddress.TrimEnd('/') + "/"), route)))
                {
                    if (token != null)
                        request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using (HttpResponseMessage response = client.SendAsync(request).ConfigureAwait(false).GetAwaiter().GetResult())
                    {
                        return new Answer
                        {
                            Status = LoginStatus.Successful,
                            HttpStatus = response.StatusCode,
                            Body = response.Content.ReadAsByteArrayAsync().ConfigureAwait(false).GetAwaiter().GetResult()
                        };
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException || e is WebException)
            {
                return new Answer { Status = LoginStatus.NetworkError };
            }
        }
    }
}
