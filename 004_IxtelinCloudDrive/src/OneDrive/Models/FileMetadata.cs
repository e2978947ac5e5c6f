namespace Ixtelin.CloudDrive.OneDrive.Models
{
    /// <summary>
    /// 档案或目录(item)的资讯
    /// </summary>
    public class FileMetadata
    {
        public string id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// 大小(bytes), 目录为其下所有档案之和
        /// </summary>
        public long size { get; set; }
        /// <summary>
        /// 目录才有
        /// </summary>
        public folderInfo folder { get; set; }
        public ParentInfo parentReference { get; set; }
    }
}
