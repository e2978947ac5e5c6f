/*
 * Forwards the diagnose module's calls to DiagnoseLibrary and converts each integer status to a
 * NativeOperateResult. InitModule registers a crash callback and a progress callback.
 * StartDiagnose hands over a callback for reported items, while StopDiagnose and FreeModule
 * forward with no arguments.
 */
namespace Ixtelin.Evnelia.ImportLibrary
{
    public class DiagnoseController
	{
        #region Public Methods

        /// <summary>
        /// Init diagnose module.
        /// </summary>
        public NativeOperateResult InitModule(NativeDllCrashedCallback crashedCallBack, ProgressChangedCallback progressChangedCallback)
        {
            return UtilityHelper.ConvertToStatusCode(DiagnoseLibrary.InitModule(crashedCallBack, progressChangedCallback));
        }

        /// <summary>
        /// Free diagnose module.
        /// </summary>
        public NativeOperateResult FreeModule()
        {
            return UtilityHelper.ConvertToStatusCode(DiagnoseLibrary.FreeModule());
        }

        /// <summary>
        /// Start diagnose.
        /// </summary>
        public NativeOperateResult StartDiagnose(ReportDiagnoseItemCallback reportDiagnoseItemCallback)
        {
            // Items arrive only through the callback, and this method returns only the status of
            // starting.
            return UtilityHelper.ConvertToStatusCode(DiagnoseLibrary.StartDiagnose(reportDiagnoseItemCallback));
        }

        /// <summary>
        /// Stop diagnose.
        /// </summary>
        public NativeOperateResult StopDiagnose()
        {
            return UtilityHelper.ConvertToStatusCode(DiagnoseLibrary.StopDiagnose());
        }

        #endregion Public Methods
    }
}
