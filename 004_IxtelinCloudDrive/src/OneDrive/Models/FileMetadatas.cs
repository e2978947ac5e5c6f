/*
 * Wraps a list of FileMetadata entries in one property named value.
 */
using System.Collections.Generic;

namespace Ixtelin.CloudDrive.OneDrive.Models
{
    /// <summary>
    /// 档案清单
    /// </summary>
    public class FileMetadatas
    {
        public List<FileMetadata> value { get; set; }
    }
}
