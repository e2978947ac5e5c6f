/*
 * Builds a diagnosis record for the Openh264 component by copying its name, download type, file
 * path and version from the shared default settings, with the result flag set to false.
 */
using Ixtelin.Evnelia.Model.Properties;

namespace Ixtelin.Evnelia.Model
{
    public class Openh264Component : IComponentDiagnoseItem
    {
        public ComponentDiagnoseInfo GetInfo()
        {
            // Settings.Default is the shared settings instance, so each call reads the values
            // currently stored.
            Properties.Settings config = Properties.Settings.Default;
            ComponentDiagnoseInfo info = new ComponentDiagnoseInfo();

            info.Name = config.Openh264Name;
            info.DownloadFileType = config.Openh264DownloadType;
            info.FileDir = config.Openh264FilePath;
            info.Version = config.Openh264Version;
            info.DiagnoseResult = false;
            return info;
        }
    }
}
