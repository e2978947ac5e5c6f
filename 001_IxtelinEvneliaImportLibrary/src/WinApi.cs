/*
 * Declares the Win32 structures and P/Invoke signatures the program calls in kernel32, user32,
 * shell32 and the diagnose module, plus one managed helper, DeleteToRecycleBin, which fills a
 * private SHFILEOPSTRUCT and calls SHFileOperation. Every structure uses sequential layout, so its
 * field order is the native field order. The CharSet on each structure and import decides whether
 * strings cross as UTF-16 or ANSI, and a structure must be paired with an import of the same
 * CharSet. Several native calls read a size field that the caller sets before the call: dmSize
 * through DEVMODE.Initialize, and cb or dwLength set to Marshal.SizeOf of the structure.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixtelin.Evnelia.ImportLibrary
{
    /// <summary>
    /// Unicode layout with fixed inline buffers of 260 and 80 chars, so Marshal.SizeOf of this
    /// struct is the cbFileInfo that GetFileInfo expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FileInfomation
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    /// <summary>
    /// GlobalMemoryStatusEx fails unless dwLength holds Marshal.SizeOf(MEMORYSTATUSEX) before the
    /// call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MEMORYSTATUSEX
    {
        public uint dwLength;
        /// <summary>
        /// Percentage of physical memory in use, 0 to 100; the ull fields below are byte counts.
        /// </summary>
        public uint dwMemoryLoad;
        public ulong ullTotalPhys;
        public ulong ullAvailPhys;
        public ulong ullTotalPageFile;
        public ulong ullAvailPageFile;
        public ulong ullTotalVirtual;
        public ulong ullAvailVirtual;
        public ulong ullAvailExtendedVirtual;
    }

    public static class WinApi
    {
        /// <summary>
        /// Passed as modeNum to EnumDisplaySettings to read the mode now in use instead of an
        /// indexed mode from the list.
        /// </summary>
        public const int ENUM_CURRENT_SETTINGS = -1;

        /// <summary>
        /// The three flags are ORed in DeleteToRecycleBin: 0x0004 | 0x0010 | 0x0040 = 0x0054, which
        /// fits the ushort fFlags.
        /// </summary>
        private const uint FOF_SILENT = 0x0004;
        private const uint FOF_NOCONFIRMATION = 0x0010;
        private const uint FOF_ALLOWUNDO = 0x0040;

        /// <summary>
        /// Filled by CreateProcess; hProcess and hThread are open handles that the caller owns and
        /// has to close.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        /// <summary>
        /// CreateProcess reads cb as the structure size, so it has to hold
        /// Marshal.SizeOf(STARTUPINFO); the string fields are marshalled as UTF-16 pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        /// <summary>
        /// Payload of a WM_COPYDATA SendMessage. lpData is marshalled as a pointer to a UTF-16
        /// copy, and cbData is the byte count the receiver reads, for example "abc" plus its
        /// terminator is (3 + 1) * 2 = 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Win32Point
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// ANSI layout, so dmDeviceName and dmFormName each take 32 bytes inline; it pairs with the
        /// ANSI EnumDisplaySettings and ChangeDisplaySettings below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public uint dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public uint dmDisplayOrientation;
            public uint dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public uint dmBitsPerPel;
            public uint dmPelsWidth;
            public uint dmPelsHeight;
            public uint dmDisplayFlags;
            public uint dmDisplayFrequency;
            public uint dmICMMethod;
            public uint dmICMIntent;
            public uint dmMediaType;
            public uint dmDitherType;
            public uint dmReserved1;
            public uint dmReserved2;
            public uint dmPanningWidth;
            public uint dmPanningHeight;

            /// <summary>
            /// Call this before EnumDisplaySettings: it fills both fixed strings with 32 NUL chars
            /// and sets dmSize, which the native side reads to tell which layout it was given.
            /// </summary>
            public void Initialize()
            {
                dmDeviceName = new string(new char[32]);
                dmFormName = new string(new char[32]);
                dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            }
        }

        /// <summary>
        /// Bit flags, so values combine, for example LANDSCAPE | LANDSCAPE_FLIPPED = 0x5.
        /// </summary>
        public enum ORIENTATION_PREFERENCE
        {
            ORIENTATION_PREFERENCE_NONE = 0x0,
            ORIENTATION_PREFERENCE_LANDSCAPE = 0x1,
            ORIENTATION_PREFERENCE_PORTRAIT = 0x2,
            ORIENTATION_PREFERENCE_LANDSCAPE_FLIPPED = 0x4,
            ORIENTATION_PREFERENCE_PORTRAIT_FLIPPED = 0x8
        }

        /// <summary>
        /// Flags filled by GetAutoRotationState: several bits can be set at once, AR_ENABLED is the
        /// absence of every bit, and -1 marks a state that was not read.
        /// </summary>
        public enum tagAR_STATE
        {
            AR_STATE_INVALID = -1,
            AR_ENABLED = 0x0,
            AR_DISABLED = 0x1,
            AR_SUPPRESSED = 0x2,
            AR_REMOTESESSION = 0x4,
            AR_MULTIMON = 0x8,
            AR_NOSENSOR = 0x10,
            AR_NOT_SUPPORTED = 0x20,
            AR_DOCKED = 0x40,
            AR_LAPTOP = 0x80
        }

        /// <summary>
        /// The bVk byte for keybd_event; a key press and its release are two separate calls.
        /// </summary>
        public enum VirtualKeyCode : byte
        {
            VK_O = 0x4F,
            LWIN = 0x5B
        }

        /// <summary>
        /// Used only by DeleteToRecycleBin; unset fields stay zero or null, so no owner window and
        /// no target path.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public FileOperationType wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CreateProcess(string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes,
            IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory,
            ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentProcessId();

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        /// <summary>
        /// The general registers at the call, for the crash report (exported by the diagnose module).
        /// </summary>
        [DllImport("Diagnose.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetRegistersInfo(ref int eax, ref int ebx, ref int ecx, ref int edx,
            ref int esi, ref int edi, ref int esp, ref int ebp);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);

        /// <summary>
        /// Both SendMessage overloads block until the target window has handled the message, and
        /// they differ only in the type of wParam.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll")]
        public static extern bool SetCursorPos(int X, int Y);

        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);

        [DllImport("user32.dll")]
        public static extern bool SetDisplayAutoRotationPreferences(ORIENTATION_PREFERENCE orientation);

        [DllImport("user32.dll")]
        public static extern bool GetAutoRotationState(ref tagAR_STATE pState);

        /// <summary>
        /// deviceName null selects the current display; devMode has to be initialized first (see
        /// DEVMODE.Initialize).
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        /// <summary>
        /// Returns a status code instead of a bool; 0 means the change succeeded.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int ChangeDisplaySettings(ref DEVMODE devMode, int flags);

        /// <summary>
        /// cbFileInfo should be Marshal.SizeOf(FileInfomation); what the returned IntPtr means
        /// depends on uFlags.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHGetFileInfo")]
        public static extern IntPtr GetFileInfo(string pszPath, uint dwFileAttributes, ref FileInfomation psfi, int cbFileInfo, int uFlags);

        [DllImport("shell32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        /// <summary>
        /// Returns 0 on success; any other value is an error code.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        /// <summary>
        /// Moves a file or folder to the recycle bin without asking.
        /// </summary>
        public static bool DeleteToRecycleBin(string path)
        {
            // pFrom is a list of names that ends with an empty name, so the path is followed by
            // NULs that close both the name and the list; here the list holds only this one path.
            var fileOp = new SHFILEOPSTRUCT
            {
                wFunc = FileOperationType.FO_DELETE,
                pFrom = path + "\0\0",
                fFlags = (ushort)(FOF_ALLOWUNDO | FOF_NOCONFIRMATION | FOF_SILENT)
            };
            // A nonzero result or a cancelled operation gives false; no exception is thrown.
            return SHFileOperation(ref fileOp) == 0 && !fileOp.fAnyOperationsAborted;
        }
    }
}
