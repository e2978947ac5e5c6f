/*
 * Static helpers for showing users in the review views. They build the signed-in user from local
 * storage and the account service, mask email accounts for display, and pick the local avatar file
 * if it exists or else a default.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ninject;
    using Ixtelin.Emily.Common;
    using Ixtelin.Evnelia.Model.SSO;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.SSO;
    using Ixtelin.Evnelia.Services.System;
    using Ixtelin.Storage;
    using Ixtelin.VR;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    public static class UserHelper
    {
        public static Task<User> GetLocalUserAsync()
        {
            // Runs on a thread-pool thread. It returns null when either the stored current user or
            // the account service's user info is missing. Account comes from the stored email
            // address and NickName from the service.
            return Task.Run<User>(() =>
            {
                var ixtelinUser = Singleton<MainStorage>.Instance.CurrentUser;

                var service = KernelLoader.Kernel.Get<IAccountService>();
                var userStore = service.GetUserInfo();
                if (ixtelinUser != null && userStore != null)
                {
                    return new User()
                    {
                        Account = ixtelinUser.EMailAddress,
                        NickName = userStore.Nickname,
                    };
                }
                return null;
            });
        }

        /// <summary>
        /// Checks in order: a non-empty nickname is returned as-is. An empty account, or one that
        /// does not match the pattern, is returned unchanged. Otherwise the account is masked. A
        /// null argument throws when NickName is read.
        /// </summary>
        public static string GetUserDisplayName(User u)
        {
            if (!string.IsNullOrEmpty(u.NickName))
            {
                return u.NickName;
            }

            var account = u.Account;
            if (string.IsNullOrEmpty(account))
            {
                return account;
            }

            var match = EmailRegex.Match(account);
            if (!match.Success)
            {
                return account;
            }

            var acc = match.Groups["account"].Value;
            var tail = match.Groups["tail"].Value;
            var sb = new StringBuilder();
            for (var i = 0; i < acc.Length; i++)
            {
                if (i < 2)
                {
                    sb.Append(acc[i]);
                }
                else if (i > 5)
                {
                    sb.Append(acc[i]);
                }
                else
                {
                    sb.Append('*');
                }
            }
            sb.Append(tail);

            return sb.ToString();
        }

        public static string GetLocalUserAvatarPath()
        {
            var filepath = ConstantResource.UserAvatarPath;
            return File.Exists(filepath) ? filepath : ConstantResource.DefaultAvatarPath;
        }

        /// <summary>
        /// Matches only accounts ending in "@", then word characters, then ".com". Addresses on
        /// other domains fall through unmasked.
        /// </summary>
        static Regex EmailRegex = new Regex(@"^(?<account>.+)(?<tail>@\w+\.com)$");
    }
}
