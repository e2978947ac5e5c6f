/*
 * Runs a rundll32.exe command through the Win32 ShellExecute function, imported from shell32.dll,
 * to clear cookies without showing a window.
 */
using System.Runtime.InteropServices;
using System;

namespace Ixtelin.CloudDrive.Helpers
{
    /// <summary>
    /// WebBrowser_Cookies Helper
    /// </summary>
    public static class CookieHelper
    {
        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation,
                 string lpFile, string lpParameters,
                 string lpDirectory, ShowCommands nShowCmd);

        /// <summary>
        /// 刪除所有的Cookies
        /// </summary>
        public static void ClearCookies()
        {
            // ShellExecute returns once rundll32 is launched, so clearing may still be running
            // when this method returns.
            ShellExecute(IntPtr.Zero, "open", "rundll32.exe", " InetCpl.cpl,ClearMyTracksByProcess 2", "", ShowCommands.SW_HIDE);
        }
    }
}
