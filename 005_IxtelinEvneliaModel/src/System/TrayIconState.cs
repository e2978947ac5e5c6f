/*
 * Tray icon states; Normal is last (3), so the default is Boosted.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum TrayIconState
    {
        Boosted,
        Offline,
        SyncingGameSaves,
        Normal
    }
}
