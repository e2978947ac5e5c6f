/*
 * Upload id and offset each Dropbox chunk-append request sends.
 */
namespace Ixtelin.CloudDrive.Dropbox.Models
{
    /// <summary>
    /// 分块上传的状态: 上传ID与伺服器已收到的大小
    /// </summary>
    public class ChunkedUpload
    {
        public string Upload_Id { get; set; }
        public long Offset { get; set; }
    }
}
