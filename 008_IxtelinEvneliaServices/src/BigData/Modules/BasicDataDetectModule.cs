/*
 * Captures snapshots of the entry assembly version, operating system, MAC address and three
 * settings, each tagged as an initial reading or a change, and writes the gathered snapshots to
 * one Avro file. The async entry points read the version and query hardware information. They then
 * pass those values, with the app and user config flags, to the synchronous Init or Change, which
 * builds the record. If the hardware query throws, the failure is logged and no snapshot is added.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    class BasicDataDetectModule : BaseDetectModule, IBasicDataDetectModule
    {
        private const string BasicDataAvroFileName = "BasicData.avro";

        /// <summary>
        /// Init and Change snapshots share this list in call order, and ActionType tells them
        /// apart.
        /// </summary>
        IList<BasicData> _basicDatas = new List<BasicData>();

        public override Task SerializeAvroDataToFileAync()
        {
            // An empty list yields an already-completed task and no file.
            if (_basicDatas.Count <= 0) return Task.FromResult<object>(null);  
            var basicDataFilePath = Path.Combine(Directory, BasicDataAvroFileName);
            return dcsService.SerializeAvroDataToFileAync(_basicDatas, DCSService.Metas, basicDataFilePath);
        }
        
        public async Task InitAsync(AppConfig appConfig, UserConfig userConfig)
        {
            var cortexVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            HardwareInformation hardwareInfo;
            try
            {
                hardwareInfo = await HardwareInformation.GetHardwareInformationAsync();
            }
            catch (Exception ex)
            {
                // Returning here means a failed hardware query leaves no Init record at all,
                // rather than one with blank OS fields.
                UtilityHelper.PrintLog($"InitAsync failed: {ex}", null, true);
                return;
            }
            Init(cortexVersion, hardwareInfo.OSName, hardwareInfo.OSVersion, hardwareInfo.MacAddress, appConfig.StartWithWindows, appConfig.MinimizeToSystemTray, userConfig.EnableSound);
        }

        /// <summary>
        /// Callers that already have the values can call this directly. Null strings are stored as
        /// empty strings, so every record carries non-null text. minmumToSystemTray is stored in
        /// the field for minimizing to the tray when started with Windows.
        /// </summary>
        public void Init(string cortexVersion,
            string osName,
            string osVersion,
            string macAddress,
            bool startWithWindows,
            bool minmumToSystemTray,
            bool enableSound)
        {
            BasicData data = new BasicData
            {
                Timestamp = DCSFormater.GetUtcNow(),
                CortexVersion = cortexVersion ?? string.Empty,
                OperationSystemName = osName ?? string.Empty,
                OperationSystemVersion = osVersion ?? string.Empty,
                MacAddress = macAddress ?? string.Empty,
                StartWithWindows = startWithWindows,
                MinmumToSystemTrayWhenStartWithWindows = minmumToSystemTray,
                EnableSound = enableSound,
                ActionType = BasicDataActionTypes.Init
            };
            _basicDatas.Add(data);
        }

        public async Task ChangeAsync(AppConfig appConfig, UserConfig userConfig)
        {
            var cortexVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            HardwareInformation hardwareInfo;
            try
            {
                hardwareInfo = await HardwareInformation.GetHardwareInformationAsync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"InitAsync failed: {ex}", null, true);
                return;
            }
            // This does the same gathering as InitAsync; only the ActionType of the resulting
            // record differs.
            Change(cortexVersion, hardwareInfo.OSName, hardwareInfo.OSVersion, hardwareInfo.MacAddress, appConfig.StartWithWindows, appConfig.MinimizeToSystemTray, userConfig.EnableSound);
        }

        /// <summary>
        /// This is identical to Init except that it marks the record as Changed.
        /// </summary>
        public void Change(string cortexVersion,
            string osName,
            string osVersion,
            string macAddress,
            bool startWithWindows,
            bool minmumToSystemTray,
            bool enableSound)
        {
            BasicData data = new BasicData
            {
                Timestamp = DCSFormater.GetUtcNow(),
                CortexVersion = cortexVersion ?? string.Empty,
                OperationSystemName = osName ?? string.Empty,
                OperationSystemVersion = osVersion ?? string.Empty,
                MacAddress = macAddress ?? string.Empty,
                StartWithWindows = startWithWindows,
                MinmumToSystemTrayWhenStartWithWindows = minmumToSystemTray,
                EnableSound = enableSound,
                ActionType = BasicDataActionTypes.Changed
            };
            _basicDatas.Add(data);
        }
    }
}
