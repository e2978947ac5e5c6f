/*
 * Tracking event with no extra fields; the constructor fixes its key to app_end.
 */
namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class AppEndData : DataTrackingData
    {
        public AppEndData()
        {
            Key = "app_end";
        }
    }
}
