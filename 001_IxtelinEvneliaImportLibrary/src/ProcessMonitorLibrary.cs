/*
 * Declares internal stdcall imports from ProcessMonitor.dll that take callback delegates and
 * return int codes.
 */
using System.Runtime.InteropServices;

namespace Ixtelin.Evnelia.ImportLibrary
{
    internal static class ProcessMonitorLibrary
    {
        [DllImport(@"ProcessMonitor.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int InitModule(NativeDllCrashedCallback callBack);

        /// <summary>
        /// Both delegates passed to this module go to native code, so they must stay referenced for
        /// as long as it can invoke them.
        /// </summary>
        [DllImport(@"ProcessMonitor.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int Start(ProcessStateChangedCallback callBack);

        [DllImport(@"ProcessMonitor.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int Stop();
    }
}
