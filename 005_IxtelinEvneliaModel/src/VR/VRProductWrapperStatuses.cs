/*
 * Install states 0 to 5 and update states 7 to 12 mirror each other at an offset of 7
 * (InstallFailed 5, UpdateFailed 12), with Normal at 6 between them.
 */
namespace Ixtelin.Evnelia.Model.VR
{
    public enum VRProductWrapperStatuses
    {
        InstallWating = 0,
        InstallPreparing = 1,
        InstallDownloading = 2,
        Installing = 3,
        InstallStoped = 4,
        InstallFailed = 5,
        Normal = 6,
        UpdateWating = 7,
        UpdatePreparing = 8,
        UpdateDownloading = 9,
        Updating = 10,
        UpdateStoped = 11,
        UpdateFailed = 12
    }
}
