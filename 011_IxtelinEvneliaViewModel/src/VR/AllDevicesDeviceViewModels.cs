/*
 * Pages through the service's device list for an incremental-loading collection, filtered by a
 * search key. Each load asks the client for `count` devices starting at the running offset. It
 * then drops devices that are already in this collection or already among the user's devices, so a
 * load can return fewer items than requested. The offset advances by the raw page size, and
 * OnReset sets it back to zero so the next load starts from the first page again.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.VR;
    using Ixtelin.Evnelia.Toolkit.Controls;
    using Ixtelin.VR;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class AllDevicesDeviceViewModels : IncrementalLoadingSource<DeviceViewModel>
    {
        public const string KeyPropertyName = "Key";
        /// <summary>
        /// A null key is sent as an empty string in the request. VMAllDevices applies a new key by
        /// resetting and reloading the list.
        /// </summary>
        private string _key = null;
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                if (_key == value)
                {
                    return;
                }
                _key = value;
                NotifyOfPropertyChange(KeyPropertyName);
            }
        }

        public AllDevicesDeviceViewModels()
        { }

        protected override async Task<IList<DeviceViewModel>> LoadMoreItemsOverrideAsync(CancellationToken c, int count)
        {
            DevicesPage page;
            try
            {
                using (var client = VRService.Default.GetClient())
                {
                    // The empty int array is passed as-is with every request, and the offset is
                    // read before the call.
                    page = await client.GetDevicesAsync(new int[0], _offset, count, _key ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[All Devices] Load more items failed: {0}", ex));
                // The failure is logged first and then rethrown, so a failed load reaches the
                // caller and the offset is left where it was.
                throw ex;
            }

            var devices = page.Devices ?? new List<Device>();
            // Advancing by the unfiltered count keeps the offset in step with the server's paging.
            // For example, 20 devices returned with 3 skipped still move the offset by 20.
            _offset += devices.Count;
            var userDevices = VRService.Default.UserDevices;

            var models = new List<DeviceViewModel>();
            foreach (var device in devices)
            {
                if (false == this.Any(p => p.Device.ID == device.ID)
                    && false == userDevices.Any(p => p.ID == device.ID))
                {
                    models.Add(new DeviceViewModel(device, false));
                }
            }

            // Example: a total of 45 read in pages of 20 moves the offset to 20, 40 and then 45,
            // and the third load sets this to false.
            _hasMoreItems = _offset < page.Total;

            return models;
        }

        protected override void OnReset()
        {
            base.OnReset();
            _hasMoreItems = true;
            _offset = 0;
        }

        private int _offset = 0;
        private bool _hasMoreItems = true;
        protected override bool HasMoreItemsOverride()
        {
            return _hasMoreItems;
        }
    }
}
