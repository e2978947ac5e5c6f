/*
 * Read-only, UI-facing view of a product wrapper's progress. It covers byte counts, percentage,
 * remaining seconds, item counts and names for the current download and install steps, status, and
 * whether an update is possible. Each getter reads the wrapper's current value. The base agent
 * forwards the wrapper's change events unchanged on the UI dispatcher, so these property names
 * must match the wrapper's for bindings to refresh.
 */
using Ixtelin.VR;

namespace Ixtelin.Evnelia.Model.VR
{
    public class VRProductAgent : VRModelAgent
    {
        /// <summary>
        /// The as cast gives null when the base wrapper is another type, and then every getter
        /// below throws.
        /// </summary>
        public VRProductWrapper Wrapper
        {
            get { return base.Wrapper as VRProductWrapper; }
        }

        public long TotalBytes
        {
            get { return Wrapper.TotalBytes; }
        }

        public long DownloadedBytes
        {
            get { return Wrapper.DownloadedBytes; }
        }

        public int DownloadProgress
        {
            get { return Wrapper.DownloadProgress; }
        }

        public long RemainingSeconds
        {
            get { return Wrapper.RemainingSeconds; }
        }

        public int TotalDownloadItemCount
        {
            get { return Wrapper.TotalDownloadItemCount; }
        }

        public int CurrentDownloadItemIndex
        {
            get { return Wrapper.CurrentDownloadItemIndex; }
        }

        public string CurrentDownloadItemName
        {
            get { return Wrapper.CurrentDownloadItemName; }
        }

        public int TotalInstallItemCount
        {
            get { return Wrapper.TotalInstallItemCount; }
        }

        public int CurrentInstallItemIndex
        {
            get { return Wrapper.CurrentInstallItemIndex; }
        }

        public string CurrentInstallItemName
        {
            get { return Wrapper.CurrentInstallItemName; }
        }

        public VRProductWrapperStatuses Status
        {
            get { return Wrapper.Status; }
        }

        public bool CanUpdate
        {
            get { return Wrapper.CanUpdate; }
        }

        public VRProductAgent(VRProductWrapper wrapper)
            : base(wrapper)
        {
        }
    }
}
