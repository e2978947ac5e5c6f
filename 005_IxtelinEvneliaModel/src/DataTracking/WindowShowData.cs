/*
 * Window-show tracking event keyed window_show, with its trigger stored as a free-form string
 * under JSON trigger_source.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class WindowShowData : DataTrackingData
    {
        private string _triggerSource;

        public WindowShowData()
        {
            Key = "window_show";
        }

        [JsonProperty("trigger_source")]
        public string TriggerSource
        {
            get { return _triggerSource; }
            set { _triggerSource = value; }
        }
    }
}
