/*
 * Records user actions in the VR store area as in-memory records and writes them to Avro files.
 * Each public action method appends one timestamped record to its own list and then calls the base
 * class's TrySerializeAvroDataToFileAync. SerializeAvroDataToFileAync writes every non-empty list
 * to its own file under the base Directory, using the base dcsService and DCSService.Metas.
 * Product and device fields are copied through null-conditional access, so a null argument still
 * yields a record, with null names.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.VR;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    class VRDetectModule : BaseDetectModule, IVRDetectModule, IDetectModule
    {
        /// <summary>
        /// Stored in the Application field of installation and update records only.
        /// </summary>
        private const string ApplicationName = "IxtelinCortex";

        private const string VRSearchAvroFileName = "VRSearch.avro";
        private const string VRGoToDetailAvroFileName = "VRGoToDetail.avro";
        private const string VRInstallationAvroFileName = "VRInstallation.avro";
        private const string VRUpdateAvroFileName = "VRUpdate.avro";
        private const string VRCommentAvroFileName = "VRComment.avro";
        private const string VRDeviceAvroFileName = "VRDevice.avro";

        /// <summary>
        /// Nothing here clears these lists, so each write hands over every record gathered since
        /// construction, not just the new ones.
        /// </summary>
        private IList<VRSearch> _searches = new List<VRSearch>();
        private IList<VRGoToDetail> _goToDetails = new List<VRGoToDetail>();
        private IList<VRInstallation> _installations = new List<VRInstallation>();
        private IList<VRUpdate> _updates = new List<VRUpdate>();
        private IList<VRComment> _comments = new List<VRComment>();
        private IList<VRDevice> _devices = new List<VRDevice>();

        /// <summary>
        /// Suppose searches and devices hold records and the rest are empty: two writes start, and
        /// the returned task ends when both do. With all lists empty, an already completed task is
        /// returned.
        /// </summary>
        public override Task SerializeAvroDataToFileAync()
        {
            IList<Task> list = new List<Task>();
            Add(list, _searches, VRSearchAvroFileName);
            Add(list, _goToDetails, VRGoToDetailAvroFileName);
            Add(list, _installations, VRInstallationAvroFileName);
            Add(list, _updates, VRUpdateAvroFileName);
            Add(list, _comments, VRCommentAvroFileName);
            Add(list, _devices, VRDeviceAvroFileName);
            if (list.Count > 0)
            {
                return Task.WhenAll(list);
            }
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Skips empty lists, so a write is only started for kinds of event that have records.
        /// </summary>
        private void Add<T>(IList<Task> list, IList<T> data, string fileName)
        {
            if (data.Count > 0)
            {
                list.Add(base.dcsService.SerializeAvroDataToFileAync(data, DCSService.Metas, Path.Combine(base.Directory, fileName)));
            }
        }

        public async void Search(string key)
        {
            // A null key is stored as an empty string, while null product fields elsewhere stay
            // null.
            _searches.Add(new VRSearch { Timestamp = DCSFormater.GetUtcNow(), Key = key ?? string.Empty });
            await TrySerializeAvroDataToFileAync();
        }

        public async void VRGoToDetail(Product p)
        {
            _goToDetails.Add(new VRGoToDetail { Timestamp = DCSFormater.GetUtcNow(), ProductName = p?.Name, PublisherName = p?.PublisherName, DeveloperName = p?.DeveloperName });
            await TrySerializeAvroDataToFileAync();
        }

        public async void VRInstallation(Product p)
        {
            _installations.Add(new VRInstallation { Timestamp = DCSFormater.GetUtcNow(), Application = ApplicationName, ProductName = p?.Name, PublisherName = p?.PublisherName, DeveloperName = p?.DeveloperName });
            await TrySerializeAvroDataToFileAync();
        }

        public async void VRUpdate(Product p)
        {
            _updates.Add(new VRUpdate { Timestamp = DCSFormater.GetUtcNow(), Application = ApplicationName, ProductName = p?.Name, PublisherName = p?.PublisherName, DeveloperName = p?.DeveloperName });
            await TrySerializeAvroDataToFileAync();
        }

        public async void VRComment(Product p, double ratingScore)
        {
            _comments.Add(new VRComment { Timestamp = DCSFormater.GetUtcNow(), ProductName = p?.Name, PublisherName = p?.PublisherName, DeveloperName = p?.DeveloperName, Grade = ratingScore });
            await TrySerializeAvroDataToFileAync();
        }

        public async void VRDeviceAdd(Device d)
        {
            // Adds and deletions share one list and one file; ActionType tells them apart.
            _devices.Add(new VRDevice { Timestamp = DCSFormater.GetUtcNow(), DeviceName = d?.Name, ActionType = VRDeviceActionTypes.Add });
            await TrySerializeAvroDataToFileAync();
        }

        public async void VRDeviceDelete(Device d)
        {
            _devices.Add(new VRDevice { Timestamp = DCSFormater.GetUtcNow(), DeviceName = d?.Name, ActionType = VRDeviceActionTypes.Delete });
            await TrySerializeAvroDataToFileAync();
        }
    }
}
