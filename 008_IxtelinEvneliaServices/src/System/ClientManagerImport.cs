/*
 * Exposes functions of the native library PWM.dll to managed code through P/Invoke. Every import
 * uses the stdcall convention and marshals strings as null-terminated UTF-16 (LPWStr). Most
 * imports return an int status from the native side, which this class passes back without
 * interpreting. For the login-info query, text comes back through caller-allocated StringBuilder
 * buffers.
 */
using System.Text;
using Ixtelin.WPF.Library.MVVM;
using System.Runtime.InteropServices;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.Services.System
{
    public static class ClientManagerImport
    {
        private const string DllPath = "PWM.dll";

        /// <summary>
        /// EntryPoint binds the managed name to the native export name, so renaming the C# method
        /// is safe but the EntryPoint string must match the export. This import is void, so there
        /// is no result to check.
        /// </summary>
        [DllImport("PWM.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode,
       EntryPoint = "InitializeEx")]
        public static extern void SdkInitializeEx([MarshalAs(UnmanagedType.LPWStr)] string passwordFile, [MarshalAs(UnmanagedType.LPWStr)] string configFile);

        [DllImport("PWM.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode,
       EntryPoint = "SetRGBUserNameEx")]
        public static extern int SetRGBUserNameEx([MarshalAs(UnmanagedType.LPWStr)] string kelName);

        [DllImport("PWM.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode,
         EntryPoint = "SetLoginInfoEx")]
        public static extern int SetLoginInfoEx([MarshalAs(UnmanagedType.LPWStr)] string account, [MarshalAs(UnmanagedType.LPWStr)] string password, [MarshalAs(UnmanagedType.LPWStr)] string type);

        /// <summary>
        /// The native side writes into account and password. Each StringBuilder must be created
        /// with enough capacity beforehand, because the marshaler only copies back as many
        /// characters as the buffer can hold.
        /// </summary>
        [DllImport("PWM.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode,
         EntryPoint = "GetLoginInfoEx")]
        public static extern int SdkGetLoginInfoEx(StringBuilder account,
            StringBuilder password, [MarshalAs(UnmanagedType.LPWStr)] string type);

        [DllImport("PWM.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode,
         EntryPoint = "AddFilterLoginTypeEx")]
        public static extern int AddFilterLoginTypeEx([MarshalAs(UnmanagedType.LPWStr)] string type);

        [DllImport("PWM.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode,
         EntryPoint = "DelFilterLoginTypeEx")]
        public static extern int DelFilterLoginTypeEx([MarshalAs(UnmanagedType.LPWStr)] string type);

        /// <summary>
        /// A bool return is marshaled by default as a 4-byte Win32 BOOL, so the native export is
        /// expected to return a 32-bit value.
        /// </summary>
        [DllImport("PWM.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode,
         EntryPoint = "GetFilterLoginTypeEx")]
        public static extern bool GetFilterLoginTypeEx([MarshalAs(UnmanagedType.LPWStr)] string type);

        [DllImport("PWM.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode,
          EntryPoint = "StartServiceEx")]
        public static extern int StartServiceEx();

        [DllImport("PWM.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode,
         EntryPoint = "StopServiceEx")]
        public static extern int StopServiceEx();
    }
}
