/*
 * Field-less tracking event whose key the constructor fixes as boost.
 */
namespace Ixtelin.Evnelia.Model.DataTracking
{
    public class BoostData : DataTrackingData
    {
        public BoostData()
        {
            Key = "boost";
        }
    }
}
