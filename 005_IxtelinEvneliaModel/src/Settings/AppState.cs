/*
 * App lifecycle states from Uninstall (0) to Installed (3).
 */
namespace Ixtelin.Evnelia.Model.Settings
{
    public enum AppState
    {
        Uninstall,
        Downloading,
        Installing,
        Installed
    }
}
