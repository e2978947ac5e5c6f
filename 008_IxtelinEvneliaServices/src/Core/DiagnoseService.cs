/*
 * Wraps a DiagnoseController and turns its callbacks into .NET events. Initialization registers
 * the crash and progress callbacks and throws if it fails. The item-report callback is handed over
 * only when StartDiagnose runs. Each reported item becomes a DiagnoseItem raised through
 * ReportDiagnosedItem, and progress is raised through DiagnoseProgressChanged.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.Core
{
    public class DiagnoseService : NativeSDKService, IDiagnoseService
    {
        private readonly DiagnoseController _diagnoseController;
        /// <summary>
        /// Both callbacks are kept in fields so the delegates given to the controller stay
        /// reachable while the service lives.
        /// </summary>
        private readonly ProgressChangedCallback _progressChangedCallback;
        private readonly ReportDiagnoseItemCallback _reportDiagnoseItemCallback;

        public event EventHandler<ReportDiagnosedItemEventArgs> ReportDiagnosedItem;

        public event EventHandler<DiagnoseProgressChangedEventArgs> DiagnoseProgressChanged;

        public DiagnoseService()
        {
            _progressChangedCallback = OnProgressChanged;
            _reportDiagnoseItemCallback = OnReportDiagnoseItem;
            _diagnoseController = new DiagnoseController();
            var state = _diagnoseController.InitModule(_nativeDllCrashedCallback, _progressChangedCallback);
            if (GetOperateState(state) != OperateResult.Success)
            {
                throw new ArgumentException("Init diagnose module failed.");
            }
        }

        public OperateResult StartDiagnose()
        {
            return GetOperateState(_diagnoseController.StartDiagnose(_reportDiagnoseItemCallback));
        }

        /// <summary>
        /// Runs the blocking start on a separate task and yields the same OperateResult.
        /// </summary>
        public Task<OperateResult> StartDiagnoseAsync()
        {
            return Task.Factory.StartNew(() => StartDiagnose());
        }

        public OperateResult StopDiagnose()
        {
            return GetOperateState(_diagnoseController.StopDiagnose());
        }

        public override void FreeModule()
        {
            _diagnoseController.FreeModule();
        }

        private void OnProgressChanged(int progress)
        {
            var handler = DiagnoseProgressChanged;
            if (handler != null)
            {
                handler(this, new DiagnoseProgressChangedEventArgs(progress));
            }
        }

        /// <summary>
        /// Items arrive one call at a time. The four strings are copied into a DiagnoseItem
        /// unchanged, and no item is built when no handler is attached.
        /// </summary>
        private void OnReportDiagnoseItem(string id, string langCode, string value, string parentID)
        {
            var handler = ReportDiagnosedItem;
            if (handler != null)
            {
                handler(this, new ReportDiagnosedItemEventArgs(new DiagnoseItem
                {
                    ID = id,
                    LangCode = langCode,
                    Value = value,
                    ParentID = parentID
                }));
            }
        }
    }
}
