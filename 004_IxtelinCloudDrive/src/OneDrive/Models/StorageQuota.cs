namespace Ixtelin.CloudDrive.OneDrive.Models
{
    /// <summary>
    /// OneDrive 容量资讯
    /// </summary>
    public class StorageQuota
    {
        /// <summary>
        /// 总容量
        /// </summary>
        public long total { get; set; }
        /// <summary>
        /// 已使用容量
        /// </summary>
        public long used { get; set; }
        /// <summary>
        /// 剩馀容量
        /// </summary>
        public long remaining { get; set; }
        /// <summary>
        /// 删除档案者删除储存百分比
        /// </summary>
        public long deleted { get; set; }
        /// <summary>
        /// OneDrive在剩馀储存空间不足的情况下进入警觉（critical）或超出（exceeded）条件：
        /// </summary>
        public string state { get; set; }
    }
}
