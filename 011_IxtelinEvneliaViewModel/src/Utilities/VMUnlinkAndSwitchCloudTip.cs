/*
 * A VMDialogWindow that carries only two settable GameSaveCloudKind values: the cloud in use and
 * the one to move to.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using Model.Utilities;
    using Ixtelin.Evnelia.ViewModel.Commons;

    /// <summary>
    /// 断开当前云盘并切换到另一种云盘（迁移存档）前的确认提示
    /// </summary>
    public class VMUnlinkAndSwitchCloudTip : VMDialogWindow
    {
        public GameSaveCloudKind CurrentCloudType { get; set; }

        public GameSaveCloudKind TargetCloudType { get; set; }
    }
}
