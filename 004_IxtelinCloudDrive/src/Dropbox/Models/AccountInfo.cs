namespace Ixtelin.CloudDrive.Dropbox.Models
{
    /// <summary>
    /// Dropbox 账号资讯
    /// </summary>
    public class AccountInfo
    {
        public QuotaInfo quota_info { get; set; }
    }

    /// <summary>
    /// Dropbox 空间资讯(bytes)
    /// </summary>
    public class QuotaInfo
    {
        public long quota { get; set; }
        public long normal { get; set; }
        public long shared { get; set; }
    }
}
