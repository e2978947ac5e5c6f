namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// 浏览记录
    /// </summary>
    public class VMFFrameBrowseRecord
    {
        /// <summary>
        /// 目标
        /// </summary>
        public object Target { get; set; }

        /// <summary>
        /// 视图
        /// </summary>
        public object View { get; set; }
    }
}
