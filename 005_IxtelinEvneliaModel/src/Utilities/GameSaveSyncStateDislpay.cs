namespace Ixtelin.Evnelia.Model.Utilities
{
    public enum GameSaveSyncStateDislpay
    {
        /// <summary>
        /// 未配置
        /// </summary>
        NoSync = 0,
        /// <summary>
        /// 目录不存在
        /// </summary>
        LocationNotFound = 1,
        /// <summary>
        /// 同步中
        /// </summary>
        Syncing = 2,
        /// <summary>
        /// 已同步
        /// </summary>
        Synced = 3,
        /// <summary>
        /// 同步冲突
        /// </summary>
        SyncConflic = 4
    }
}
