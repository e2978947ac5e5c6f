/*
 * Wraps the MainStorage sign-in singleton behind IAccountService. Blocking storage calls run on
 * pool threads through Task.Run, and their LoginStatus results are mapped to SSOStatus by
 * ToSSOStatus. Log-in and log-out broadcast a UserLoginStateChangeMessage on
 * UserLoginStateChangeMessageToken. The profile is built from the signed-in account and then
 * overlaid with the stored XML info document, whose child elements are matched to UserProfile
 * properties by name; EditUserInfoAsync merges into that same document.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Storage;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.Services.SSO
{
    /// <summary>
    ///     The account service over the sign-in library (Ixtelin.Storage's MainStorage).
    /// </summary>
    public class AccountService : IAccountService
    {
        /// <summary>
        /// Listeners must register with this exact token to receive what SendLoginStateChanged
        /// sends.
        /// </summary>
        public const string UserLoginStateChangeMessageToken = "AccountServiceUserLoginStateChangeMessage";

        /// <summary>
        ///     True when a user is logged in and the sign-in server answered (not offline).
        /// </summary>
        public static bool IsOnline
        {
            get
            {
                IxtelinUser user = MainStorage.Instance.CurrentUser;
                return user != null && !user.OfflineMode;
            }
        }

        public Task<SSOStatus> CreateNewAccountAsync(string account, string password)
        {
            return Task.Run(() => ToSSOStatus(MainStorage.Instance.CreateAccount(account, password)));
        }

        public async Task<SSOStatus> LoginAsync(string account, string password, bool rememberMe)
        {
            // Logging the signed-in user in again (to remember a changed password) changes no log-in state.
            IxtelinUser before = MainStorage.Instance.CurrentUser;
            // before is taken ahead of the call, so the check below sees who was signed in, not
            // who is now.
            LoginStatus status = await Task.Run(() => MainStorage.Instance.Login(account, password, rememberMe));
            if (status == LoginStatus.Successful && (before == null || !string.Equals(before.EMailAddress, account, StringComparison.OrdinalIgnoreCase)))
            {
                SendLoginStateChanged(true);
            }
            return ToSSOStatus(status);
        }

        public async Task<SSOStatus> TryAutoLoginAsync()
        {
            // An existing session counts as success and skips AutoLogin, so no message is sent for
            // it.
            if (MainStorage.Instance.CurrentUser != null)
            {
                return SSOStatus.Succeed;
            }
            LoginStatus status = await Task.Run(() => MainStorage.Instance.AutoLogin());
            if (status == LoginStatus.Successful)
            {
                SendLoginStateChanged(true);
            }
            return ToSSOStatus(status);
        }

        public Task<SSOStatus> ChangePasswordAsync(string oldPassword, string newPassword)
        {
            return Task.Run(() => ToSSOStatus(MainStorage.Instance.ChangePassword(oldPassword, newPassword)));
        }

        public Task<bool> UploadAvatarAsync(string imagePath)
        {
            return Task.Run(() => MainStorage.Instance.UploadAvatar(imagePath));
        }

        /// <summary>
        ///     Stores the changed elements of the user's info document (User/{property}) over the stored ones.
        /// </summary>
        public Task<bool> EditUserInfoAsync(XDocument userInfo)
        {
            return Task.Run(() =>
            {
                // A null document, a document without a root, or nobody signed in fails at once
                // without touching storage.
                if (userInfo == null || userInfo.Root == null || MainStorage.Instance.CurrentUser == null)
                {
                    return false;
                }
                // With no readable stored document the merge starts from an empty User root, so
                // unreadable stored XML is replaced.
                XDocument stored = ReadUserInfoDocument() ?? new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("User"));
                foreach (XElement element in userInfo.Root.Elements())
                {
                    // Each top-level element replaces or adds the stored element of the same name
                    // by its text; stored elements missing from the input are kept, so stored
                    // <User><A>1</A><B>2</B></User> plus input <B>3</B> gives A=1, B=3. Nested
                    // children collapse to their joined text.
                    stored.Root.SetElementValue(element.Name, element.Value);
                }
                // XDocument.ToString leaves out the declaration, so it is put in front by hand on
                // its own line.
                return MainStorage.Instance.SetUserInfo(stored.Declaration + Environment.NewLine + stored.ToString());
            });
        }

        public Task<UserProfile> GetUserInfoAsync()
        {
            return Task.Run(() => GetUserInfo());
        }

        /// <summary>
        ///     The signed-in user's profile: the stored info document over the account's e-mail, id and nickname;
        ///     null when nobody is signed in.
        /// </summary>
        public UserProfile GetUserInfo()
        {
            IxtelinUser user = MainStorage.Instance.CurrentUser;
            if (user == null)
            {
                return null;
            }
            var profile = new UserProfile
            {
                ID = user.ServerID ?? string.Empty,
                LoginID = user.EMailAddress ?? string.Empty,
                Nickname = user.NickName ?? string.Empty
            };
            // Offline users get only the account fields; the stored document is not read.
            XDocument stored = user.OfflineMode ? null : ReadUserInfoDocument();
            if (stored != null)
            {
                foreach (XElement element in stored.Root.Elements())
                {
                    // Stored elements override account fields of the same name, so a Nickname
                    // element replaces the account's NickName.
                    SetProperty(profile, element.Name.LocalName, element.Value);
                }
            }
            return profile;
        }

        public void GoOffline()
        {
            MainStorage.Instance.SwitchToOfflineMode();
        }

        public void Logout()
        {
            MainStorage.Instance.Logout();
            // Sent every time, even when nobody was signed in.
            SendLoginStateChanged(false);
        }

        private static XDocument ReadUserInfoDocument()
        {
            string xml = MainStorage.Instance.GetUserInfo();
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            try
            {
                XDocument document = XDocument.Parse(xml);
                return document.Root == null ? null : document;
            }
            catch (global::System.Xml.XmlException ex)
            {
                // Malformed XML is logged and treated like no document, so callers fall back to
                // the account fields or a fresh User root.
                UtilityHelper.PrintLog(string.Format("[AccountService] the stored user info can't be read.\r\n{0}", ex));
                return null;
            }
        }

        private static void SetProperty(UserProfile profile, string name, string value)
        {
            // The lookup takes the element's exact, case-sensitive local name among public
            // instance properties; unknown or read-only names are skipped without a log.
            PropertyInfo property = typeof(UserProfile).GetProperty(name);
            if (property == null || !property.CanWrite)
            {
                return;
            }
            try
            {
                object converted;
                if (property.PropertyType == typeof(LanguageType))
                {
                    // LanguageType is checked before the general enum branch, so its values go
                    // through ToLanguage.
                    converted = value.ToLanguage();
                }
                else if (property.PropertyType.IsEnum)
                {
                    // Enum names match ignoring case; numeric text is accepted as well, as
                    // Enum.Parse allows.
                    converted = Enum.Parse(property.PropertyType, value, true);
                }
                else
                {
                    // Other types go through Convert.ChangeType with the current culture: "42" for
                    // an int property gives 42, while "abc" throws FormatException, which is
                    // logged and leaves the property at its account-derived or default value.
                    converted = Convert.ChangeType(value, property.PropertyType);
                }
                property.SetValue(profile, converted);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException)
            {
                UtilityHelper.PrintLog(string.Format("[AccountService] user info {0}='{1}' is left out: {2}", name, value, ex.Message));
            }
        }

        private static void SendLoginStateChanged(bool isLogin)
        {
            Messenger.Default.Send(new UserLoginStateChangeMessage { IsLogin = isLogin }, UserLoginStateChangeMessageToken);
        }

        private static SSOStatus ToSSOStatus(LoginStatus status)
        {
            // Any status not listed maps to Undefined; NotLoggedIn maps to EmailUnauthorized.
            switch (status)
            {
                case LoginStatus.Successful: return SSOStatus.Succeed;
                case LoginStatus.InvalidEmailOrPassword: return SSOStatus.InvalidEmailAndOrPassword;
                case LoginStatus.InvalidEmail: return SSOStatus.InvalidEmail;
                case LoginStatus.InvalidPassword: return SSOStatus.InvalidPassword;
                case LoginStatus.PasswordLengthError: return SSOStatus.PasswordLengthError;
                case LoginStatus.EmailRegistered: return SSOStatus.EmailRegistered;
                case LoginStatus.NotLoggedIn: return SSOStatus.EmailUnauthorized;
                case LoginStatus.NetworkError: return SSOStatus.NetworkNotAvailable;
                case LoginStatus.ServerError: return SSOStatus.ServiceNotAvailable;
                default: return SSOStatus.Undefined;
            }
        }
    }
}
