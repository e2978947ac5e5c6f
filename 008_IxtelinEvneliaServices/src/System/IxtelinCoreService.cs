/*
 * Finds an installed external executable through its registry uninstall entry, starts it when
 * needed, and sends it a list of game work paths through a WM_COPYDATA message. The constructor
 * resolves the executable path once and stores it in _ixtelinCoreFullPath, which Installed,
 * IsRunning and RunIxtelinCore all read. A window handle is looked up by title at construction and
 * again after a launch. SetMonitorGames needs a running process and a live window, so it starts
 * the process and polls for the window before sending.
 */
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.WPF.Library;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.System
{
    public sealed class IxtelinCoreService : Singleton<IxtelinCoreService>
    {
        /// <summary>
        /// Windows message number for WM_COPYDATA, which passes a block of data to another
        /// process's window.
        /// </summary>
        private readonly int WM_COPYDATA = 0x4A;

        /// <summary>
        /// Stays null only until the constructor runs, which sets it to the built path or to empty.
        /// </summary>
        private string _ixtelinCoreFullPath = null;

        /// <summary>
        /// Zero when no window with that title was found, so callers check it with IsWindow before
        /// use.
        /// </summary>
        private IntPtr _hWnd;

        public bool Installed
        {
            get
            {
                if(!string.IsNullOrEmpty(this._ixtelinCoreFullPath))
                {
                    return true;
                }
                return false;
            }
        }

        public string IxtelinCoreFullPath
        {
            get
            {
                return this._ixtelinCoreFullPath;
            }
        }

        /// <summary>
        /// Each read enumerates processes again, so the result is not cached.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return this.CheckIxtelinCoreIsRunning();
            }
        }

        private IxtelinCoreService()
        {
            this.CheckIxtelinCoreInstalled();

            // Get the identifier for window with title "RzOvlMsgWin"
            if (this.Installed)
            {
                this._hWnd = WinApi.FindWindow(null, "RzOvlMsgWin");
            }
        }

        /// <summary>
        /// 執行 IxtelinCore。
        /// </summary>
        public async Task RunIxtelinCore()
        {
            // Create a new process to run IxtelinCore.
            if (this.Installed)
            {
                try
                {
                    // Disposing the Process object releases only this side's handle, and the
                    // started program keeps running.
                    using (Process core = new Process())
                    {
                        core.StartInfo.FileName = this.IxtelinCoreFullPath;
                        core.StartInfo.Arguments = "/VKeyApplet";
                        core.Start();
                    }
                    // Get the identifier for window with title "RzOvlMsgWin"
                    int count = 0;
                    // Makes up to 11 lookups with 10 waits of 300 ms between them, about 3 seconds
                    // in all. It logs and stops on count 10 even if the handle is still not a
                    // window.
                    do
                    {
                        this._hWnd = WinApi.FindWindow(null, "RzOvlMsgWin");
                        if(WinApi.IsWindow(this._hWnd) || count == 10)
                        {
                            UtilityHelper.PrintLog("FindWindow:" + this._hWnd.ToString(), ConsoleColor.Yellow, true);
                            break;
                        }
                        count++;
                        await Task.Delay(300);
                    }
                    while (true);
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// 檢查 Ixtelin Core 是否安裝
        /// </summary>
        private void CheckIxtelinCoreInstalled()
        {
            try
            {
                using (var rootKey = Microsoft.Win32.Registry.LocalMachine)
                {
                    var subKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Ixtelin Core";
                    using (var subKey = rootKey.OpenSubKey(subKeyName))
                    {
                        if (subKey != null)
                        {
                            // If InstallLocation is missing, ToString on null throws, and the
                            // catch leaves the path empty.
                            var installLocation = subKey.GetValue("InstallLocation").ToString();
                            // Trailing backslashes are trimmed so the join gives one separator,
                            // e.g. "C:\Apps\Core\" becomes "C:\Apps\Core\IxtelinCore.exe".
                            this._ixtelinCoreFullPath = string.Format(@"{0}\IxtelinCore.exe", installLocation.TrimEnd('\\'));
                        }
                        else
                        {
                            this._ixtelinCoreFullPath = string.Empty;
                        }
                    }
                }
            }
            catch
            {
                this._ixtelinCoreFullPath = string.Empty;
            }
        }

        public async Task SetMonitorGames(IEnumerable<Game> games)
        {
            try
            {
                if (!this.IsRunning)
                {
                    await this.RunIxtelinCore();
                }

                // Reached even if the launch failed, in which case the handle is not a window and
                // only a log line is written.
                if (WinApi.IsWindow(this._hWnd))
                {
                    StringBuilder sb = new StringBuilder();

                    // Each path ends in NUL and a final NUL closes the list, e.g. paths A and B
                    // give "A\0B\0\0".
                    games.ToList().ForEach(g => sb.Append(g.WorkPath + "\0"));

                    string workPaths = sb.Append("\0").ToString();

                    WinApi.COPYDATASTRUCT cds = new WinApi.COPYDATASTRUCT();
                    cds.dwData = (IntPtr)2;
                    // Two bytes per UTF-16 char, so "A\0B\0\0" of length 5 gives 10 bytes.
                    cds.cbData = workPaths.Length * 2;
                    cds.lpData = workPaths;

                    UtilityHelper.PrintLog("Ixtelin core set monitor games: \r\n" + workPaths, null, false);
                    int send = WinApi.SendMessage(this._hWnd, WM_COPYDATA, IntPtr.Zero, ref cds);
                    int er = Marshal.GetLastWin32Error();
                    UtilityHelper.PrintLog(string.Format("SendMessage To IxtelinCore Result:{0} ,Error: {1}", send.ToString(), er.ToString()), ConsoleColor.Red, false);
                }
                else
                {
                    UtilityHelper.PrintLog("Did not found Ixtelin core window[RzOvlMsgWin].", null, true);
                }
            }
            catch
            {

            }

        }

        private bool CheckIxtelinCoreIsRunning()
        {
            Process[] processes = Process.GetProcessesByName("IxtelinCore");
            try
            {
                foreach (var p in processes)
                {
                    // Matches on full path ignoring case, so a same-named process from another
                    // folder does not count. If MainModule throws, the exception leaves after the
                    // finally block.
                    if (string.Equals(p.MainModule.FileName, this.IxtelinCoreFullPath, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }
            finally
            {
                // Disposes every returned process, including after an early return.
                foreach (var p in processes)
                {
                    p.Dispose();
                }
            }
        }

    }
}
