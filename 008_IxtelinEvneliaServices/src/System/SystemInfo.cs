/*
 * Reports the running Windows version as an OSVersion value and whether a usable touch digitizer
 * is present, both worked out again on each read from Environment.OSVersion and, for touch, the
 * user32 GetSystemMetrics call.
 */
using System;
using System.Runtime.InteropServices;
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
                // Any major version of 10 or above maps to Win10.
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
                        // 6.0 is Vista, 6.1 Win7, 6.2 Win8, and 6.3 or any higher minor is
                        // WindowBlue.
                        default: return OSVersion.WindowBlue;
                    }
                }
                if (version.Major == 5)
                {
                    switch (version.Minor)
                    {
                        case 0: return OSVersion.Windows2000;
                        case 1: return OSVersion.XP;
                        // 5.2 and higher minors map to Windows2003; majors below 5 and from 7 to 9
                        // fall through to None.
                        default: return OSVersion.Windows2003;
                    }
                }
                return OSVersion.None;
            }
        }

        /// <summary>
        /// Whether the machine has a ready touch digitizer (GetSystemMetrics(SM_DIGITIZER))
        /// </summary>
        public static bool IsSupportTouch
        {
            get
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    return false;
                }
                int digitizer = GetSystemMetrics(SM_DIGITIZER);
                // Both the ready bit and a touch bit must be set: 0x81 gives true, while 0x01 (not
                // ready) or 0x80 (ready, no touch kind) gives false.
                return (digitizer & NID_READY) != 0 && (digitizer & (NID_INTEGRATED_TOUCH | NID_EXTERNAL_TOUCH)) != 0;
            }
        }

        private const int SM_DIGITIZER = 94;
        private const int NID_INTEGRATED_TOUCH = 0x01;
        private const int NID_EXTERNAL_TOUCH = 0x02;
        private const int NID_READY = 0x80;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);
    }
}
