/*
 * Heartbeat tracking event keyed app_heartbeat; the constructor presets type, serialised as JSON
 * "type", to normal, which callers may overwrite.
 */
using Newtonsoft.Json;
using System;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class AppHeartbeatData : DataTrackingData
    {
        private string _type;

        public AppHeartbeatData()
        {
            Key = "app_heartbeat";
            Type = "normal";
        }

        [JsonProperty("type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
    }
}
