using System.Collections.Generic;

namespace Ixtelin.CloudDrive.OneDrive.Models
{
    /// <summary>
    /// Onedrive空间使用量外关资讯
    /// </summary>
    public class DriveQuotaInfo
    {
        public string id { get; set; }
        public string driveType { get; set; }
        public List<ownerInfo> owner { get; set; }
        public StorageQuota quota { get; set; }
    }

    /// <summary>
    /// 档案拥有者的json格式资讯
    /// </summary>
    public class ownerInfo
    {
        /// <summary>
        /// 档案拥有者资讯
        /// </summary>
        public userInfo user { get; set; }
    }

    /// <summary>
    /// 档案拥有者的json格式资讯
    /// </summary>
    public class userInfo
    {
        /// <summary>
        /// 档案拥有者的ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 档案拥有者名称
        /// </summary>
        public string displayName { get; set; }
    }
    
}
