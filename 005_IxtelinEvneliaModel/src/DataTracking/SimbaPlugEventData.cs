/*
 * Tracking event keyed simba_plug_event with one free-form action_type string; no set of allowed
 * values is enforced here.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class SimbaPlugEventData : DataTrackingData
    {
        private string _actionType;

        public SimbaPlugEventData()
        {
            Key = "simba_plug_event";
        }

        [JsonProperty("action_type")]
        public string ActionType
        {
            get { return _actionType; }
            set { _actionType = value; }
        }
    }
}
