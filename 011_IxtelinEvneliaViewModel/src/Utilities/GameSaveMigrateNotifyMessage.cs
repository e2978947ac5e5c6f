/*
 * Carries, as a message, the state a save-migration window ended in; the constructor sets State
 * once.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using Model.Utilities;

    /// <summary>
    /// 存档迁移窗口关闭时的状态（隐藏、完成、取消）
    /// </summary>
    public class GameSaveMigrateNotifyMessage
    {
        public MigrateNotifyState State { get; private set; }

        public GameSaveMigrateNotifyMessage(MigrateNotifyState state)
        {
            State = state;
        }
    }
}
