/*
 * Extends IDetectModule with paired calls for initial and changed basic data. Each pair has an
 * async form that takes AppConfig and UserConfig, and a synchronous form that takes the same
 * settings as separate values.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IBasicDataDetectModule : IDetectModule
    {
        Task InitAsync(AppConfig appConfig, UserConfig userConfig);
        void Init(string cortexVersion, string osName, string osVersion, string macAddress, bool startWithWindows, bool minmumToSystemTray, bool enableSound);
        Task ChangeAsync(AppConfig appConfig, UserConfig userConfig);
        void Change(string cortexVersion, string osName, string osVersion, string macAddress, bool startWithWindows, bool minmumToSystemTray, bool enableSound);
    }
}
