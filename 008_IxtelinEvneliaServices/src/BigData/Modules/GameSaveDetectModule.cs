/*
 * Collects cloud game-save events in two in-memory lists and writes them to Avro files under
 * Directory. The cloud-level actions (manual sync, enable, disable) become GameSaveSimple records,
 * and the per-game actions become GameSaveSyncInformation records. Each record method appends its
 * record and then awaits the base class's TrySerializeAvroDataToFileAync, so this happens after
 * every single event.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    class GameSaveDetectModule : BaseDetectModule, IGameSaveDetectModule, IDetectModule
    {
        private const string GameSaveSimpleAvroFileName = "GameSaveSimple.avro";

        private const string GameSaveSyncInfoAvroFileName = "GameSaveSyncInfo.avro";

        /// <summary>
        /// Holds every simple action recorded so far; this class only ever appends to it.
        /// </summary>
        private IList<GameSaveSimple> _gameSaveSimples = new List<GameSaveSimple>();

        private IList<GameSaveSyncInformation> _gameSaveSyncInfo = new List<GameSaveSyncInformation>();

        /// <summary>
        /// Each non-empty list goes to its own file: sync info to GameSaveSyncInfo.avro and simple
        /// actions to GameSaveSimple.avro. When both are empty, a completed task is returned and
        /// this method starts no write.
        /// </summary>
        public override Task SerializeAvroDataToFileAync()
        {
            string path = Path.Combine(base.Directory, GameSaveSyncInfoAvroFileName);
            string path2 = Path.Combine(base.Directory, GameSaveSimpleAvroFileName);
            IList<Task> list = new List<Task>();
            if (_gameSaveSimples.Count > 0)
            {
                // The lists themselves, not copies, are handed to the service.
                list.Add(base.dcsService.SerializeAvroDataToFileAync(_gameSaveSimples, DCSService.Metas, path2));
            }
            if (_gameSaveSyncInfo.Count > 0)
            {
                list.Add(base.dcsService.SerializeAvroDataToFileAync(_gameSaveSyncInfo, DCSService.Metas, path));
            }
            if (list.Count > 0)
            {
                return Task.WhenAll(list);
            }
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Declared async void, so control returns to the caller at the first incomplete await; the
        /// record is already in the list by then.
        /// </summary>
        public async void ManualSync(string cloudKind)
        {
            GameSaveSimple item = new GameSaveSimple
            {
                Timestamp = DCSFormater.GetUtcNow(),
                ActionType = GameSaveSimpleActionTypes.ManualSync,
                CloudKind = cloudKind
            };
            _gameSaveSimples.Add(item);
            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Same shape as ManualSync, differing only in the EnableGameSave action type.
        /// </summary>
        public async void Enable(string cloudKind)
        {
            GameSaveSimple item = new GameSaveSimple
            {
                Timestamp = DCSFormater.GetUtcNow(),
                ActionType = GameSaveSimpleActionTypes.EnableGameSave,
                CloudKind = cloudKind
            };
            _gameSaveSimples.Add(item);
            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Records DisableGameSave for the given cloud kind; cloudKind is stored as given, with no
        /// null replacement.
        /// </summary>
        public async void Disable(string cloudKind)
        {
            GameSaveSimple item = new GameSaveSimple
            {
                Timestamp = DCSFormater.GetUtcNow(),
                ActionType = GameSaveSimpleActionTypes.DisableGameSave,
                CloudKind = cloudKind
            };
            _gameSaveSimples.Add(item);
            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Records one game's save settings. ChangeSaveLocations and Init record the same five
        /// fields and differ only in ActionType.
        /// </summary>
        public async void ChangeIsSyncEnabled(string gameName, long saveSize, global::System.Collections.Generic.IEnumerable<string> saveLocations, bool isManualSaveLocations, bool isSyncEnabled)
        {
            // SaveLocations is copied into a new list, so later changes to the caller's sequence
            // don't alter the record. A null sequence becomes an empty list and a null game name
            // becomes empty.
            GameSaveSyncInformation item = new GameSaveSyncInformation
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameName = ((gameName != null) ? gameName : string.Empty),
                SaveSize = saveSize,
                SaveLocations = new List<string>(saveLocations ?? new string[0]),
                IsManualSaveLocations = isManualSaveLocations,
                IsSyncEnabled = isSyncEnabled,
                ActionType = GameSaveSyncInformationActionTypes.ChangeIsSyncEnabled
            };
            _gameSaveSyncInfo.Add(item);
            await TrySerializeAvroDataToFileAync();
        }

        public async void ChangeSaveLocations(string gameName, long saveSize, global::System.Collections.Generic.IEnumerable<string> saveLocations, bool isManualSaveLocations, bool isSyncEnabled)
        {
            GameSaveSyncInformation item = new GameSaveSyncInformation
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameName = ((gameName != null) ? gameName : string.Empty),
                SaveSize = saveSize,
                SaveLocations = new List<string>(saveLocations ?? new string[0]),
                IsManualSaveLocations = isManualSaveLocations,
                IsSyncEnabled = isSyncEnabled,
                ActionType = GameSaveSyncInformationActionTypes.ChangeSaveLocations
            };
            _gameSaveSyncInfo.Add(item);
            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Records the starting state of a game's save settings with the Init action, followed by
        /// the same serialization call.
        /// </summary>
        public async void Init(string gameName, long saveSize, global::System.Collections.Generic.IEnumerable<string> saveLocations, bool isManualSaveLocations, bool isSyncEnabled)
        {
            GameSaveSyncInformation item = new GameSaveSyncInformation
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameName = ((gameName != null) ? gameName : string.Empty),
                SaveSize = saveSize,
                SaveLocations = new List<string>(saveLocations ?? new string[0]),
                IsManualSaveLocations = isManualSaveLocations,
                IsSyncEnabled = isSyncEnabled,
                ActionType = GameSaveSyncInformationActionTypes.Init
            };
            _gameSaveSyncInfo.Add(item);
            await TrySerializeAvroDataToFileAync();
        }
    }
}
