/*
 * Game management async results; ManageGame_None is 4, not 0, so default(ManageGameAnsyType) is
 * ManageGame_Upload.
 */
namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 管理游戏异步状态
    /// </summary>
    public enum ManageGameAnsyType
    {
        ManageGame_Upload,
        ManageGame_Download,
        ManageGame_Conflict,
        ManageGame_GetSyncInfoError,
        ManageGame_None,
        ManageGame_CreateDirError
    }
}
