namespace Ixtelin.Evnelia.Services.SSO
{
    /// <summary>
    ///     Sent by the account service on the token "AccountServiceUserLoginStateChangeMessage" when a user logged in or out.
    /// </summary>
    public class UserLoginStateChangeMessage
    {
        public bool IsLogin { get; set; }
    }
}
