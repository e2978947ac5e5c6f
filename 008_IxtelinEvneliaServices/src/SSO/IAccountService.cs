using System.Threading.Tasks;
using System.Xml.Linq;
using Ixtelin.Evnelia.Model.SSO;

namespace Ixtelin.Evnelia.Services.SSO
{
    /// <summary>
    ///     The user's account: sign up, log in (by hand or with the remembered log-in), change the password,
    ///     the user's info and avatar.
    /// </summary>
    public interface IAccountService
    {
        Task<SSOStatus> CreateNewAccountAsync(string account, string password);

        Task<SSOStatus> LoginAsync(string account, string password, bool rememberMe);

        Task<SSOStatus> TryAutoLoginAsync();

        Task<SSOStatus> ChangePasswordAsync(string oldPassword, string newPassword);

        Task<bool> UploadAvatarAsync(string imagePath);

        Task<bool> EditUserInfoAsync(XDocument userInfo);

        Task<UserProfile> GetUserInfoAsync();

        UserProfile GetUserInfo();

        void GoOffline();

        void Logout();
    }
}
