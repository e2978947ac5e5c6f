/*
 * Declares the store operations the view models call: sign-in and server time, catalog queries and
 * search tips, deals and coupons, comments and ratings, the wish list and its import from other
 * platforms, the user's profile, settings and region, and a busy state that callers can wait on or
 * cancel. Most operations are asynchronous and return an IGameStoreResponse, whose Status is
 * compared with GameStoreResponseStatuses.Success by callers such as NotInstalledGameService.
 * GetServerTime, GetRegionInfo, GetRegionServerState and ClearWishlistSearchTips answer
 * synchronously, and ImportWishlist and SetGamePlatformSyncConfig yield a bare bool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;

namespace Ixtelin.Evnelia.Services.GameStore
{
    /// <summary>
    ///     The game store client the view models use: the store calls of the signed-in user, in the current region.
    /// </summary>
    public interface IGameStoreClientEx
    {
        bool IsLogin { get; }

        int CurrentUserID { get; }

        /// <summary>
        /// Change notification for IsIdle, which callers can use instead of polling the property.
        /// </summary>
        event EventHandler IsIdleChanged;

        bool IsIdle { get; }

        Task WaitAsync();

        /// <summary>
        /// Overload of WaitAsync bounded by a timeout given in milliseconds.
        /// </summary>
        Task WaitAsync(int millisecondsTimeout);

        Task CancelAsync();

        /// <summary>
        /// Returns the time wrapped in a response; isRefresh is passed through to the
        /// implementation.
        /// </summary>
        Task<IGameStoreResponse<DateTime>> UpdateServerTimeAsync(bool isRefresh);

        /// <summary>
        /// Synchronous counterpart of UpdateServerTimeAsync that returns the DateTime directly,
        /// with no response status to check.
        /// </summary>
        DateTime GetServerTime();

        Task<IGameStoreResponse<LoginResult>> LoginAsync();

        Task<IGameStoreResponse<IEnumerable<FeatureGame>>> GetFeatureGamesAsync();

        /// <summary>
        /// The category is identified by both id and name, and the result is paged by pageIndex and
        /// pageSize.
        /// </summary>
        Task<IGameStoreResponse<IEnumerable<Game>>> GetCategoryGamesAsync(int id, string name, int pageIndex, int pageSize);

        /// <summary>
        /// Filtered catalog query: the category is nullable, the enumerations narrow genres,
        /// distributors and game types, and page with pageSize select the slice.
        /// </summary>
        Task<IGameStoreResponse<IEnumerable<Game>>> GetGamesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors, string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType, bool containsFreeGame, bool isHideOwned, int page, int pageSize);

        /// <summary>
        /// Takes the same filters as GetGamesAsync, but with isUserInteresting and a gameId in
        /// place of isHideOwned.
        /// </summary>
        Task<IGameStoreResponse<IEnumerable<Game>>> GetRecommendedGamesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors, string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType, bool containsFreeGame, bool isUserInteresting, int gameId, int page, int pageSize);

        /// <summary>
        /// Of the two overloads, this one returns the game for an ID; the one taking a Game returns
        /// a bare response with no payload.
        /// </summary>
        Task<IGameStoreResponse<Game>> GetGameDetailAsync(int id);

        Task<IGameStoreResponse> GetGameDetailAsync(Game game);

        Task<IGameStoreResponse<IEnumerable<Deal>>> GetDealsAsync(int gameID);

        Task<IGameStoreResponse<BundleInfo>> GetBundleInfoAsync(int bundleID);

        Task<IGameStoreResponse> UpdateDealAsync(DealSource dealSource);

        Task<IGameStoreResponse<GameStoreListResult<Comment>>> GetCommentsAsync(int gameID, CommentTypes type, int parentID, int page, int pageSize);

        Task<IGameStoreResponse<Comment>> GetCommentAsync(int id);

        Task<IGameStoreResponse<Comment>> GetReviewAsync(int gameID);

        Task<IGameStoreResponse<IEnumerable<Rating>>> GetRatingsAsync(int gameID);

        Task<IGameStoreResponse<Comment>> AddCommentAsync(Comment comment);

        Task<IGameStoreResponse> UpdateCommentAsync(Comment comment);

        Task<IGameStoreResponse> MarkCommentUsefulAsync(int id, CommentUsefulMarks mark);

        Task<IGameStoreResponse> MarkCommentInappropriateAsync(int id, bool mark);

        /// <summary>
        /// Unlike the catalog queries, the wish list is paged by startIndex and countPerQuery
        /// rather than by page and pageSize.
        /// </summary>
        Task<IGameStoreResponse<IEnumerable<Game>>> GetWishesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors, string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType, bool isIncludeFreePlay, int startIndex, int countPerQuery);

        Task<IGameStoreResponse<bool>> IsWishAsync(int gameID);

        Task<IGameStoreResponse> AddWishAsync(int gameId);

        Task<IGameStoreResponse> RemoveWishAsync(int gameId);

        Task<IGameStoreResponse> UpdateUserProfileAsync(Ixtelin.GameStore.Models.User user);

        Task<IGameStoreResponse> UpdateUserSettingsAsync(UserSettings settings);

        Task<IGameStoreResponse<UserSettings>> GetUserSettingsAsync(bool useCache);

        Task<IGameStoreResponse<NewestVersionInfo>> GetNewestVersionInfoAsync();

        Task<IGameStoreResponse<IEnumerable<Promotion>>> GetPromotionsAsync();

        Task<IGameStoreResponse<CouponResult>> GetCouponAsync(int couponId);

        Task<IGameStoreResponse<IEnumerable<string>>> GetSearchTipsAsync(string key);

        Task<IGameStoreResponse<IEnumerable<string>>> GetWishlistSearchTipsAsync(string key);

        Task<IGameStoreResponse<IEnumerable<string>>> GetRecommendedSearchTipsAsync(string key);

        Task<IGameStoreResponse<IEnumerable<DistributorClient>>> GetDistributorClientsAsync();

        Task<IGameStoreResponse> AddGameCoverFeedbackAsync(int gameId, GameCoverQualities quality, string comment);

        /// <summary>
        /// Sets both flags of a game for the user in one call;
        /// NotInstalledGameService.RemoveOwnedGame passes false as the third argument and keeps the
        /// game's current interest flag.
        /// </summary>
        Task<IGameStoreResponse> SetGameMarkAsync(int gameId, bool isUserInteresting, bool isAreadyOwn);

        Task<IGameStoreResponse<IEnumerable<Category>>> GetCategories();

        Task<IGameStoreResponse<IEnumerable<RegionCountryMappingItem>>> GetRegionCountryMapping();

        /// <summary>
        /// GetUserRegionAsync and SetUserRegionAsync both take the account as a string, and the
        /// region travels as a string too.
        /// </summary>
        Task<IGameStoreResponse<string>> GetUserRegionAsync(string account);

        /// <summary>
        /// Answers synchronously with a RegionInfo for the given name.
        /// </summary>
        RegionInfo GetRegionInfo(string name);

        Task<IGameStoreResponse> SetUserRegionAsync(string account, string region);

        Task<IGameStoreResponse<bool>> IsServerPrepeared();

        Task<IGameStoreResponse> SetUserLastLanguage(string language);

        Task<IGameStoreResponse> Init();

        /// <summary>
        /// InitExchangeRates and InitRegion take a setting string, and like Init return only a
        /// status.
        /// </summary>
        Task<IGameStoreResponse> InitExchangeRates(string currencySetting);

        Task<IGameStoreResponse> InitRegion(string regionSetting);

        ServerStates GetRegionServerState(string twoletterISORegionName);

        void ClearWishlistSearchTips();

        Task<IGameStoreResponse<Metacritic>> GetMetascritic(int gameId);

        /// <summary>
        /// Reports a plain bool instead of a response object, so callers get no status detail on
        /// failure.
        /// </summary>
        Task<bool> ImportWishlist(string platform, string openid);

        /// <summary>
        /// The platform here is the settings model's ThirdpartWishlistPlatforms, while
        /// ImportWishlist and GetImportWishlistStatus take the platform as a string.
        /// </summary>
        Task<bool> SetGamePlatformSyncConfig(Ixtelin.Evnelia.Model.Settings.ThirdpartWishlistPlatforms platform, GamePlatformSyncOptions syncOption, bool isEnable);

        Task<IGameStoreResponse<ImportWishlistStatus>> GetImportWishlistStatus(string platform);

        Task<IGameStoreResponse<ImportWishlistConnectStatus>> GetImportWishlistConnectStatus();

        Task<IGameStoreResponse<WishlistShareInfo>> GetWishlistShareInfo();

        Task<IGameStoreResponse> DisableImportWishlist(string distributor);

        Task<IGameStoreResponse<ImportWishlistResult>> GetImportWishlistResult();

        Task<IGameStoreResponse<IEnumerable<Coupon>>> GetGameCoupons(int gameID);

        Task<IGameStoreResponse<CortexDependency>> GetCortextDependency();

        /// <summary>
        /// The parameter named onlyOwned is a PromotionFilters value, not a bool.
        /// </summary>
        Task<IGameStoreResponse<IEnumerable<Game>>> GetAllPromotionsAsync(PromotionFilters onlyOwned);

        Task<IGameStoreResponse<HumbleBundle>> GetHumbleBundle(int id);

        Task<IGameStoreResponse<Game>> GetGame(int id);

        /// <summary>
        /// Owned games are paged by pageIndex and pageSize.
        /// </summary>
        Task<IGameStoreResponse<IEnumerable<Game>>> GetOwnedGames(int pageIndex, int pageSize);

        Task<IGameStoreResponse> Heartbeat();

        Task<IGameStoreResponse> PostStreamingUserData(StreamingActions action, string sessionID, string serviceType, string gameName, string externalDevice);

        Task<IGameStoreResponse<BetaVersionInfo>> GetBetaVersionInfo();
    }
}
