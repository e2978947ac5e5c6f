using System.Collections.ObjectModel;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// Represents connect option info 
    /// </summary>
    public class ImportWishlistConnectStatus: ObservableObject
    {
        /// <summary>
        /// Status 
        /// </summary>
        public ObservableCollection<ImportItemStatus> Status
        {
            get { return status; }
            set
            {
                status = value;
                RaisePropertyChanged("Status");
            }
        }
        ObservableCollection<ImportItemStatus> status = new ObservableCollection<ImportItemStatus>();
    }

    /// <summary>
    /// Represents connect { ImportItemStatus } info  
    /// </summary>
    public class ImportItemStatus
    {
        /// <summary>
        /// PlatForm.
        /// </summary>
        public string PlatForm { get; set; }

        /// <summary>
        /// IsConnect.
        /// </summary>
        public bool IsConnect { get; set; }

        private GamePlatformSyncOptions _syncOption;
        /// <summary>
        /// SyncOption.
        /// </summary>
        public GamePlatformSyncOptions SyncOption
        {
            get { return _syncOption; }
            set { _syncOption = value; }
        }
    }
}
