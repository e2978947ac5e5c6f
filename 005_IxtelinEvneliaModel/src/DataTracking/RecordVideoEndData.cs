/*
 * Recording-end tracking event keyed record_video_end, holding the game name and a session id
 * under session_id, the name the recording-start event also uses.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class RecordVideoEndData : DataTrackingData
    {
        private string _gameName;

        public RecordVideoEndData()
        {
            Key = "record_video_end";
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
