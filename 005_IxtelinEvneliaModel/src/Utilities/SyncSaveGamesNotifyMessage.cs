/*
 * Message naming a game, with an optional display name, run state and flag for syncing at once.
 */
namespace Ixtelin.Evnelia.Model.Utilities
{
    public class SyncSaveGamesNotifyMessage
    {
        public string GameName { get; set; }
        public string DisplayName { get; set; }
        public bool SyncImmediate { get; set; }
        public GameRunState? State { get; set; }

        /// <summary>
        /// Only gameName is required; state and displayName default to null and SyncImmediate to
        /// false.
        /// </summary>
        public SyncSaveGamesNotifyMessage(string gameName, GameRunState? state = null, bool syncImmdeiate = false, string displayName = null)
        {
            this.GameName = gameName;
            this.DisplayName = displayName;
            this.SyncImmediate = syncImmdeiate;
            this.State = state;
        }

        
    }
}
