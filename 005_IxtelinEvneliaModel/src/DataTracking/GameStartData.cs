/*
 * Game-start tracking event keyed game_start with game name, start timestamp and boost flag, using
 * the same JSON names as the game play event.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class GameStartData : DataTrackingData
    {
        private string _gameName;
        private int _startTimestamp;
        private bool _isBoostEnabled;

        public GameStartData()
        {
            Key = "game_start";
        }

        [JsonProperty("game_name")]
        public string GameName
        {
            get { return _gameName; }
            set { _gameName = value; }
        }

        /// <summary>
        /// Zero if never assigned, and zero is serialised like any other value.
        /// </summary>
        [JsonProperty("start_timestamp")]
        public int StartTimestamp
        {
            get { return _startTimestamp; }
            set { _startTimestamp = value; }
        }

        [JsonProperty("is_boost_enabled")]
        public bool IsBoostEnabled
        {
            get { return _isBoostEnabled; }
            set { _isBoostEnabled = value; }
        }
    }
}
