using System.Runtime.InteropServices;

namespace Ixtelin.Evnelia.ImportLibrary
{
    /// <summary>
    /// A native module crashed and wrote its log to the given file.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void NativeDllCrashedCallback(string logFilePath);

    /// <summary>
    /// Progress of a native operation (0-100).
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void ProgressChangedCallback(int progress);

    /// <summary>
    /// Boost progress, in the order of BoostProgressChangedEventArgs' constructor.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void BoostProgressChangedCallback(int mainProgress, int currentFreedRAM, int currentOptimizedProcessesCount,
        int totalOptimizedProcessesCount, int currentSuspendedProcessesCount, int totalSuspendedProcessesCount);

    /// <summary>
    /// One diagnosed item of the ID/ParentID tree.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void ReportDiagnoseItemCallback(string id, string langCode, string value, string parentId);

    /// <summary>
    /// A process started (startup 1) or ended (startup 0).
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void ProcessStateChangedCallback(int processId, string processPath, int startup);
}
