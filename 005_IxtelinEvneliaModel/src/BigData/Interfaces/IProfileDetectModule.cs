/*
 * Declares notifications for a UserProfile's initial load and its later changes.
 */
using Ixtelin.Evnelia.Model.SSO;


namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
    public interface IProfileDetectModule : IDetectModule
    {
        void Init(UserProfile profile);
        void Change(UserProfile profile);
    } 
}
