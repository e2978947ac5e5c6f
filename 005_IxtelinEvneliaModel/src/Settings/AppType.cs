/*
 * Client kinds with fixed values 0 to 6, including four LOL_ variants.
 */
namespace Ixtelin.Evnelia.Model.Settings
{
    public enum AppType
    {
        Steam = 0,
        Origin = 1,
        Capsule = 2,
        LOL_CH = 3,
        LOL_KO = 4,
        LOL_TW = 5,
        LOL_ASAN = 6
    }
}
