/*
 * Top-level sections with fixed values, SSO 0 to Setting 5.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum SystemNavigation
    {
        SSO = 0,
        Main = 1,
        Launcher = 2,
        Utilities = 3,
        Community = 4,
        Setting = 5
    }
}
