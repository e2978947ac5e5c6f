/*
 * Start-up tracking event keyed app_start, adding one flag written as JSON is_pro_version that
 * stays false unless a caller sets it.
 */
using Newtonsoft.Json;

namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class AppStartData : DataTrackingData
    {
        private bool _isProVersion;

        public AppStartData()
        {
            Key = "app_start";
        }

        [JsonProperty("is_pro_version")]
        public bool IsProVersion
        {
            get { return _isProVersion; }
            set { _isProVersion = value; }
        }
    }
}
