/*
 * Declares stdcall P/Invoke entry points into Defrag.dll, with strings marshaled as UTF-16, plus a
 * managed layout of the Win32 SHELLEXECUTEINFO structure. The imports are internal, so only this
 * assembly calls them, and each one returns a raw int code.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Ixtelin.Evnelia.ImportLibrary
{
    /// <summary>
    /// A C# struct is laid out sequentially by default, so this field order must match the Win32
    /// structure exactly, and Win32 expects cbSize to hold the structure's size. The string fields
    /// marshal as ANSI (LPStr), even though the imports below use Unicode.
    /// </summary>
    public struct SHELLEXECUTEINFO
    {
        public int cbSize;
        public uint fMask;
        public IntPtr hwnd;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpVerb;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpFile;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpParameters;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpDirectory;
        public int nShow;
        public IntPtr hInstApp;
        public IntPtr lpIDList;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpClass;
        public IntPtr hkeyClass;
        public uint dwHotKey;
        public IntPtr hIcon;
        public IntPtr hProcess;
    }

    public static class DefragLibrary
    {
        /// <summary>
        /// Both callback delegates are handed to native code, so the caller must keep them
        /// referenced for as long as the module may invoke them, or the garbage collector can
        /// reclaim them.
        /// </summary>
        [DllImport(@"Defrag.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int InitModule(string configFilePath, NativeDllCrashedCallback crashedCallBack, ProgressChangedCallback defragProgressCallback);
        [DllImport(@"Defrag.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FreeModule();

        [DllImport(@"Defrag.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int AddDefragItem(string intputXml);
        [DllImport(@"Defrag.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int DeleteDefragItem(string defragTarget);

        /// <summary>
        /// The caller allocates the StringBuilder and passes its size by reference, so the native
        /// side can read the size and change the value the caller sees.
        /// </summary>
        [DllImport(@"Defrag.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetDefragData(StringBuilder outputXml, ref int bufferSize);

        [DllImport(@"Defrag.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int StartDefrag(string defragTarget, StringBuilder outputXml, ref int bufferSize);
        [DllImport(@"Defrag.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int StopDefrag();

        [DllImport(@"Defrag.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int CheckIsSSDDevice(string defragPath);
    }
}
