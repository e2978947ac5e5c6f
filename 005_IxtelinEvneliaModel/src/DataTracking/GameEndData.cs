/*
 * Game-end tracking event keyed game_end, recording the game name, an end timestamp and whether
 * boosting was on, each under a snake_case JSON name.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class GameEndData : DataTrackingData
    {
        private string _gameName;
        private int _endTimestamp;
        private bool _isBoostEnabled;

        public GameEndData()
        {
            Key = "game_end";
        }

        [JsonProperty("game_name")]
        public string GameName
        {
            get { return _gameName; }
            set { _gameName = value; }
        }

        /// <summary>
        /// A plain int with no unit enforced here; it is sent as end_timestamp exactly as set.
        /// </summary>
        [JsonProperty("end_timestamp")]
        public int EndTimestamp
        {
            get { return _endTimestamp; }
            set { _endTimestamp = value; }
        }

        [JsonProperty("is_boost_enabled")]
        public bool IsBoostEnabled
        {
            get { return _isBoostEnabled; }
            set { _isBoostEnabled = value; }
        }
    }
}
