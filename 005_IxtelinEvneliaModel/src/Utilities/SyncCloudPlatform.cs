/*
 * Cloud targets for sync; Dropbox (0) is the default.
 */
namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 同步到那个cloud
    /// </summary>
    public enum SyncCloudPlatform
    {
        Dropbox,
        GoogleDrive,
        SkyDrive,
        IxtelinCloud
    }
}
