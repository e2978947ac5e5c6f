/*
 * Turns each store call into a RestSharp request. Every Create method names its action and passes
 * alternating parameter names and values to Get or Post, which both funnel into Create. Values go
 * through ToText: booleans become 1 or 0, enums their integer, collections comma-joined lists and
 * anything else invariant-culture text, while null values are left out entirely. The three list
 * calls share the Filters prefix and only append their own paging pairs. Times are shifted by the
 * offset that SetServerTime records; until it runs, times go out by the local clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ixtelin.GameStore.Models;
using RestSharp;

namespace Ixtelin.GameStore.Helpers
{
    /// <summary>
    /// Builds the store requests: every call goes to the base address as
    /// ?r=GameStore_{apiVersion}/{action}&amp;version={clientVersion}, reads as GET (parameters in the query),
    /// changes as POST (parameters in the form body).
    /// </summary>
    internal class RequestHelper
    {
        private const string Controller = "GameStore";

        /// <summary>
        /// Both versions are escaped into every resource path; null becomes empty, giving for
        /// example GameStore_/action.
        /// </summary>
        private readonly string _apiVersion;
        private readonly string _clientVersion;
        /// <summary>
        /// Zero until SetServerTime runs, so early times use the local clock unchanged.
        /// </summary>
        private TimeSpan _serverTimeOffset = TimeSpan.Zero;

        public RequestHelper(string apiVersion, string clientVersion)
        {
            _apiVersion = apiVersion ?? string.Empty;
            _clientVersion = clientVersion ?? string.Empty;
        }

        /// <summary>
        /// Records the server's clock (UTC), so that times sent later are in the server's time.
        /// </summary>
        public void SetServerTime(DateTime serverTime)
        {
            // Only a Local time is converted; an Unspecified one is taken as UTC already. Example:
            // the server reports 10:00:05 UTC while the local UTC clock reads 10:00:00, so the
            // offset is +5 seconds.
            DateTime utc = serverTime.Kind == DateTimeKind.Local ? serverTime.ToUniversalTime() : serverTime;
            // Each call replaces the previous offset.
            _serverTimeOffset = utc - DateTime.UtcNow;
        }

        #region Account, user and settings

        public RestRequest CreateGetServerTimeRequest()
        {
            return Get("getServerTime");
        }

        public RestRequest CreateIxtelinAccountRequest(string account, string id, string token, string nickName)
        {
            // As a POST, the token goes in the form body, not the query string.
            return Post("login", "account", account, "id", id, "token", token, "nickname", nickName);
        }

        public RestRequest CreateUpdateNickNameRequest(string account, string nickName)
        {
            return Post("updateNickName", "account", account, "nickname", nickName);
        }

        public RestRequest CreateGetUserSettingRequest(string account)
        {
            return Get("getUserSetting", "account", account);
        }

        public RestRequest CreateSetUserSettingRequest(string account, InnerUserSettings settings)
        {
            // settings must not be null; any of its values that is null is dropped from the form
            // rather than sent empty.
            return Post("setUserSetting", "account", account, "location", settings.Location, "language", settings.Language,
                "currency", settings.Currency, "notice", settings.Notice, "newsletter", settings.Newsletter,
                "syncCortexGames", settings.SyncCortexGames, "wishlistPolicy", settings.WishlistPolicy);
        }

        public RestRequest CreateGetUserLastLocation(string account)
        {
            return Get("getUserLastLocation", "account", account);
        }

        public RestRequest CreateSetUserLastLocation(string account, string location)
        {
            return Post("setUserLastLocation", "account", account, "location", location);
        }

        /// <summary>
        /// Unlike the other user setters, language and currency carry no account parameter.
        /// </summary>
        public RestRequest CreateSetUserLastLanguage(string language)
        {
            return Post("setUserLastLanguage", "language", language);
        }

        public RestRequest CreateSetUserLastCurrencyRequest(string currency)
        {
            return Post("setUserLastCurrency", "currency", currency);
        }

        public RestRequest CreateSetUserCortexSignRequest(DateTime time)
        {
            // The time is converted to UTC, shifted to the server clock and sent as text ending in
            // Z.
            return Post("setUserCortexSign", "time", ToServerTime(time));
        }

        public RestRequest CreateSetCortexStreamingSignRequest(DateTime time, StreamingActions action, string serviceType, string sessionId, string gameName, string externalDevice)
        {
            // action is sent as its integer value; null strings, such as a missing externalDevice,
            // are omitted.
            return Post("setCortexStreamingSign", "time", ToServerTime(time), "action", action, "serviceType", serviceType,
                "sessionId", sessionId, "gameName", gameName, "externalDevice", externalDevice);
        }

        #endregion

        #region Catalogue

        public RestRequest CreateGetFeatureGameListRequest(string account)
        {
            return Get("getFeatureGameList", "account", account);
        }

        public RestRequest CreateGetCategory()
        {
            return Get("getCategory");
        }

        public RestRequest CreateGetGameCategoryListRequest(int categoryId, string name, string account, int page, int pageSize)
        {
            // A null name is omitted, while the numeric category and paging values are always
            // sent.
            return Get("getGameCategoryList", "categoryId", categoryId, "name", name, "account", account, "page", page, "pageSize", pageSize);
        }

        public RestRequest CreateGetAllGamesRequest(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors,
            string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType,
            bool containsFreeGame, string account, int timezoneOffset, bool isHideOwned, int page, int pageSize)
        {
            // The ten filter pairs come first, then hideOwned and the page pair; a null category
            // or null genre list drops just that parameter.
            return Get("getAllGames", Filters(category, genres, distributors, key, sort, gameTypes, expireTimeType, containsFreeGame, account, timezoneOffset)
                .Concat(new object[] { "hideOwned", isHideOwned, "page", page, "pageSize", pageSize }).ToArray());
        }

        public RestRequest CreateGetRecommendListRequest(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors,
            string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType,
            bool containsFreeGame, string account, int timezoneOffset, bool isUserInteresting, int itemId, int page, int pageSize)
        {
            // Same filter prefix as getAllGames; interesting and itemId follow, then the page
            // pair.
            return Get("getRecommendList", Filters(category, genres, distributors, key, sort, gameTypes, expireTimeType, containsFreeGame, account, timezoneOffset)
                .Concat(new object[] { "interesting", isUserInteresting, "itemId", itemId, "page", page, "pageSize", pageSize }).ToArray());
        }

        public RestRequest CreateGetAllUserOwnedGamesRequest(int page, int pageSize)
        {
            // Carries no account parameter, only paging.
            return Get("getAllUserOwnedGames", "page", page, "pageSize", pageSize);
        }

        public RestRequest CreateGetItemInfoByIdRequest(int itemId)
        {
            return Get("getItemInfoById", "itemId", itemId);
        }

        public RestRequest CreateGetGameExtensionInfoRequest(int itemId)
        {
            return Get("getGameExtensionInfo", "itemId", itemId);
        }

        public RestRequest CreateGetGameDistributorPriceRequest(int itemId)
        {
            return Get("getGameDistributorPrice", "itemId", itemId);
        }

        public RestRequest CreateGetBundleGameListRequest(int bundleId, string account)
        {
            // The bundle id is sent under the itemId name.
            return Get("getBundleGameList", "itemId", bundleId, "account", account);
        }

        public RestRequest CreategetHumblebundleBundleDetailsRequest(int itemId)
        {
            return Get("getHumblebundleBundleDetails", "itemId", itemId);
        }

        public RestRequest CreateGetMetacriticRequest(int itemId)
        {
            return Get("getMetacritic", "itemId", itemId);
        }

        public RestRequest CreateGetSearchKeyListRequest(string key, int count)
        {
            return Get("getSearchKeyList", "key", key, "count", count);
        }

        public RestRequest CreategetWishlistSearchKeyListRequest(string key, int count, string account)
        {
            return Get("getWishlistSearchKeyList", "key", key, "count", count, "account", account);
        }

        public RestRequest CreateGetRecommendedSearchKeyListRequest(string account, string key, int count)
        {
            return Get("getRecommendedSearchKeyList", "account", account, "key", key, "count", count);
        }

        public RestRequest CreateRecommendMarkItemRequest(string account, int itemId, bool isUserInteresting, bool isAlreadyOwn)
        {
            return Post("recommendMarkItem", "account", account, "itemId", itemId, "interesting", isUserInteresting, "owned", isAlreadyOwn);
        }

        public RestRequest CreateUpdatePriceRequest(string account, int dealId, double price, string sourceUrl)
        {
            // price is written with the invariant culture, so 12.5 is sent as 12.5 even where the
            // local decimal separator is a comma.
            return Post("updatePrice", "account", account, "dealId", dealId, "price", price, "url", sourceUrl);
        }

        public RestRequest CreateCoverFeedBackRequest(string account, int itemId, GameCoverQualities quality, string comment)
        {
            // quality goes out as its enum integer; a null comment is left out.
            return Post("coverFeedBack", "account", account, "itemId", itemId, "quality", quality, "comment", comment);
        }

        #endregion

        #region Reviews

        public RestRequest CreateGetReviewListRequest(int itemId, string account, CommentTypes type, int parentId, int page, int pageSize)
        {
            // type is an enum and goes out as its integer; parentId is always sent, so the caller
            // supplies the value used for top-level reviews.
            return Get("getReviewList", "itemId", itemId, "account", account, "type", type, "parentId", parentId, "page", page, "pageSize", pageSize);
        }

        public RestRequest CreateGetUserReviewRequest(int itemId, string account)
        {
            return Get("getUserReview", "itemId", itemId, "account", account);
        }

        public RestRequest CreateGetCommentByIdRequest(int commentId, string account)
        {
            return Get("getCommentById", "commentId", commentId, "account", account);
        }

        public RestRequest CreateGetGameRatingRequest(int itemId)
        {
            return Get("getGameRating", "itemId", itemId);
        }

        public RestRequest CreateCreateReviewRequest(string account, int itemId, string title, int rating, string content)
        {
            return Post("createReview", "account", account, "itemId", itemId, "title", title, "rating", rating, "content", content);
        }

        public RestRequest CreateCreateCommentRequest(string account, int itemId, int parentId, string content)
        {
            return Post("createComment", "account", account, "itemId", itemId, "parentId", parentId, "content", content);
        }

        public RestRequest CreateMakeUsefulRequest(string account, int commentId, CommentUsefulMarks mark)
        {
            // mark is an enum sent as its integer, while FlagInappropriate's bool mark is sent as
            // 1 or 0.
            return Post("makeUseful", "account", account, "commentId", commentId, "mark", mark);
        }

        public RestRequest CreateFlagInappropriateRequest(string account, int commentId, bool mark)
        {
            return Post("flagInappropriate", "account", account, "commentId", commentId, "mark", mark);
        }

        #endregion

        #region Wishlist

        public RestRequest CreateGetWishListRequest(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors,
            string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType,
            bool containsFreeGame, string account, int timezoneOffset, int offset, int length)
        {
            // The wishlist pages by offset and length instead of page and pageSize, after the same
            // filter prefix.
            return Get("getWishList", Filters(category, genres, distributors, key, sort, gameTypes, expireTimeType, containsFreeGame, account, timezoneOffset)
                .Concat(new object[] { "offset", offset, "length", length }).ToArray());
        }

        public RestRequest CreateGetWishListStatusRequest(string account, int itemId)
        {
            return Get("getWishListStatus", "account", account, "itemId", itemId);
        }

        public RestRequest CreateAddWishListRequest(string account, int itemId)
        {
            return Post("addWishList", "account", account, "itemId", itemId);
        }

        public RestRequest CreateDeleteWishListRequest(string account, int itemId)
        {
            return Post("deleteWishList", "account", account, "itemId", itemId);
        }

        public RestRequest CreateGetWishlistShareInfoRequest()
        {
            return Get("getWishlistShareInfo");
        }

        public RestRequest CreateImportWishlistRequst(string platform, string account, string openId)
        {
            return Post("importWishlist", "platform", platform, "account", account, "openId", openId);
        }

        public RestRequest CreateGetImportWishlistStatusRequst(string platform, string account)
        {
            return Get("getImportWishlistStatus", "platform", platform, "account", account);
        }

        public RestRequest CreateGetImportWishlistConnectStatusRequst(string account)
        {
            return Get("getImportWishlistConnectStatus", "account", account);
        }

        public RestRequest CreateGetImportWishlistResultRequst(string account, GamePlatformSyncOptions syncOption)
        {
            // The sync option is sent under the importType name, as its integer.
            return Get("getImportWishlistResult", "account", account, "importType", syncOption);
        }

        public RestRequest CreateDisableImportWishlistRequst(string distributor, string account)
        {
            // The distributor argument goes out under the platform name.
            return Post("disableImportWishlist", "platform", distributor, "account", account);
        }

        public RestRequest CreateSetImportWishlistStatusRequest(string platform, GamePlatformSyncOptions syncOption, bool isEnable)
        {
            // enable goes out as 1 or 0.
            return Post("setImportWishlistStatus", "platform", platform, "importType", syncOption, "enable", isEnable);
        }

        #endregion

        #region Coupons and promotions

        public RestRequest CreateGetCouponRequest(int couponId, string account)
        {
            // Although named get, this one is a POST, so its parameters travel in the form body.
            return Post("getCoupon", "couponId", couponId, "account", account);
        }

        public RestRequest CreateGetItemNewCouponListRequst(int itemId)
        {
            return Get("getItemNewCouponList", "itemId", itemId);
        }

        public RestRequest CreateGetPromotionListRequest()
        {
            return Get("getPromotionList");
        }

        public RestRequest CreateGetAllPromotionListRequest(PromotionFilters filter)
        {
            // filter is an enum, sent as its integer.
            return Get("getAllPromotionList", "filter", filter);
        }

        #endregion

        #region Regions, versions and downloads

        public RestRequest CreateGetExchangeRateListRequest()
        {
            return Get("getExchangeRateList");
        }

        public RestRequest CreateGetSupportLocationListRequest()
        {
            return Get("getSupportLocationList");
        }

        public RestRequest CreateGetSupportLocationStatusRequest()
        {
            return Get("getSupportLocationStatus");
        }

        public RestRequest CreateGetNewestVersionRequest()
        {
            return Get("getNewestVersion");
        }

        public RestRequest CreateGetInviteUrlRequest()
        {
            return Get("getInviteUrl");
        }

        public RestRequest CreateGetDistributorClientListRequest()
        {
            return Get("getDistributorClientList");
        }

        public RestRequest CreateGetCortexDependencyRequest()
        {
            return Get("getCortexDependency");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns alternating names and values in a fixed order. Callers append their own pairs
        /// with Concat, so the array must keep an even length for the pairing in Create to line up.
        /// </summary>
        private static object[] Filters(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors,
            string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType,
            bool containsFreeGame, string account, int timezoneOffset)
        {
            // category is a nullable enum: with no value it boxes to null and is dropped; with a
            // value it is sent as its integer. The three lists become comma-joined integers.
            return new object[] { "category", category, "genres", genres, "distributors", distributors, "key", key, "sort", sort,
                "types", gameTypes, "expire", expireTimeType, "containsFree", containsFreeGame, "account", account, "timezoneOffset", timezoneOffset };
        }

        private RestRequest Get(string action, params object[] nameValues)
        {
            return Create(action, Method.GET, nameValues);
        }

        private RestRequest Post(string action, params object[] nameValues)
        {
            return Create(action, Method.POST, nameValues);
        }

        private RestRequest Create(string action, Method method, object[] nameValues)
        {
            // Example: apiVersion v2, action getCategory and client version 1.0 give
            // ?r=GameStore_v2/getCategory&version=1.0. The versions are escaped, while the action
            // name is inserted as is.
            string resource = string.Format("?r={0}_{1}/{2}&version={3}", Controller, Uri.EscapeDataString(_apiVersion), action, Uri.EscapeDataString(_clientVersion));
            var request = new RestRequest(resource, method);
            // Walks the array two at a time, name then value; a trailing name without a value is
            // ignored.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
            {
                string value = ToText(nameValues[i + 1]);
                // A null value adds no parameter at all, so the server sees the parameter as
                // absent rather than empty.
                if (value != null)
                {
                    // Each name must be a string, or this cast throws InvalidCastException.
                    request.AddParameter((string)nameValues[i], value, ParameterType.GetOrPost);
                }
            }
            return request;
        }

        private static string ToText(object value)
        {
            if (value == null)
            {
                return null;
            }
            // Checked before Enum and IEnumerable so that each kind gets its own encoding: true
            // becomes 1, false becomes 0.
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            if (value is Enum)
            {
                // Enums go out as their integer, e.g. a member with value 3 becomes 3, not its
                // name.
                return Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
            }
            // Strings are collections of chars and must be excluded here. Other collections encode
            // each element recursively and join the results with commas, so two enum members with
            // values 1 and 4 become 1,4. A null element leaves an empty slot. An empty collection
            // gives an empty string, which is still sent.
            if (value is IEnumerable && !(value is string))
            {
                return string.Join(",", ((IEnumerable)value).Cast<object>().Select(ToText));
            }
            // Numbers and dates use the invariant culture, independent of the user's regional
            // settings.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private string ToServerTime(DateTime time)
        {
            // ToUniversalTime treats an Unspecified time as local. Example: a time that converts
            // to 12:00:00 UTC, with an offset of +5 seconds, is sent ending in T12:00:05Z.
            return (time.ToUniversalTime() + _serverTimeOffset).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
