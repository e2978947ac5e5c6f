/*
 * Confirmation dialog shown before a game's save sync is cancelled, with a Cancel button and its
 * text taken from the string resources.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.ViewModel.Commons;

    /// <summary>
    /// 取消同步游戏存档前的确认提示
    /// </summary>
    public class VMGameSaveDeleteTip : VMDialogWindow
    {
        public VMGameSaveDeleteTip()
        {
            this.ShowCancelButton = true;
            this.Content = UtilityHelper.GetStringResources("SaveGame_DeleteTip");
        }
    }
}
