/*
 * Forwards the process monitor module's calls to ProcessMonitorLibrary and converts integer
 * statuses to NativeOperateResult. InitModule takes the crash callback, and Start registers the
 * callback for process state changes.
 */
namespace Ixtelin.Evnelia.ImportLibrary
{
    public class ProcessMonitorController
    {
        /// <summary>
        /// Init process monitor module.
        /// </summary>
        public NativeOperateResult InitModule(NativeDllCrashedCallback dllCrashedCallBack)
        {
            return UtilityHelper.ConvertToStatusCode(ProcessMonitorLibrary.InitModule(dllCrashedCallBack));
        }

        /// <summary>
        /// Start process montor.
        /// </summary>
        public NativeOperateResult Start(ProcessStateChangedCallback processStateChangedCallBack)
        {
            // The callback is passed through as given, and the return value is only the status of
            // starting.
            return UtilityHelper.ConvertToStatusCode(ProcessMonitorLibrary.Start(processStateChangedCallBack));
        }

        /// <summary>
        /// Stop process montor.
        /// </summary>
        public NativeOperateResult Stop()
        {
            return UtilityHelper.ConvertToStatusCode(ProcessMonitorLibrary.Stop());
        }
    }
}
