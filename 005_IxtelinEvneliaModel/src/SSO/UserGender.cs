/*
 * Two gender values; Male is 0 and so the default.
 */
namespace Ixtelin.Evnelia.Model.SSO
{
    public enum UserGender
    {
        Male,
        Female
    }
}
