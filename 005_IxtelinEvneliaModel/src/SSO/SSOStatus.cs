/*
 * Sign-on result codes 0 to 22 with no gaps. Succeed is 17, not 0, so success checks must compare
 * against Succeed, and an unset value reads as NetworkNotAvailable.
 */
namespace Ixtelin.Evnelia.Model.SSO
{
    public enum SSOStatus
    {
        NetworkNotAvailable = 0,
        InvalidEmailAndOrPassword = 1,
        InvalidPassword = 2,
        EmailRegistered = 3,
        PasswordNotMath = 4,
        AccountLocked = 5,
        EmailUnauthorized = 6,
        UnableCreateAccount = 7,
        InvalidBirthday = 8,
        InvalidFirstName = 9,
        InvalidLastName = 10,
        InvalidGender = 11,
        InvalidCity = 12,
        InvalidCountry = 13,
        NickNameExist = 14,
        SystemError = 15,
        InvalidEmail = 16,
        Succeed = 17,
        Offline = 18,
        ServiceNotAvailable = 19,
        PasswordLengthError = 20,
        InvalidData = 21,
        Undefined = 22
    }
}
