/*
 * Declares a detect module contract that receives a UserProfile through Init and Change.
 */
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IProfileDetectModule : IDetectModule
    {
        void Init(UserProfile profile);
        void Change(UserProfile profile);
    }
}
