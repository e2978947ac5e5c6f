/*
 * Account check errors 0 to 5; the default value equals AccoountIsNull.
 */
namespace Ixtelin.Evnelia.Model.SSO
{
    public enum AccountVerificationError
    {
        AccoountIsNull = 0,
        PasswordIsNull = 1,
        ConfirmPasswordIsNull = 2,
        PasswordNotSame = 3,
        Offline = 4,
        Failed = 5
    }
}
