/*
 * Lists the main sections and the subsections under settings, utilities, games and community.
 */
namespace Ixtelin.Evnelia.Model.System
{
    /// <summary>
    /// Each member's value follows declaration order from zero, so reordering members changes their
    /// numbers.
    /// </summary>
    public enum MainNavigationType
    {
        Games,
        Utilities,
        Community,
        GameStore,
        GameCast,
        VR,
        Settings
    }

    public enum SettingNavigationType
    {
        General,
        GameLogins,
        Wishlist,
        VR,
        Accounts,
        Profile,
        Feedback,
        About,
        /// <summary>
        /// None comes last here, so it has the highest value rather than zero.
        /// </summary>
        None
    }

    public enum UtilitiesNavigationType
    {
        Boost,
        Diagnose,
        Tweak,
        Defrag,
        Drivers,
        FPS,
        SaveGames
    }

    public enum GamesNavigationType
    {
        MyGames,
        SyncSaveGames,
        LocalStreaming
    }

    public enum CommunityNavigationType
    {
        Screenshot,
        Videocapture,
        Other
    }
}
