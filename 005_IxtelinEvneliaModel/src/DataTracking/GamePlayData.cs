/*
 * Tracking event keyed game_play that holds a whole session at once: game name, start and end
 * timestamps and the boost flag. Nothing here checks that the end follows the start, and both
 * timestamps are zero until set.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class GamePlayData : DataTrackingData
    {
        private string _gameName;
        private int _startTimestamp;
        private int _endTimestamp;
        private bool _isBoostEnabled;

        public GamePlayData()
        {
            Key = "game_play";
        }

        [JsonProperty("game_name")]
        public string GameName
        {
            get { return _gameName; }
            set { _gameName = value; }
        }

        [JsonProperty("start_timestamp")]
        public int StartTimestamp
        {
            get { return _startTimestamp; }
            set { _startTimestamp = value; }
        }

        [JsonProperty("end_timestamp")]
        public int EndTimestamp
        {
            get { return _endTimestamp; }
            set { _endTimestamp = value; }
        }

        /// <summary>
        /// Serialised as is_boost_enabled, the same JSON name the game start and end events use.
        /// </summary>
        [JsonProperty("is_boost_enabled")]
        public bool IsBoostEnabled
        {
            get { return _isBoostEnabled; }
            set { _isBoostEnabled = value; }
        }
    }
}
