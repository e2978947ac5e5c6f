/*
 * Tracks boost activity: boosts, restores and boost-setting snapshots are kept in three lists and
 * written to three Avro files. A boost is recorded in two steps. RecordBoost stores the
 * suspended-process count and freed RAM in a pending object, and BeginBoost completes and files
 * it, so RecordBoost must come first for those counts to appear. BeginBoost, Restore and both
 * setting methods each append a record and then await the inherited
 * TrySerializeAvroDataToFileAync.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.BigData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    class BoostDetectModule : BaseDetectModule, IBoostDetectModule
    {
        /// <summary>
        /// Holds the pending boost set by RecordBoost and consumed by the next BeginBoost; it is
        /// null when nothing is pending.
        /// </summary>
        Model.BigData.Boost _boost;

        IList<Model.BigData.Boost> _boosts = new List<Model.BigData.Boost>();
        IList<Model.BigData.Restore> _restores = new List<Model.BigData.Restore>();
        IList<BoostSetting> _boostSettings = new List<BoostSetting>();

        private const string BoostAvroFileName = "Boost.avro";
        private const string RestoreAvroFileName = "Restore.avro";
        private const string BoostSettingAvroFileName = "BoostSetting.avro";

        public override async Task SerializeAvroDataToFileAync()
        {
            // The three lists are written one after another, each only when non-empty, so an empty
            // category produces no file.
            if (_boosts.Count > 0)
            {
                var boostFilePath = Path.Combine(Directory, BoostAvroFileName);
                await dcsService.SerializeAvroDataToFileAync(_boosts, DCSService.Metas, boostFilePath);
            }
            if (_restores.Count > 0)
            {
                var restoreFilePath = Path.Combine(Directory, RestoreAvroFileName);
                await dcsService.SerializeAvroDataToFileAync(_restores, DCSService.Metas, restoreFilePath);
            }
            if (_boostSettings.Count > 0)
            {
                var boostSettingFilePath = Path.Combine(Directory, BoostSettingAvroFileName);
                await dcsService.SerializeAvroDataToFileAync(_boostSettings, DCSService.Metas, boostSettingFilePath);
            }
        }


        /// <summary>
        /// Because this is async void, the caller cannot await it; the write is awaited only after
        /// the record has been added.
        /// </summary>
        public async void BeginBoost(string gameName, Model.BigData.BoostTypes type)
        {
            // Takes the pending boost if there is one, otherwise a fresh record with default
            // counts. Clearing the field means each RecordBoost feeds at most one BeginBoost. For
            // example, RecordBoost(5, 300) followed by two BeginBoost calls files one boost
            // carrying 5 and 300 and one with default counts.
            var boost = _boost != null ? _boost : new Model.BigData.Boost();
            _boost = null;
            boost.ActionType = type;
            boost.GameName = gameName;
            boost.Timestamp = DCSFormater.GetUtcNow();
            _boosts.Add(boost);
            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// This adds nothing to _boosts. A second call before BeginBoost replaces the earlier
        /// pending values.
        /// </summary>
        public void RecordBoost(int suspendedProcessCount, int freedRAM)
        {
            var boost = new Model.BigData.Boost();
            boost.SuspendedProcessCount = suspendedProcessCount;
            boost.FreedRAM = freedRAM;
            _boost = boost;
        }

        public async void Restore(string gameName, Model.BigData.RestoreTypes type)
        {
            Model.BigData.Restore restore = new Model.BigData.Restore()
            {
                GameName = gameName,
                ActionType = type,
                Timestamp = DCSFormater.GetUtcNow()
            };
            _restores.Add(restore);
            await TrySerializeAvroDataToFileAync();
        }

        public async void InitBoostSetting(bool AutomaticBoost,
           string BoostHotkey,
           string RestoreHotkey,
           string ExitGameDesktopHotkey,
           bool isCustom,
           IList<string> BoostProcesses,
           IList<string> BoostServices,
           IList<string> OtherSettings)
        {
            // Hotkeys pass through the inherited GetHotkeyString, and isCustom selects Custom
            // versus Recommend mode. The three lists are assigned as given, so any later change
            // the caller makes to those list objects is what the record holds when it is written.
            BoostSetting setting = new BoostSetting()
            {
                ActionType = BoostSettingActionTypes.Init,
                AutomaticBoost = AutomaticBoost,
                BoostHotkey = GetHotkeyString(BoostHotkey),
                BoostMode = isCustom ? BoostModes.Custom : BoostModes.Recommend,
                BoostProcesses = BoostProcesses,
                BoostServices = BoostServices,
                ExitGameDesktopHotkey = GetHotkeyString(ExitGameDesktopHotkey),
                OtherSettings = OtherSettings,
                RestoreHotkey = GetHotkeyString(RestoreHotkey),
                Timestamp = DCSFormater.GetUtcNow()
            };
            _boostSettings.Add(setting);
            await TrySerializeAvroDataToFileAync();
        }

        public async void ChangeBoostSetting(bool AutomaticBoost,
          string BoostHotkey,
          string RestoreHotkey,
          string ExitGameDesktopHotkey,
          bool isCustom,
          IList<string> BoostProcesses,
          IList<string> BoostServices,
          IList<string> OtherSettings)
        {
            // Uses the same mapping as InitBoostSetting but is marked Changed, so the first
            // snapshot can be told apart from later edits.
            BoostSetting setting = new BoostSetting()
            {
                ActionType = BoostSettingActionTypes.Changed,
                AutomaticBoost = AutomaticBoost,
                BoostHotkey = GetHotkeyString(BoostHotkey),
                BoostMode = isCustom ? BoostModes.Custom : BoostModes.Recommend,
                BoostProcesses = BoostProcesses,
                BoostServices = BoostServices,
                ExitGameDesktopHotkey = GetHotkeyString(ExitGameDesktopHotkey),
                OtherSettings = OtherSettings,
                RestoreHotkey = GetHotkeyString(RestoreHotkey),
                Timestamp = DCSFormater.GetUtcNow()
            };
            _boostSettings.Add(setting);
            await TrySerializeAvroDataToFileAync();
        }
    }
}
