/*
 * Window-hide tracking event keyed window_hide, recording what triggered it as a free-form string
 * under JSON trigger_source.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class WindowHideData : DataTrackingData
    {
        private string _triggerSource;

        public WindowHideData()
        {
            Key = "window_hide";
        }

        [JsonProperty("trigger_source")]
        public string TriggerSource
        {
            get { return _triggerSource; }
            set { _triggerSource = value; }
        }
    }
}
