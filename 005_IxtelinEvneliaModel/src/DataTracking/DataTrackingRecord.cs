/*
 * Envelope for one tracking event: identity, time zone, timestamp and device fingerprint, with the
 * event itself held in Data. Properties map to short snake_case JSON names, such as ts for
 * Timestamp.
 */
using Newtonsoft.Json;
using System;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class DataTrackingRecord
    {
        private string _uuid;
        private string _timezone;
        private int _timestamp;
        private string _deviceFingerprint;
        private object _data;

        [JsonProperty("uuid")]
        public string UUID
        {
            get { return _uuid; }
            set { _uuid = value; }
        }

        [JsonProperty("timezone")]
        public string TimeZone
        {
            get { return _timezone; }
            set { _timezone = value; }
        }

        [JsonProperty("ts")]
        public int Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        [JsonProperty("device_fingerprint")]
        public string DeviceFingerprint
        {
            get { return _deviceFingerprint; }
            set { _deviceFingerprint = value; }
        }

        /// <summary>
        /// Typed as object, so Json.NET writes the runtime type's properties, letting any
        /// DataTrackingData subclass put its own fields under data.
        /// </summary>
        [JsonProperty("data")]
        public object Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
