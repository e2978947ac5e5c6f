namespace Ixtelin.CloudDrive.OneDrive.Models
{
    /// <summary>
    /// folder daat定义
    /// </summary>
    public class folderInfo
    {
        /// <summary>
        /// 子档案数量
        /// </summary>
        public long childCount { get; set; }
    }
}
