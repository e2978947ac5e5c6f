/*
 * Holds the upload URL and expiration returned when a large-file upload is set up.
 */
using System.Collections.Generic;

namespace Ixtelin.CloudDrive.OneDrive.Models
{
    /// <summary>
    /// 建立大档案上传返回
    /// </summary>
    public class CreateUploadSessionResult
    {
        public string uploadUrl { get; set; }
        public string expirationDateTime { get; set; }
        /// <summary>
        /// A list here, unlike the single string in UploadFragmentResult.
        /// </summary>
        public List<string> nextExpectedRanges { get; set; }
    }
}
