/*
 * Declares the contract for an asynchronous client of a remote game store service, and the shapes
 * of the replies it returns. Every query or update returns a Task of IGameStoreResponse. Its
 * Status, Description, Exception and HttpStatusCode describe the outcome, and the generic form
 * adds Data for calls that yield a value. Beside the service calls, the client exposes an idle
 * flag with a change event, WaitAsync and CancelAsync for pending work, and ResetBaseUrl to set
 * the server address as a string. Many calls that concern one user take that user's account string
 * as an argument.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Ixtelin.GameStore.Models;

namespace Ixtelin.GameStore
{
    public interface IGameStoreClient
    {
        bool IsIdle { get; }

        Task WaitAsync();

        /// <summary>
        /// The limit is an int count of milliseconds, so the longest limit that can be expressed is
        /// int.MaxValue, 2,147,483,647 ms, about 24.8 days.
        /// </summary>
        Task WaitAsync(int millisecondsTimeout);

        Task CancelAsync();

        /// <summary>
        /// A plain EventHandler carries no new value in its arguments, so a subscriber must read
        /// IsIdle again to learn the current state.
        /// </summary>
        event EventHandler IsIdleChanged;

        void ResetBaseUrl(string url);

        Task<IGameStoreResponse<DateTime>> GetServerTimeAsync();

        Task<IGameStoreResponse<LoginResult>> LoginAsync(string ixtelinAccount, string id, string token, string nickName);

        Task<IGameStoreResponse<IEnumerable<FeatureGame>>> GetFeatureGamesAsync(string userAccount);

        Task<IGameStoreResponse<IEnumerable<Game>>> GetCategoryGamesAsync(int id, string name, string userAccount, int pageIndex, int pageSize);

        /// <summary>
        /// Only category is nullable and can be left out. Sort and expireTimeType always carry a
        /// value, and ExpireTimeTypes has no member 0, so default(ExpireTimeTypes) is not a named
        /// option.
        /// </summary>
        Task<IGameStoreResponse<IEnumerable<Game>>> GetGamesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors,
            string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType, bool containsFreeGame, string userAccount, int timezoneOffset,
            bool isHideOwned, int page, int pageSize);

        /// <summary>
        /// Takes the same filters as GetGamesAsync except isHideOwned, and adds isUserInteresting
        /// and a gameId.
        /// </summary>
        Task<IGameStoreResponse<IEnumerable<Game>>> GetRecommendedGamesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors,
           string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType, bool containsFreeGame, string userAccount, int timezoneOffset, bool isUserInteresting, int gameId,
           int page, int pageSize);

        Task<IGameStoreResponse<Game>> GetGameDetailAsync(int id);

        Task<IGameStoreResponse<IEnumerable<Deal>>> GetDealsAsync(int gameID);

        Task<IGameStoreResponse<BundleInfo>> GetBundleInfoAsync(int bundleID, string userAccount);

        /// <summary>
        /// Returns the non-generic response, so the caller learns only the outcome and gets no
        /// Data.
        /// </summary>
        Task<IGameStoreResponse> UpdateDealAsync(DealSource dealSource);

        /// <summary>
        /// GameStoreParameters.CommentParentIDNone (-1) is the constant this library defines for a
        /// comment without a parent.
        /// </summary>
        Task<IGameStoreResponse<GameStoreListResult<Comment>>> GetCommentsAsync(int gameID, CommentTypes type, int parentID, string userAccount, int page, int pageSize);

        Task<IGameStoreResponse<Comment>> GetReviewAsync(int gameID, string userAccount);

        Task<IGameStoreResponse<IEnumerable<Rating>>> GetRatingsAsync(int gameID);

        Task<IGameStoreResponse<Comment>> GetCommentAsync(int id, string userAccount);

        Task<IGameStoreResponse<Comment>> AddCommentAsync(Comment comment, string userAccount);

        Task<IGameStoreResponse> UpdateCommentAsync(Comment comment, string userAccount);

        Task<IGameStoreResponse> MarkCommentUsefulAsync(int id, CommentUsefulMarks mark, string userAccount);

        Task<IGameStoreResponse> MarkCommentInappropriateAsync(int id, bool mark, string userAccount);

        /// <summary>
        /// Takes the same filter set as GetGamesAsync, but it is paged by offset and length instead
        /// of page and pageSize, and it has no isHideOwned flag.
        /// </summary>
        Task<IGameStoreResponse<IEnumerable<Game>>> GetWishesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors,
        string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType, bool containsFreeGame, string userAccount, int timezoneOffset, int offset, int length);

        Task<IGameStoreResponse<bool>> IsWishAsync(string userAccount, int gameID);

        Task<IGameStoreResponse> AddWishAsync(string userAccount, int gameId);

        Task<IGameStoreResponse> RemoveWishAsync(string userAccount, int gameId);

        Task<IGameStoreResponse> UpdateUserProfileAsync(string userAccount, User user);

        Task<IGameStoreResponse> UpdateUserSettingsAsync(string userAccount, UserSettings settings);

        Task<IGameStoreResponse<UserSettings>> GetUserSettingsAsync(string userAccount);

        Task<IGameStoreResponse<NewestVersionInfo>> GetNewestVersionInfoAsync();

        Task<IGameStoreResponse<IEnumerable<Promotion>>> GetPromotionsAsync();

        Task<IGameStoreResponse<CouponResult>> GetCouponAsync(int couponId, string userAccount);

        Task<IGameStoreResponse<IEnumerable<string>>> GetSearchTipsAsync(string key, int count);

        Task<IGameStoreResponse<IEnumerable<string>>> GetWishlistSearchTipsAsync(string key, int count, string account);

        Task<IGameStoreResponse<IEnumerable<string>>> GetRecommendedSearchTipsAsync(string key, int count, string account);

        Task<IGameStoreResponse<IEnumerable<DistributorClient>>> GetDistributorClientsAsync();

        Task<IGameStoreResponse> AddGameCoverFeedbackAsync(string userAccount, int gameId, GameCoverQualities quality, string comment);

        Task<IGameStoreResponse> SetGameMarkAsync(string userAccount, int gameId, bool isUserInteresting, bool isAreadyOwn);

        Task<IGameStoreResponse<IEnumerable<ExchangeRateInfo>>> GetExchangeRates();

        Task<IGameStoreResponse<IEnumerable<RegionCountryMappingItem>>> GetRegionCountryMapping();

        Task<IGameStoreResponse<bool>> IsServerPrepeared();

        Task<IGameStoreResponse<string>> GetUserRegion(string account);

        Task<IGameStoreResponse> SetUserRegion(string account, string region);

        Task<IGameStoreResponse<Metacritic>> GetMetacritic(int gameId);

        Task<IGameStoreResponse> ImportWishlist(string platform, string userAccount, string openid);

        Task<IGameStoreResponse<ImportWishlistStatus>> GetImportWishlistStatus(string platform, string userAccount);

        Task<IGameStoreResponse<ImportWishlistConnectStatus>> GetImportWishlistConnectStatus(string userAccount);

        Task<IGameStoreResponse> DisableImportWishlist(string distributor, string userAccount);

        Task<IGameStoreResponse<ImportWishlistResult>> GetImportWishlistResult(string userAccount, GamePlatformSyncOptions syncOption);

        Task<IGameStoreResponse<IEnumerable<Coupon>>> GetGameCoupons(int gameId);

        Task<IGameStoreResponse<IEnumerable<Category>>> GetCategories();

        Task<IGameStoreResponse> SetUserLastLanguage(string language);

        Task<IGameStoreResponse> SetUserLastCurrency(string currency);

        Task<IGameStoreResponse<CortexDependency>> GetCortexDependency();

        /// <summary>
        /// onlyOwned is a PromotionFilters value, All (0) or Owned (1), not a bool.
        /// </summary>
        Task<IGameStoreResponse<IEnumerable<Game>>> GetAllPromotionsAsync(PromotionFilters onlyOwned);

        Task<IGameStoreResponse<Game>> GetGame(int id);

        Task<IGameStoreResponse<HumbleBundle>> GetHumbleBundle(int id);

        Task<IGameStoreResponse> SetGamePlatformSyncConfig(string platformName, GamePlatformSyncOptions syncOption, bool isEnable);

        Task<IGameStoreResponse<WishlistShareInfo>> GetWishlistShareInfo();

        Task<IGameStoreResponse<IEnumerable<Game>>> GetOwnedGames(int pageIndex, int pageSize);

        Task<IGameStoreResponse> Heartbeat();

        Task<IGameStoreResponse> PostStreamingUserData(StreamingActions action, string sessionID, string serviceType, string gameName, string externalDevice);

        Task<IGameStoreResponse<BetaVersionInfo>> GetBetaVersionInfo();
    }

    /// <summary>
    /// All four members have setters, so any holder of the response can overwrite the outcome it
    /// reports.
    /// </summary>
    public interface IGameStoreResponse
    {
        /// <summary>
        /// Success is 0, so a response whose Status was never assigned reads as successful.
        /// </summary>
        GameStoreResponseStatuses Status { get; set; }

        string Description { get; set; }

        Exception Exception { get; set; }

        HttpStatusCode HttpStatusCode { get; set; }
    }

    public interface IGameStoreResponse<T> : IGameStoreResponse
    {
        /// <summary>
        /// An unassigned Data holds default(T): null for reference types and false for
        /// IsWishAsync's bool.
        /// </summary>
        T Data { get; set; }
    }

    public static class GameStoreParameters
    {
        public const int CommentParentIDNone = -1;
    }

    /// <summary>
    /// The members after Success take the values 1 to 14 in order, from Cancel = 1 to None = 14.
    /// Inserting a member shifts the numbers of every member that follows it.
    /// </summary>
    public enum GameStoreResponseStatuses
    {
        Success = 0,
        Cancel,
        TimeOut,
        Failed,
        ParameterError,
        HttpError,
        Exception,
        Busy,
        TooOften,
        AccountFrozen,
        NotReviewAccount,
        ServerMaintaining,
        ServerIsPreparing,
        ClientVersionIncompatible,
        None
    }
}
