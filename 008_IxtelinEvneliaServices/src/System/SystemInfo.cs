using System;
using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Evnelia.Services.System
{
    /// <summary>
    /// 当前操作系统信息
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// 当前Windows版本，非Windows系统为 None
        /// </summary>
        public static OSVersion SystemVersion
        {
            get
            {
                var os = Environment.OSVersion;
                if (os.Platform != PlatformID.Win32NT)
                {
                    return OSVersion.None;
                }
                var version = os.Version;
                if (version.Major >= 10)
                {
                    return OSVersion.Win10;
                }
                if (version.Major == 6)
                {
                    switch (version.Minor)
                    {
                        case 0: return OSVersion.Vista;
                        case 1: return OSVersion.Win7;
                        case 2: return OSVersion.Win8;
                        default: return OSVersion.WindowBlue;
                    }
                }
                if (version.Major == 5)
                {
                    switch (version.Minor)
                    {
                        case 0: return OSVersion.Windows2000;
                        case 1: return OSVersion.XP;
                        default: return OSVersion.Windows2003;
                    }
                }
                return OSVersion.None;
            }
        }
    }
}
