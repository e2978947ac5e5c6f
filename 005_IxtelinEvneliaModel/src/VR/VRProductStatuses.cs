namespace Ixtelin.Evnelia.Model.VR
{
    public enum VRProductStatuses
    {
        /// <summary>
        /// 正在安装/更新中
        /// </summary>
        Installing = 0,

        /// <summary>
        /// 已经安装
        /// </summary>
        Installed = 1
    }
}
