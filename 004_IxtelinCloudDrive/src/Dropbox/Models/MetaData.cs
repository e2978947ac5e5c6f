/*
 * Path, kind, deleted flag and byte size of one Dropbox entry; Contents nests entries of the same
 * shape.
 */
using System.Collections.Generic;

namespace Ixtelin.CloudDrive.Dropbox.Models
{
    /// <summary>
    /// Dropbox 档案或目录的资讯(metadata)
    /// </summary>
    public class MetaData
    {
        public string Path { get; set; }
        public bool Is_Dir { get; set; }
        public bool Is_Deleted { get; set; }
        public long Bytes { get; set; }

        /// <summary>
        /// 目录下的档案与目录(list=true 时)
        /// </summary>
        public List<MetaData> Contents { get; set; }
    }
}
