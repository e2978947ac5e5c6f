/*
 * Holds the id, name and size reported once an upload completes, with size as a long.
 */
namespace Ixtelin.CloudDrive.OneDrive.Models
{
    /// <summary>
    /// 实际上传档案，结束大档案上传的返回资讯
    /// </summary>
    public class UploadResultInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public long size { get; set; }
    }
}
