namespace Ixtelin.Evnelia.Model.ClientManager
{
    public enum ClientInstallationStates
    {
        /// <summary>
        /// 未安装,用户未安装
        /// </summary>
        NotInstalled,
        /// <summary>
        /// 正在下载客户端,还未下载完成(下载出现异常也是属于这个状态)
        /// </summary>
        Downloading,
        /// <summary>
        /// 客户端已经下载完成
        /// </summary>
        Downloaded,
        /// <summary>
        /// 正在安装客户端,还未安装完成
        /// </summary>
        Installing,
        /// <summary>
        /// 已经安装客户端
        /// </summary>
        Installed,
    }
}
