/*
 * Declares VR notifications for search, Product actions, rating, and adding or deleting a Device.
 */
using Ixtelin.VR;

namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
    public interface IVRDetectModule : IDetectModule
    {
        void Search(string key);
        void VRGoToDetail(Product p);
        void VRInstallation(Product p);
        void VRUpdate(Product p);
        /// <summary>
        /// ratingScore is a double with no range enforced here.
        /// </summary>
        void VRComment(Product p,double ratingScore);
        void VRDeviceAdd(Device d);
        void VRDeviceDelete(Device d);
    }
}
