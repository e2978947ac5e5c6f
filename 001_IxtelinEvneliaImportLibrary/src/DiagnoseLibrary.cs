/*
 * Declares internal stdcall imports from Diagnose.dll that take callback delegates and return int
 * codes.
 */
using System.Runtime.InteropServices;

namespace Ixtelin.Evnelia.ImportLibrary
{
    public static class DiagnoseLibrary
    {
        [DllImport(@"Diagnose.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int InitModule(NativeDllCrashedCallback dllCrashedCallback, ProgressChangedCallback progressChangedCallback);

        [DllImport(@"Diagnose.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FreeModule();

        /// <summary>
        /// This delegate also goes to native code and must stay referenced while diagnosis can
        /// still report through it.
        /// </summary>
        [DllImport(@"Diagnose.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int StartDiagnose(ReportDiagnoseItemCallback callback);

        [DllImport(@"Diagnose.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int StopDiagnose();
    }
}
