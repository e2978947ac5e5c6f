/*
 * Runs a hardware and system-component diagnosis through the injected service and shows each
 * finding as it arrives. The constructor wires three service events. Each reported item is
 * appended to DiagnoseItems on the dispatcher, progress values go straight into Progress, and a
 * native DLL crash is forwarded to the messenger with its log path. Analysis resets the list and
 * the progress and keeps IsDiagnosing true for the whole awaited run. It clears the flag in every
 * outcome, and that switch decides which of the two commands is enabled.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Model.Core;
    using Model.Games;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.Core;
    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.WPF.Library.MVVM.Messaging;
    using Ixtelin.WPF.Library.MVVM.Threading;

    /// <summary>
    /// 诊断硬件与系统组件，逐项报告结果
    /// </summary>
    public class VMDiagnose : SlideBaseViewModel
    {
        private readonly IDiagnoseService _diagnoseService;
        private RelayCommand _analysisCommand;
        private RelayCommand _stopCommand;
        private bool _isDiagnosing;
        private int _progress;

        public VMDiagnose(IDiagnoseService diagnoseService)
        {
            this.Index = 1;
            _diagnoseService = diagnoseService;
            _diagnoseService.ReportDiagnosedItem += this.DiagnoseService_ReportDiagnosedItem;
            _diagnoseService.DiagnoseProgressChanged += (s, e) => this.Progress = e.Progress;
            _diagnoseService.NativeDllCrashed += (s, e) => this.MessengerInstance.Send(new NotificationMessage<NativeDllCrashMessage>(new NativeDllCrashMessage(e.LogFilePath)));
            this.DiagnoseItems = new ObservableCollection<DiagnoseItem>();
        }

        /// <summary>
        /// 诊断结果增加时通知视图（滚动到底部）
        /// </summary>
        public Action DiagnoseResultChangedAction { get; set; }

        public ObservableCollection<DiagnoseItem> DiagnoseItems { get; private set; }

        public bool IsDiagnosing
        {
            get { return _isDiagnosing; }
            private set
            {
                // Notifications fire only on a real change. The ?. calls cover a command that has
                // not been created yet because nobody has read its property.
                if (_isDiagnosing != value)
                {
                    _isDiagnosing = value;
                    this.RaisePropertyChanged("IsDiagnosing");
                    _analysisCommand?.RaiseCanExecuteChanged();
                    _stopCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        public int Progress
        {
            get { return _progress; }
            private set
            {
                if (_progress != value)
                {
                    _progress = value;
                    this.RaisePropertyChanged("Progress");
                }
            }
        }

        public ICommand AnalysisCommand
        {
            get { return _analysisCommand ?? (_analysisCommand = new RelayCommand(this.Analysis, () => !this.IsDiagnosing)); }
        }

        /// <summary>
        /// This is async void, so every failure must be caught here. A non-success result is only
        /// logged, and the list keeps the items reported before it.
        /// </summary>
        private async void Analysis()
        {
            // The list is cleared before the flag is set so that results of an earlier run never
            // mix with the new one.
            this.DiagnoseItems.Clear();
            this.Progress = 0;
            this.IsDiagnosing = true;
            try
            {
                var result = await _diagnoseService.StartDiagnoseAsync();
                if (result != OperateResult.Success)
                {
                    UtilityHelper.PrintLog(string.Format("[VMDiagnose] StartDiagnose failed: {0}", result));
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMDiagnose] Analysis failed.\r\n{0}", ex));
            }
            finally
            {
                this.IsDiagnosing = false;
            }
        }

        public ICommand StopCommand
        {
            // This only requests the stop. IsDiagnosing goes false when the awaited
            // StartDiagnoseAsync in Analysis returns.
            get { return _stopCommand ?? (_stopCommand = new RelayCommand(() => _diagnoseService.StopDiagnose(), () => this.IsDiagnosing)); }
        }

        private void DiagnoseService_ReportDiagnosedItem(object sender, ReportDiagnosedItemEventArgs e)
        {
            // The add is queued through DispatcherHelper, so the bound collection and the view's
            // scroll callback are touched through the dispatcher and not directly from the event's
            // caller.
            DispatcherHelper.InvokeAsync(() =>
            {
                this.DiagnoseItems.Add(e.Item);
                this.DiagnoseResultChangedAction?.Invoke();
            });
        }
    }
}
