/*
 * Recording-start tracking event keyed record_video_start with game name, session id and external
 * device, all strings that stay null until set.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class RecordVideoStartData : DataTrackingData
    {
        private string _gameName;
        private string _externalDevice;

        public RecordVideoStartData()
        {
            Key = "record_video_start";
        }

        [JsonProperty("game_name")]
        public string GameName
        {
            get { return _gameName; }
            set { _gameName = value; }
        }

        /// <summary>
        /// An auto-property, unlike its neighbours, but serialised the same way under session_id.
        /// </summary>
        [JsonProperty("session_id")]
        public string Session
        {
            get;
            set;
        }

        [JsonProperty("external_device")]
        public string ExternalDevice
        {
            get { return _externalDevice; }
            set { _externalDevice = value; }
        }
    }
}
