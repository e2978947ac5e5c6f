/*
 * Fills Devices from VRService.Default.UserDevices, sorted by name and wrapped as owned, when the
 * view loads and again whenever the add-devices window closes. Removal deletes the device on the
 * server first, then from the service's local list, then from Devices. A busy flag keeps removals
 * to one at a time.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.VR;
    using Ixtelin.WPF.Library.MVVM;
    using Ixtelin.WPF.Library.MVVM.Command;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>The user's VR devices: listed from the VR service, removed on the store, more added through VMAllDevices.</summary>
    public class VMMyDevices : BaseViewModel
    {
        private FrameworkElement _view;

        public const string DevicesPropertyName = "Devices";
        private readonly ObservableCollection<DeviceViewModel> _devices = new ObservableCollection<DeviceViewModel>();
        public ObservableCollection<DeviceViewModel> Devices
        {
            get
            {
                return _devices;
            }
        }

        #region Remove device

        RelayCommand<DeviceViewModel> _removeDeviceCommand;
        public ICommand RemoveDeviceCommand
        {
            get
            {
                return _removeDeviceCommand ??
                    (_removeDeviceCommand = new RelayCommand<DeviceViewModel>(RemoveDevice, CanRemoveDevice));
            }
        }

        /// <summary>
        /// Set across the await in RemoveDevice, so a second removal cannot start while one is in
        /// flight.
        /// </summary>
        bool _removeDeviceBussy = false;
        private async void RemoveDevice(DeviceViewModel d)
        {
            if (_removeDeviceBussy)
            {
                return;
            }

            _removeDeviceBussy = true;
            var service = VRService.Default;
            try
            {
                using (var client = service.GetClient())
                {
                    // The server call comes first: if it throws, the service's list and Devices
                    // are left untouched and the error is only logged.
                    await client.DeleteUserDeviceAsync(d.Device.ID);
                }
                service.RemoveUserDevice(d.Device.ID);
                d.Owned = false;
                _devices.Remove(d);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [MyDevices] Remove device failed: {0}", ex));
            }
            finally
            {
                _removeDeviceBussy = false;
                // The flag is cleared on success and failure alike, and CanExecute is re-queried
                // so the command is enabled again.
                _removeDeviceCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanRemoveDevice(DeviceViewModel d)
        {
            // A null argument keeps the command disabled.
            return d != null && !_removeDeviceBussy;
        }

        #endregion

        #region Add devices

        RelayCommand _addDevicesCommand;
        public ICommand AddDevicesCommand
        {
            get
            {
                return _addDevicesCommand ?? (_addDevicesCommand = new RelayCommand(AddDevices));
            }
        }

        private void AddDevices()
        {
            // When ShowOfflineMessage returns true, the add-devices window is not opened.
            if (VRViewModelHelper.ShowOfflineMessage())
            {
                return;
            }
            // Refresh is passed as onClosed, so the list is rebuilt from the service once that
            // window closes.
            ViewModelLocator.MainWindowVM.ShowModalWindow(new VMAllDevices(), true, Refresh);
        }

        #endregion

        public void Refresh()
        {
            // The list is rebuilt in full rather than merged, so devices removed from or added to
            // the service show up here.
            _devices.Clear();
            foreach (var device in VRService.Default.UserDevices.OrderBy(p => p.Name))
            {
                _devices.Add(new DeviceViewModel(device, true));
            }
        }

        public void ViewLoad(FrameworkElement view)
        {
            _view = view;
            Refresh();
        }

        public void ViewUnload()
        {
            _view = null;
        }
    }
}
