namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 游戏运行状态
    /// </summary>
    public enum GameRunState
    {
        //运行
        Running,
        //退出
        Exit
    }
}
