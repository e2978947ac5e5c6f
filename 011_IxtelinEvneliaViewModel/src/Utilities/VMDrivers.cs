/*
 * Lists the drivers that the driver service reports as updatable and opens a chosen driver's
 * download address. A scan starts as soon as the view model is built and can be repeated with
 * RescanCommand. Each finished scan replaces the whole list on the dispatcher, and IsScanning
 * blocks a second scan while one is running.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Windows.Input;
    using Model.Core;
    using Model.Games;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.Core;
    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.WPF.Library.MVVM.Messaging;
    using Ixtelin.WPF.Library.MVVM.Threading;

    /// <summary>
    /// 扫描可更新的驱动，打开驱动的下载地址
    /// </summary>
    public class VMDrivers : SlideBaseViewModel
    {
        private readonly IDriverService _driverService;
        private RelayCommand _rescanCommand;
        private RelayCommand<DriverItem> _downloadCommand;
        private bool _isScanning;

        public VMDrivers(IDriverService driverService)
        {
            this.Index = 4;
            _driverService = driverService;
            _driverService.NativeDllCrashed += (s, e) => this.MessengerInstance.Send(new NotificationMessage<NativeDllCrashMessage>(new NativeDllCrashMessage(e.LogFilePath)));
            this.Drivers = new ObservableCollection<DriverItem>();
            // This runs before RescanCommand has been created, which is why the IsScanning setter
            // uses ?. on the command.
            this.Rescan();
        }

        public ObservableCollection<DriverItem> Drivers { get; private set; }

        public bool IsScanning
        {
            get { return _isScanning; }
            private set
            {
                if (_isScanning != value)
                {
                    _isScanning = value;
                    this.RaisePropertyChanged("IsScanning");
                    _rescanCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand RescanCommand
        {
            get { return _rescanCommand ?? (_rescanCommand = new RelayCommand(this.Rescan, () => !this.IsScanning)); }
        }

        /// <summary>
        /// The scan returns a pair of status and list. Because the list is cleared first, a failed
        /// status or a null list leaves it empty. An exception from the scan itself leaves the
        /// previous list in place, because the clear never runs.
        /// </summary>
        private async void Rescan()
        {
            this.IsScanning = true;
            try
            {
                var result = await _driverService.ScanDriversAsync();
                await DispatcherHelper.InvokeAsync(() =>
                {
                    this.Drivers.Clear();
                    if (result.Item1 == OperateResult.Success && result.Item2 != null)
                    {
                        foreach (var driver in result.Item2)
                        {
                            this.Drivers.Add(driver);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMDrivers] Rescan failed.\r\n{0}", ex));
            }
            finally
            {
                this.IsScanning = false;
            }
        }

        public ICommand DownloadCommand
        {
            // CanExecute rejects a null item or an empty URL, so Process.Start only ever gets a
            // non-empty string.
            get { return _downloadCommand ?? (_downloadCommand = new RelayCommand<DriverItem>(d => Process.Start(d.DownloadURL), d => d != null && !string.IsNullOrEmpty(d.DownloadURL))); }
        }
    }
}
