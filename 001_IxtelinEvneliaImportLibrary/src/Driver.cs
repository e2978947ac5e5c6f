/*
 * One driver entry parsed from the driver module's XML, with versions, date and link kept as
 * strings.
 */
namespace Ixtelin.Evnelia.ImportLibrary
{
    public class Driver
    {
        public string Name { get; set; }
        public string OldVersion { get; set; }
        public string NewVersion { get; set; }
        public string NewDate { get; set; }
        public string Describe { get; set; }
        public string DownloadURL { get; set; }
    }
}
