using global::System.Threading.Tasks;
using Ixtelin.Storage;

namespace Ixtelin.Evnelia.Model.AccountSystem
{
    /// <summary>
    ///     Hands out the signed-in user's access token for the vendor services (Pro seat, streaming).
    /// </summary>
    public class Auth2Service
    {
        private static readonly Auth2Service _instance = new Auth2Service();

        public static Auth2Service Instance
        {
            get { return _instance; }
        }

        /// <summary>
        ///     The signed-in user's token; null when nobody is signed in.
        /// </summary>
        public Task<string> GetToken()
        {
            IxtelinUser user = MainStorage.Instance.CurrentUser;
            return Task.FromResult(user == null ? null : user.ServerToken);
        }

        /// <summary>
        ///     A token the sign-in server holds valid: an offline user is switched to online first; null when that fails.
        /// </summary>
        public Task<string> ForceGetToken()
        {
            return Task.Run(() =>
            {
                if (MainStorage.Instance.SwitchToOnlineMode() != LoginStatus.Successful)
                {
                    return null;
                }
                IxtelinUser user = MainStorage.Instance.CurrentUser;
                return user == null ? null : user.ServerToken;
            });
        }
    }
}
