/*
 * Extends IDetectModule with an initial and a changed report, both taking the whole UserConfig
 * rather than separate fields.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.Business;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IFPSDetectModule : IDetectModule
    {
        void Init(UserConfig userConfig);
        void Change(UserConfig userConfig);
    }
}
