namespace Ixtelin.Evnelia.Model.FPS
{
    public enum AuthResults
    {
        None,//初始无状态
        Failed,//失败
        Succeed,//成功
        Canceled//取消
    }
}
