/*
 * Sync directions plus Cancel and NotDecide; an unset value reads as CloudToLocal (0), not
 * NotDecide.
 */
namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 同步游戏配置更新的方向
    /// </summary>
    public enum SyncGameSaveDirection
    {
        CloudToLocal,

        LocalToCloud,

        Cancel,

        NotDecide
    } 
}
