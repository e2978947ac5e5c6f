namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 游戏存档的同步状态
    /// </summary>
    public enum GameSaveSyncState
    {
        //未检查
        NotCheck,

        //正在检测
        Detecting,

        //正在同步
        Syncing,

        //同步结束
        EndSync,
        //sent while saves migrate: stop / resume checking the target cloud space
        StopCheckTargetCloudSpace,
        CanCheckTargetCloudSpace
    }
}
