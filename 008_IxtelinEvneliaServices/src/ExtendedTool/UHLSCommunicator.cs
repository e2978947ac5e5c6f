/*
 * Sends text messages to another process's window titled "UHLS" using the Windows WM_COPYDATA
 * message. The handle is looked up once when the class is first used and again before each status
 * report. The lookup before a report throws if the window is missing. SendMessage packs the string
 * into a COPYDATA structure and passes it to the window.
 */
using System;
using System.Text;
using Ixtelin.Evnelia.ImportLibrary;

namespace Ixtelin.Evnelia.Services.ExtendedTool
{
    public static class UHLSCommunicator
    {
        public const Int32 WM_COPYDATA = 0x004A;

        public static IntPtr HLSHWnd { get; private set; }

        static UHLSCommunicator()
        {
            // The static constructor does not throw, so HLSHWnd can stay IntPtr.Zero until a
            // report looks the window up again.
            HLSHWnd = WinApi.FindWindow(null, "UHLS");
        }

        private static void LocateServer()
        {
            HLSHWnd =  WinApi.FindWindow(null, "UHLS");

            if (HLSHWnd == IntPtr.Zero)
            {
                throw new Exception("Can't find HLS server. Please confirm that you have install this server successfully.");
            }
        }

        public static void SendMessage(IntPtr hWnd, String message)
        {
            var cds = new WinApi.COPYDATASTRUCT();

            cds.dwData = IntPtr.Zero;
            cds.lpData = message;
            // Byte length in the default ANSI code page plus one for the terminating null;
            // "Cortex,a,Online" gives 15 + 1 = 16.
            cds.cbData = Encoding.Default.GetBytes(message).Length + 1;

            WinApi.SendMessage(hWnd, WM_COPYDATA, 0, ref cds);
        }


        #region 汇报用户状态
        /// <summary>
        /// 汇报用户状态
        /// </summary>
        /// <param name="userAccount">用户账户</param>
        /// <param name="status">用户状态</param>
        public static void ReportUserStatus(string userAccount, UserStatus status)
        {
            // [cortex],account,state
            var message = string.Format("Cortex,{0},{1}", userAccount, status);
            // Looks the window up again on every report, so a server window created after startup
            // is found; if it is absent, nothing is sent.
            LocateServer();
            SendMessage(HLSHWnd, message);
        }

        #endregion
    }


}
