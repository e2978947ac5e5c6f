/*
 * Declares save-sync notifications: manual sync, enable and disable for each cloud, plus the sync
 * state of each game.
 */
using System.Collections.Generic;


namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
    public interface IGameSaveDetectModule : IDetectModule
    {
        void ManualSync(string cloudKind);
        void Enable(string cloudKind);
        void Disable(string cloudKind);
        /// <summary>
        /// Both Change methods repeat Init's full parameter list, so callers pass the whole save
        /// state each time.
        /// </summary>
        void ChangeIsSyncEnabled(string gameName, long saveSize, IEnumerable<string> saveLocations, bool isManualSaveLocations, bool isSyncEnabled);
        void ChangeSaveLocations(string gameName,long saveSize, IEnumerable<string> saveLocations, bool isManualSaveLocations, bool isSyncEnabled);
        void Init(string gameName, long saveSize, IEnumerable<string> saveLocations, bool isManualSaveLocations, bool isSyncEnabled);
    }
}
