/*
 * Holds a parent's drive id, id and path; driveId and dirveId share one stored value.
 */
namespace Ixtelin.CloudDrive.OneDrive.Models
{
    public class ParentInfo
    {
        public string dirveId { get; set; }
        public string driveId { get { return dirveId; } set { dirveId = value; } }
        public string id { get; set; }
        public string path { get; set; }
    }
}
