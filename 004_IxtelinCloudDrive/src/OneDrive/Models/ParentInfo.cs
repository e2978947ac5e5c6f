namespace Ixtelin.CloudDrive.OneDrive.Models
{
    public class ParentInfo
    {
        public string dirveId { get; set; }
        public string id { get; set; }
        public string path { get; set; }
    }
}
