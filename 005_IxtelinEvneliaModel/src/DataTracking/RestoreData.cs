/*
 * Field-less tracking event; its constructor fixes the key as restore.
 */
namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class RestoreData : DataTrackingData
    {
        public RestoreData()
        {
            Key = "restore";
        }
    }
}
