/*
 * Base tracking event holding just the key, serialised as JSON "key"; each subclass constructor
 * assigns it.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class DataTrackingData
    {
        private string _key;

        [JsonProperty("key")]
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
    }
}
