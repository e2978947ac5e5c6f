/*
 * Extends IDetectModule with install and cancel calls, each identified only by a name string.
 */
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.BigData;

namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IClientManagerDetectModule : IDetectModule
    {
        void Install(string name);
        void Cancel(string name);
    }
}
