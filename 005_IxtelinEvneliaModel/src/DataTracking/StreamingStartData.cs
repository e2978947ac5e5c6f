/*
 * Streaming-start tracking event keyed streaming_start, carrying game name, session id, external
 * device, a boolean written as is_winona_exist and a service type. String fields stay null and the
 * flag stays false until a caller sets them.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class StreamingStartData : DataTrackingData
    {
        private string _gameName;
        private string _externalDevice;
        private bool _isWinonaExist;
        private string _serviceType;

        public StreamingStartData()
        {
            Key = "streaming_start";
        }

        [JsonProperty("game_name")]
        public string GameName
        {
            get { return _gameName; }
            set { _gameName = value; }
        }

        /// <summary>
        /// Shares the session_id JSON name with the streaming_end event.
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

        [JsonProperty("is_winona_exist")]
        public bool IsWinonaExist
        {
            get { return _isWinonaExist; }
            set { _isWinonaExist = value; }
        }

        /// <summary>
        /// Free-form string; this class enforces no list of service types.
        /// </summary>
        [JsonProperty("service_type")]
        public string ServiceType
        {
            get { return _serviceType; }
            set { _serviceType = value; }
        }
    }
}
