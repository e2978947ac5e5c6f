/*
 * Builds a diagnosis record for the X264_32 component by copying its name, download type, file
 * path and version from the shared default settings, with the result flag set to false.
 */
using Ixtelin.Evnelia.Model.Properties;

namespace Ixtelin.Evnelia.Model
{
    public class X264_32Component : IComponentDiagnoseItem
    {
        public ComponentDiagnoseInfo GetInfo()
        {
            // Settings.Default is the shared settings instance, so each call reads the values
            // currently stored.
            Properties.Settings config = Properties.Settings.Default;

            ComponentDiagnoseInfo info = new ComponentDiagnoseInfo();

            info.Name = config.X264_32Name;
            info.DownloadFileType = config.X264_32DownloadType;
            info.FileDir = config.X264_32FilePath;
            info.Version = config.X264_32Version;
            info.DiagnoseResult = false;
            return info;
        }
    }
}
