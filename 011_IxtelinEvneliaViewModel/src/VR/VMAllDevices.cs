/*
 * Drives a searchable list of all devices, from which the user adds devices to their own. The
 * search key is pushed into the incremental device list. Searching, refreshing and clearing the
 * key each reset the list and make it ready to load from its first page. Adding a device posts it
 * to the service, records it among the service's user devices, marks it owned and removes it from
 * the list. The device is then reported to a detect module, and a failure in that report is logged
 * without undoing the add.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ixtelin.VR;
    using Ixtelin.VR.Commons;
    using System;
    using Ixtelin.Storage;
    using Ixtelin.Emily.Common;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.VR;
    using System.Collections.Generic;
    using Ixtelin.WPF.Library.MVVM;
    using Ixtelin.WPF.Library.MVVM.Command;
    using System.Windows;
    using System.Windows.Input;

    public class VMAllDevices : BaseViewModel
    {
        public const string SpellingSuggestionSourcePropertyName = "SpellingSuggestionSource";
        private DeviceSpellingSuggestionSource _spellingSuggestionSource;
        public DeviceSpellingSuggestionSource SpellingSuggestionSource
        {
            get
            {
                return _spellingSuggestionSource;
            }
        }

        public const string SearchKeyPropertyName = "SearchKey";
        private string _searchKey;
        public string SearchKey
        {
            get
            {
                return _searchKey;
            }
            set
            {
                if (_searchKey == value) { return; }

                _searchKey = value;
                // The list reads its key on each page load, so the value set here is what the next
                // Search or Refresh queries with.
                _devices.Key = value;
                RaisePropertyChanged(SearchKeyPropertyName);
            }
        }

        public const string DevicesPropertyName = "Devices";
        private AllDevicesDeviceViewModels _devices;
        public AllDevicesDeviceViewModels Devices
        {
            get
            {
                return _devices;
            }
        }

        public VMAllDevices()
        {
            _devices = new AllDevicesDeviceViewModels();
            // The key is still null at this point, and the list sends it as an empty string.
            _devices.ReadyToLoading();

            _spellingSuggestionSource = new DeviceSpellingSuggestionSource();
        }

        #region Add device

        RelayCommand<DeviceViewModel> _addDeviceCommand;
        public ICommand AddDeviceCommand
        {
            get
            {
                return _addDeviceCommand ??
                    (_addDeviceCommand = new RelayCommand<DeviceViewModel>(AddDevice, CanAddDevice));
            }
        }

        bool _addDeviceBussy = false;
        private async void AddDevice(DeviceViewModel d)
        {
            // Repeats CanAddDevice's busy check, so a second call while a post is in flight
            // returns at once. The flag is cleared in finally, even after a failure.
            if (_addDeviceBussy)
            {
                return;
            }

            _addDeviceBussy = true;
            var service = VRService.Default;
            try
            {
                using (var client = service.GetClient())
                {
                    await client.PostUserDeviceAsync(d.Device.ID);
                    // These steps run only after the post succeeds, so a failed post leaves the
                    // device in the list and not owned.
                    service.AddUserDevice(d.Device);
                    d.Owned = true;
                    _devices.Remove(d);
                }

                // The inner try keeps a failed detect-module report away from the outer handler;
                // by this point the device has already been added.
                try
                {
                    var dm = Services.BigData.DCSService.GetDetectModule<Model.BigData.Interfaces.IVRDetectModule>();
                    if (dm != null && d != null)
                    {
                        dm.VRDeviceAdd(d.Device);
                    }
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VR] VMAllDevices AddDevice collect bigdata failed.\r\n{0}", ex));
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [AllDevices] Add device failed: {0}", ex));
            }
            finally
            {
                _addDeviceBussy = false;
                RaiseAddDeviceCommandCanExecute();
            }
        }

        private bool CanAddDevice(DeviceViewModel d)
        {
            // A null parameter disables the command, as does an add already in progress.
            return d != null && !_addDeviceBussy;
        }

        private void RaiseAddDeviceCommandCanExecute()
        {
            if (_addDeviceCommand != null)
            {
                _addDeviceCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Search
        RelayCommand _searchCommand;
        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand ??
                    (_searchCommand = new RelayCommand(Search, CanSearch));
            }
        }

        private void Search()
        {
            Refresh();
        }

        private bool CanSearch()
        {
            // Always enabled, so a search runs even with a null or empty key.
            return true;
        }
        #endregion

        #region Refresh

        RelayCommand _refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                return _refreshCommand ??
                    (_refreshCommand = new RelayCommand(Refresh));
            }
        }

        private void Refresh()
        {
            // Reset runs OnReset, which returns the list's offset to 0 and its more-items flag to
            // true. ReadyToLoading then follows, as in the constructor. Search and ClearSearchKey
            // both go through this same path.
            _devices.Reset();
            _devices.ReadyToLoading();
        }
        #endregion

        #region ClearSearchKey

        RelayCommand _clearSearchKeyCommand;
        public ICommand ClearSearchKeyCommand
        {
            get
            {
                return _clearSearchKeyCommand ??
                    (_clearSearchKeyCommand = new RelayCommand(ClearSearchKey));
            }
        }

        private void ClearSearchKey()
        {
            // Reloads through Refresh, using whatever key the list currently holds.
            Refresh();
        }

        #endregion
    }
}
