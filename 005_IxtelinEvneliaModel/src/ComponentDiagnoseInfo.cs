/*
 * Plain data record for one component to diagnose: its name, folder, version, hash, download
 * source and file type, plus a pass flag.
 */
using System;

namespace Ixtelin.Evnelia.Model
{
    public class ComponentDiagnoseInfo
    {
        public string Name { get; set; }
        public string FileDir { get; set; }
        public string Version { get; set; }
        public string MD5 { get; set; }
        public string DownloadUri { get; set; }
        public string DownloadFileType { get; set; }
        public bool DiagnoseResult { get; set; }
    }
}
