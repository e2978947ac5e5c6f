/*
 * Streaming-end tracking event keyed streaming_end, with the game name and a session id under
 * session_id, the same JSON name the streaming-start event uses.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class StreamingEndData : DataTrackingData
    {
        private string _gameName;

        public StreamingEndData()
        {
            Key = "streaming_end";
        }

        [JsonProperty("game_name")]
        public string GameName
        {
            get { return _gameName; }
            set { _gameName = value; }
        }

        [JsonProperty("session_id")]
        public string Session
        {
            get;
            set;
        }
    }
}
