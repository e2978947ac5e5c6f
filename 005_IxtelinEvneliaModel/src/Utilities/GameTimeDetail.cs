/*
 * Groups the timing and checksum data for one item: local modify time, bind time, cloud time and
 * last sync time, display strings for two of them, a time zone ID, a byte count and three MD5
 * strings. The nullable DateTime fields let an unknown time be told apart from a real one.
 */
using System;

namespace Ixtelin.Evnelia.Model.Utilities
{
    public class GameTimeDetail
    {
        public DateTime? modifyTimeUTC { get; set; }
        public string modifyTimeLocalStr { get; set; }
        public DateTime? kelBindTime { get; set; }
        public DateTime? cloudTimeUTC { get; set; }
        public string cloudTimeLocalStr { get; set; }
        public DateTime? lastSyncTime { get; set; }
        public string timeZoneID { get; set; }
        public Int64 totalBytes { get; set; }
        public string localFileMD5 { get; set; }
        public string cloudFileMD5 { get; set; }
        public string kelBindMD5 { get; set; }

        /// <summary>
        /// Returns the object to the state a new instance starts in: every reference and nullable
        /// field becomes null, and totalBytes, which can't be null, becomes 0.
        /// </summary>
        public void Reset()
        {
            this.modifyTimeUTC = null;
            this.modifyTimeLocalStr = null;
            this.kelBindTime = null;
            this.cloudTimeUTC = null;
            this.cloudTimeLocalStr = null;
            this.lastSyncTime = null;
            this.timeZoneID = null;
            this.localFileMD5 = null;
            this.cloudFileMD5 = null;
            this.kelBindMD5 = null;
            this.totalBytes = 0;
        }
    }
}
