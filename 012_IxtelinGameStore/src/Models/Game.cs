/*
 * Holds the store's catalog model. It has enums for categories, types, sort orders, genres,
 * distributors, expiry windows, search options, sync options and server states, and the bindable
 * Game class. Game stores each field through the base class's Set helper and starts its list
 * properties as empty ObservableCollections. The static GetBestDeal picks one Deal from a set of
 * deals and a preferred deal supplied by the caller. The BestDeal setter only stores what it is
 * given, so the caller must assign GetBestDeal's result there. Several enums carry explicit
 * numbers with gaps, so their values are not positions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ixtelin.WPF.Library;
using Ixtelin.GameStore.Helpers;
using RestSharp.Deserializers;

namespace Ixtelin.GameStore.Models
{
    public enum GameCoverQualities
    {
        Bad = 0,
        Good = 1,
    }

    /// <summary>
    /// All is 0, the default. HomePageDeal has no explicit value, so it takes 5 after WhatIsHot =
    /// 4, and RecommendedForYou is set to 6 explicitly.
    /// </summary>
    public enum GameCateories
    {
        All = 0,
        Uncategorized = 1,
        NewAndNoteworthy = 2,
        EditorPicks = 3,
        WhatIsHot = 4,
        HomePageDeal,
        RecommendedForYou = 6,
    }

    /// <summary>
    /// Starts at 1, so a GameTypes value that was never assigned (0) matches no member.
    /// </summary>
    public enum GameTypes
    {
        Game = 1,
        OldBundle = 2, 
        Bundle = 3,
        HumbleBundle = 4,
        Outbound = 5,
    }

    public enum GameStatuses
    { 
        Draft = 1,
        Publish = 2,
        Trash = 3
    }

    public enum HumbleBundleItemTypes
    { 
        Basic = 1,
        Average = 2,
        More = 3
    }

    /// <summary>
    /// Price is 0, so an unset sort order means sorting by price.
    /// </summary>
    public enum GameSorts
    {
        Price = 0,
        SavePercentage = 1,
        Title = 2,
        TitleInverse = 3,
        Save = 4,
        PriceInverse = 5,
        AddTimeInverse = 6,
        AddTime = 7,
        Relevance = 8,
        Popularity = 9,
        Rating = 10,
        MostReviews = 11,
        Expires = 12,
    }

    /// <summary>
    /// Title is 3 and TitleInverse is 4, each one higher than the GameSorts members of the same
    /// name (2 and 3). Casting a number between the two enums therefore changes its meaning.
    /// </summary>
    public enum WishSorts
    {
        Title = 3,
        TitleInverse = 4,
    }

    /// <summary>
    /// Only Action is numbered explicitly, so the rest run from 2 to 11 in order. Inserting a
    /// member renumbers all the genres after it.
    /// </summary>
    public enum GameGenres
    {
        Action = 1,
        Adventure,
        Strategy,
        RPG,
        Puzzle,
        Racing,
        FPS,
        Simulations,
        Sports,
        MOBA,
        VR,
    }

    public enum GameDistributors
    {
        Other = 0,
        Steam = 1,
        GOG,
        Origin,
        GreenManGaming,
        Amazon,
        GamersGate,
        GameStop,
        /// <summary>
        /// UPlay = 11 leaves 8 to 10 unassigned, and BattleNet through PLAYe count up from 12 to
        /// 20.
        /// </summary>
        UPlay = 11,
        BattleNet,
        HumbleBundleStore,
        Paradox,
        IndieGala,
        BundleStars,
        Nuuvem,
        GamesRepublic,
        Chronogg,
        PLAYe,
    }

    /// <summary>
    /// The members run from 1 to 6, so the default 0 is not a named option.
    /// </summary>
    public enum ExpireTimeTypes
    {
        All = 1,
        ExpiresToday,
        ExpiresTomorrow,
        ExpiresWithinAWeek,
        ExpiresWithinAMonth,
        RestOfYear
    }

    /// <summary>
    /// No member has the value 4.
    /// </summary>
    public enum GameTypeSearchOptions
    {
        FullGame = 1,
        DLC = 2,
        Bundle = 3,
        Misc = 5,
        Normal = 6,
        Preorder = 7
    }

    public enum GameContentTypes
    { 
        FullGame = 0,
        DLC = 1
    }

    /// <summary>
    /// Steam is 0 here but 1 in GameDistributors, so these values cannot be cast between the two
    /// enums.
    /// </summary>
    public enum GameDistributorClientTypes
    {
        Steam = 0,
        Origin,
        PlayFire
    }

    public enum GamePlatformSyncOptions
    {
        Wishlist = 1,
        GameList = 2
    }

    /// <summary>
    /// Starts at 1, so an unassigned value (0) matches no state.
    /// </summary>
    public enum ServerStates
    {
        Normal = 1,
        Maintaining = 2,
        Close = 3
    }

    public enum WishlistPrivacy
    {
        /// <summary>
        /// Public is 0, so privacy that was never set reads as Public.
        /// </summary>
        Public = 0,
        Private = 1
    }

    /// <summary>
    /// A game of the store with its deals (one per distributor) and the best of them.
    /// </summary>
    public class Game : ObservableObject
    {
        private int _id;
        public int ID { get { return _id; } set { Set(ref _id, value); } }

        private GameStatuses _status;
        public GameStatuses Status { get { return _status; } set { Set(ref _status, value); } }

        private string _name;
        public string Name { get { return _name; } set { Set(ref _name, value); } }

        private Uri _fullCover;
        public Uri FullCover { get { return _fullCover; } set { Set(ref _fullCover, value); } }

        private Uri _bigCover;
        public Uri BigCover { get { return _bigCover; } set { Set(ref _bigCover, value); } }

        private Uri _smallCover;
        public Uri SmallCover { get { return _smallCover; } set { Set(ref _smallCover, value); } }

        private string _description;
        public string Description { get { return _description; } set { Set(ref _description, value); } }

        private string _systemRequirement;
        public string SystemRequirement { get { return _systemRequirement; } set { Set(ref _systemRequirement, value); } }

        private DateTime _updateTime;
        public DateTime UpdateTime { get { return _updateTime; } set { Set(ref _updateTime, value); } }

        private GameTypes _type;
        public GameTypes Type { get { return _type; } set { Set(ref _type, value); } }

        private GameContentTypes _contentType;
        public GameContentTypes ContentType { get { return _contentType; } set { Set(ref _contentType, value); } }

        private Uri _originalUri;
        public Uri OriginalUri { get { return _originalUri; } set { Set(ref _originalUri, value); } }

        /// <summary>
        /// Nullable, so a game can have no promotion time; AvailableTime and ReleaseDate work the
        /// same way.
        /// </summary>
        private DateTime? _promotionTime;
        public DateTime? PromotionTime { get { return _promotionTime; } set { Set(ref _promotionTime, value); } }

        private bool _isReleased;
        public bool IsReleased { get { return _isReleased; } set { Set(ref _isReleased, value); } }

        private bool _isUnshelved;
        public bool IsUnshelved { get { return _isUnshelved; } set { Set(ref _isUnshelved, value); } }

        private DateTime? _availableTime;
        public DateTime? AvailableTime { get { return _availableTime; } set { Set(ref _availableTime, value); } }

        private bool _isRecommended;
        public bool IsRecommended { get { return _isRecommended; } set { Set(ref _isRecommended, value); } }

        /// <summary>
        /// IsAlreadyOwn, IsInterested, IsUserOwned and IsUserInterested are four separate fields,
        /// and setting one leaves the others unchanged.
        /// </summary>
        private bool _isAlreadyOwn;
        public bool IsAlreadyOwn { get { return _isAlreadyOwn; } set { Set(ref _isAlreadyOwn, value); } }

        private bool _isInterested;
        public bool IsInterested { get { return _isInterested; } set { Set(ref _isInterested, value); } }

        private bool _isUserOwned;
        public bool IsUserOwned { get { return _isUserOwned; } set { Set(ref _isUserOwned, value); } }

        private bool _isUserInterested;
        public bool IsUserInterested { get { return _isUserInterested; } set { Set(ref _isUserInterested, value); } }

        private GameDistributors _userOwnedGamePlatform;
        public GameDistributors UserOwnedGamePlatform { get { return _userOwnedGamePlatform; } set { Set(ref _userOwnedGamePlatform, value); } }

        private string _userOwnedGamePlatformUrl;
        public string UserOwnedGamePlatformUrl { get { return _userOwnedGamePlatformUrl; } set { Set(ref _userOwnedGamePlatformUrl, value); } }

        private bool _isInWishlist;
        public bool IsInWishlist { get { return _isInWishlist; } set { Set(ref _isInWishlist, value); } }

        private bool _isCurrentRegionSupported;
        public bool IsCurrentRegionSupported { get { return _isCurrentRegionSupported; } set { Set(ref _isCurrentRegionSupported, value); } }

        private bool _isShowCouponCount;
        public bool IsShowCouponCount { get { return _isShowCouponCount; } set { Set(ref _isShowCouponCount, value); } }

        /// <summary>
        /// The prices are doubles, and the currency is kept apart as an ISO symbol string, so the
        /// two must be read together.
        /// </summary>
        private double _sourceOriginalPrice;
        public double SourceOriginalPrice { get { return _sourceOriginalPrice; } set { Set(ref _sourceOriginalPrice, value); } }

        private double _sourceDiscountPrice;
        public double SourceDiscountPrice { get { return _sourceDiscountPrice; } set { Set(ref _sourceDiscountPrice, value); } }

        private string _isoCurrencySymbol;
        public string ISOCurrencySymbol { get { return _isoCurrencySymbol; } set { Set(ref _isoCurrencySymbol, value); } }

        private string _couponShortTitle;
        public string CouponShortTitle { get { return _couponShortTitle; } set { Set(ref _couponShortTitle, value); } }

        private string _developer;
        public string Developer { get { return _developer; } set { Set(ref _developer, value); } }

        private string _publisher;
        public string Publisher { get { return _publisher; } set { Set(ref _publisher, value); } }

        private DateTime? _releaseDate;
        public DateTime? ReleaseDate { get { return _releaseDate; } set { Set(ref _releaseDate, value); } }

        private string _supportedLanguage;
        public string SupportedLanguage { get { return _supportedLanguage; } set { Set(ref _supportedLanguage, value); } }

        private string _promotionOldCouponInstruction;
        public string PromotionOldCouponInstruction { get { return _promotionOldCouponInstruction; } set { Set(ref _promotionOldCouponInstruction, value); } }

        private Uri _promotionCoverUrl;
        public Uri PromotionCoverUrl { get { return _promotionCoverUrl; } set { Set(ref _promotionCoverUrl, value); } }

        private Uri _promotionBackgroundUrl;
        public Uri PromotionBackgroundUrl { get { return _promotionBackgroundUrl; } set { Set(ref _promotionBackgroundUrl, value); } }

        private PromotionTypes _promotionType;
        public PromotionTypes PromotionType { get { return _promotionType; } set { Set(ref _promotionType, value); } }

        private string _promotionCouponSourceUrl;
        public string PromotionCouponSourceUrl { get { return _promotionCouponSourceUrl; } set { Set(ref _promotionCouponSourceUrl, value); } }

        private OldCouponTypes _promotionOldCouponType;
        public OldCouponTypes PromotionOldCouponType { get { return _promotionOldCouponType; } set { Set(ref _promotionOldCouponType, value); } }

        /// <summary>
        /// PromotionCouponType defaults to CouponTypes.Normal and PromotionOldCouponType to
        /// OldCouponTypes.Unkown, both of which are 0.
        /// </summary>
        private CouponTypes _promotionCouponType;
        public CouponTypes PromotionCouponType { get { return _promotionCouponType; } set { Set(ref _promotionCouponType, value); } }

        private string _promotionCouponDescription;
        public string PromotionCouponDescription { get { return _promotionCouponDescription; } set { Set(ref _promotionCouponDescription, value); } }

        private string _promotionTitle;
        public string PromotionTitle { get { return _promotionTitle; } set { Set(ref _promotionTitle, value); } }

        private int _promotionOldCouponID;
        public int PromotionOldCouponID { get { return _promotionOldCouponID; } set { Set(ref _promotionOldCouponID, value); } }

        private string _humbleBundleTitle;
        public string HumbleBundleTitle { get { return _humbleBundleTitle; } set { Set(ref _humbleBundleTitle, value); } }

        private int _humbleBundleGameCount;
        public int HumbleBundleGameCount { get { return _humbleBundleGameCount; } set { Set(ref _humbleBundleGameCount, value); } }

        private bool _isGiveaway;
        public bool IsGiveaway { get { return _isGiveaway; } set { Set(ref _isGiveaway, value); } }

        private string _giveawayUrl;
        public string GiveawayUrl { get { return _giveawayUrl; } set { Set(ref _giveawayUrl, value); } }

        private bool _isGiveawayRequirementAchieved;
        public bool IsGiveawayRequirementAchieved { get { return _isGiveawayRequirementAchieved; } set { Set(ref _isGiveawayRequirementAchieved, value); } }

        /// <summary>
        /// Each list starts out empty, so it is non-null on a new Game unless a setter assigns
        /// null. Adding items changes the existing collection, while assigning a new one goes
        /// through Set.
        /// </summary>
        private ObservableCollection<GameGenres> _genres = new ObservableCollection<GameGenres>();
        public ObservableCollection<GameGenres> Genres { get { return _genres; } set { Set(ref _genres, value); } }

        private ObservableCollection<Rating> _ratings = new ObservableCollection<Rating>();
        public ObservableCollection<Rating> Ratings { get { return _ratings; } set { Set(ref _ratings, value); } }

        private ObservableCollection<Screenshot> _screenshots = new ObservableCollection<Screenshot>();
        public ObservableCollection<Screenshot> Screenshots { get { return _screenshots; } set { Set(ref _screenshots, value); } }

        private ObservableCollection<Video> _videos = new ObservableCollection<Video>();
        public ObservableCollection<Video> Videos { get { return _videos; } set { Set(ref _videos, value); } }

        private ObservableCollection<Deal> _deals = new ObservableCollection<Deal>();
        public ObservableCollection<Deal> Deals { get { return _deals; } set { Set(ref _deals, value); } }

        private ObservableCollection<string> _wishlistSyncSources = new ObservableCollection<string>();
        public ObservableCollection<string> WishlistSyncSources { get { return _wishlistSyncSources; } set { Set(ref _wishlistSyncSources, value); } }

        /// <summary>
        /// Holds only what is assigned to it; nothing in Game fills it from Deals.
        /// </summary>
        private Deal _bestDeal;
        public Deal BestDeal { get { return _bestDeal; } set { Set(ref _bestDeal, value); } }

        private Metacritic _metacritic;
        public Metacritic Metacritic { get { return _metacritic; } set { Set(ref _metacritic, value); } }

        /// <summary>
        /// The best deal among a game's deals: the one from the distributor the store names in bestDeal,
        /// else the cheapest; without deals, bestDeal itself.
        /// </summary>
        public static Deal GetBestDeal(Deal bestDeal, IEnumerable<Deal> deals)
        {
            // A null deals argument counts as no deals. Null entries are removed, so the
            // Distributor and DiscountPrice lookups below never touch null. ToList reads the
            // sequence once, before it is searched twice.
            var list = deals == null ? new List<Deal>() : deals.Where(p => p != null).ToList();
            // Example: with deals Steam at 10 and GOG at 8 and a bestDeal naming Steam, the Steam
            // deal at 10 is returned, because a distributor match wins over price. With a bestDeal
            // naming Origin (not in the list), or a null bestDeal, the GOG deal at 8 is returned.
            // The result is the list's element, not bestDeal itself. Since the list holds no
            // nulls, the cheapest step yields a deal whenever the list is non-empty, so bestDeal
            // is returned only for an empty list and may be null. OrderBy is stable, so among
            // equal prices the earliest deal wins.
            return list.FirstOrDefault(p => bestDeal != null && p.Distributor == bestDeal.Distributor)
                ?? list.OrderBy(p => p.DiscountPrice).FirstOrDefault()
                ?? bestDeal;
        }
    }
}
