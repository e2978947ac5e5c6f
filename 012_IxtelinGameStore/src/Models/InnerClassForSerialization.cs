using System;
using System.Collections.Generic;
using System.Linq;
using Ixtelin.GameStore.Helpers;

// ReSharper disable once CheckNamespace
namespace Ixtelin.GameStore.Models
{
    #region class for serialization

    /// <summary>
    /// Response for a bundle: a description plus the Items list inherited from the generic list
    /// result, each entry an InnerHumbleBundleItem.
    /// </summary>
    internal class InnerHumbleBundle : InnerGameStoreListResult<InnerHumbleBundleItem>
    {
        #region private field

        private string _description;

        #endregion

        #region public properties

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        #endregion

        #region public method

        /// <summary>
        /// Builds a HumbleBundle with the description copied as is and every item converted.
        /// </summary>
        public HumbleBundle ToHumbleBundle()
        {
            var humbleBundle = new HumbleBundle();
            humbleBundle.Description = _description;

            // With a null Items list, humbleBundle.Items is not assigned and keeps whatever
            // HumbleBundle sets it to.
            if (Items != null)
            {
                // Items are converted one by one in server order, so the model list keeps the same
                // order and count, duplicates included.
                humbleBundle.Items = Items.Select(p => p.ToHumbleBundleItem()).ToList();
            }

            return humbleBundle;
        }
        #endregion
    }

    /// <summary>
    /// One title inside a bundle item; ItemId is carried to the model as GameID, the same field the
    /// cover type fills from its own ItemId.
    /// </summary>
    internal class InnerHumbleBundleGameName
    {
        #region private field

        private string _title;

        private int _ItemId;

        #endregion

        #region public properties

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public int ItemId
        {
            get { return _ItemId; }
            set { _ItemId = value; }
        }

        #endregion

        #region public method

        public HumbleBundleGameName ToHumbleBundleGameName()
        {
            return new HumbleBundleGameName()
            {
                GameID = _ItemId,
                Name = _title
            };
        }

        #endregion
    }

    /// <summary>
    /// One bundle entry with source-currency prices, converted prices, purchase link, platform,
    /// item type, titles, images and promotion end time.
    /// </summary>
    internal class InnerHumbleBundleItem : InnerGameStoreResult
    {
        #region private field

        private string _sourceCurrency;

        private double _sourceOriginalPrice;

        private double _sourceCurrentPrice;

        /// <summary>
        /// Copied to the model's CurrentPrice, not to a property named BestPrice.
        /// </summary>
        private double _bestPrice;

        private double _originalPrice;

        private double _discount;

        private string _buyUrl;

        private int _gameId;

        private GameDistributors _platform;

        private HumbleBundleItemTypes _sourceType;

        private List<InnerHumbleBundleGameName> _sourceTitle;

        private List<InnerHumbleHundleGameCover> _sourceImages;

        private DateTime _sourcePromotionTime;

        #endregion

        #region public properties

        public string SourceCurrency
        {
            get { return _sourceCurrency; }
            set { _sourceCurrency = value; }
        }

        public double SourceOriginalPrice
        {
            get { return _sourceOriginalPrice; }
            set { _sourceOriginalPrice = value; }
        }

        public double SourceCurrentPrice
        {
            get { return _sourceCurrentPrice; }
            set { _sourceCurrentPrice = value; }
        }

        public double BestPrice
        {
            get { return _bestPrice; }
            set { _bestPrice = value; }
        }

        public double OriginalPrice
        {
            get { return _originalPrice; }
            set { _originalPrice = value; }
        }

        public double Discount
        {
            get { return _discount; }
            set { _discount = value; }
        }

        public string BuyUrl
        {
            get { return _buyUrl; }
            set { _buyUrl = value; }
        }

        public int GameId
        {
            get { return _gameId; }
            set { _gameId = value; }
        }

        public GameDistributors Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        public HumbleBundleItemTypes SourceType
        {
            get { return _sourceType; }
            set { _sourceType = value; }
        }

        public List<InnerHumbleBundleGameName> SourceTitle
        {
            get { return _sourceTitle; }
            set { _sourceTitle = value; }
        }

        public List<InnerHumbleHundleGameCover> SourceImages
        {
            get { return _sourceImages; }
            set { _sourceImages = value; }
        }

        public DateTime SourcePromotionTime
        {
            get { return _sourcePromotionTime; }
            set { _sourcePromotionTime = value; }
        }

        #endregion

        #region public method

        /// <summary>
        /// Builds a HumbleBundleItem field by field; price values are copied unchanged, with no
        /// rounding or currency conversion here.
        /// </summary>
        public HumbleBundleItem ToHumbleBundleItem()
        {
            var item = new HumbleBundleItem();
            item.SourceCurrency = _sourceCurrency;
            item.SourceOriginalPrice = _sourceOriginalPrice;
            item.SourceCurrentPrice = _sourceCurrentPrice;
            item.CurrentPrice = _bestPrice;
            item.OriginalPrice = _originalPrice;
            item.Discount = _discount;
            // The raw link string becomes a Uri through UriHelper; the same helper handles every
            // URL in this file.
            item.SourceUrl = UriHelper.CreateUri(_buyUrl);
            item.Platform = _platform;
            item.ItemType = _sourceType;
            // The server time is treated as server-side and moved to local time, so the model
            // holds a local promotion end time.
            item.PromotionEndTime = TimeHelper.ConvertToLocalTime(_sourcePromotionTime);

            // When the server omits titles or images, GameNames and GameCovers are left unassigned
            // rather than set to empty lists.
            if (_sourceTitle != null)
            {
                item.GameNames = _sourceTitle.Select(p => p.ToHumbleBundleGameName()).ToList();
            }

            if (_sourceImages != null)
            {
                item.GameCovers = _sourceImages.Select(p => p.ToHumbleBundleGameCover()).ToList();
            }

            return item;
        }
        #endregion
    }

    /// <summary>
    /// One cover image inside a bundle item, keyed by ItemId in the same way as
    /// InnerHumbleBundleGameName.
    /// </summary>
    internal class InnerHumbleHundleGameCover
    {
        #region private field

        private string _imageUrl;

        private int _itemId;

        #endregion

        #region public properties

        public string ImageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

        public int ItemId
        {
            get { return _itemId; }
            set { _itemId = value; }
        }
        #endregion

        #region public method

        public HumbleBundleGameCover ToHumbleBundleGameCover()
        {
            return new HumbleBundleGameCover()
            {
                GameID = _itemId,
                Url = UriHelper.CreateUri(_imageUrl)
            };
        }

        #endregion
    }

    /// <summary>
    /// Connection status response listing one entry per distributor.
    /// </summary>
    internal class InnerImportWishlistConnectStatus : InnerGameStoreResult
    {
        public List<InnerImportItemStatus> Items { get; set; }

        /// <summary>
        /// Appends each converted entry to the Status collection of a new
        /// ImportWishlistConnectStatus, which must therefore exist once the object is constructed;
        /// a null Items list yields an empty status.
        /// </summary>
        public ImportWishlistConnectStatus GetImportWishlistConnectStatus()
        {
            ImportWishlistConnectStatus importWishlistConnectStatus = new ImportWishlistConnectStatus();
            if (Items != null)
            {
                foreach (InnerImportItemStatus value in Items)
                {
                    importWishlistConnectStatus.Status.Add(value.GetImportItemStatus());
                }
            }
            return importWishlistConnectStatus;
        }
    }

    /// <summary>
    /// Raw per-distributor status where Status and ImportType arrive as integers.
    /// </summary>
    internal class InnerImportItemStatus
    {
        public string Distributor { get; set; }

        public int Status { get; set; }

        private int _importType;
        public int ImportType
        {
            get { return _importType; }
            set { _importType = value; }
        }

        /// <summary>
        /// Only Status 1 counts as connected, so 0, 2 or -1 all give IsConnect false; likewise
        /// ImportType 1 gives Wishlist and every other value, such as 0 or 2, falls back to
        /// GameList.
        /// </summary>
        public ImportItemStatus GetImportItemStatus()
        {

            return new ImportItemStatus()
            {
                PlatForm = Distributor,
                IsConnect = Status == 1,
                SyncOption = _importType == 1 ? GamePlatformSyncOptions.Wishlist : GamePlatformSyncOptions.GameList
            };
        }
    }

    /// <summary>
    /// Import result response holding one entry per distributor.
    /// </summary>
    internal class InnerImportWishlistResult : InnerGameStoreResult
    {
        public List<InnerImportWishlistResultItem> Items { get; set; }

        /// <summary>
        /// Same pattern as the connect status: entries are converted in order and appended to Items
        /// of a new ImportWishlistResult, with a null list producing none.
        /// </summary>
        public ImportWishlistResult GetImportWishlistResult()
        {
            ImportWishlistResult importWishlistResult = new ImportWishlistResult();
            if (Items != null)
            {
                foreach (InnerImportWishlistResultItem value in Items)
                {
                    importWishlistResult.Items.Add(value.GetImportWishlistResultItem());
                }
            }
            return importWishlistResult;
        }
    }

    internal class InnerImportWishlistResultItem
    {
        public string Distributor { get; set; }

        public List<string> Title { get; set; }

        public int Status { get; set; }

        /// <summary>
        /// Status is passed through as the raw integer, and Title hands over the same list
        /// instance, so changes to one list show in the other.
        /// </summary>
        public ImportWishlistResultItem GetImportWishlistResultItem()
        {
            return new ImportWishlistResultItem()
            {
                Distributor = Distributor,
                Title = Title,
                Status = Status
            };
        }
    }

    /// <summary>
    /// Import status with a raw status code and the titles that could not be imported.
    /// </summary>
    internal class InnerImportWishlistStatus : InnerGameStoreResult
    {
        public List<string> Title { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// StatusCode is copied unconverted; titles are copied one at a time into
        /// UnavailableGameTittle, so the model keeps its own collection, and a null Title leaves it
        /// unchanged.
        /// </summary>
        public ImportWishlistStatus GetImportWishlistStatus()
        {
            ImportWishlistStatus importWishlistStatus = new ImportWishlistStatus();
            importWishlistStatus.StatusCode = Status;
            if (Title != null)
            {
                foreach (string value in Title)
                {
                    importWishlistStatus.UnavailableGameTittle.Add(value);
                }
            }
            return importWishlistStatus;
        }
    }

    /// <summary>
    /// Carries only the integer Status; there is no converter, so callers read Status directly.
    /// </summary>
    internal class InnerIsWishResult : InnerGameStoreResult
    {
        public int Status { get; set; }
    }

    /// <summary>
    /// Login response holding the user id, the settings flags as integers, the server time,
    /// exchange rates and supported locations.
    /// </summary>
    internal class InnerLoginResult : InnerGameStoreResult
    {
        #region private field

        /// <summary>
        /// Backs UserId and ends up as MaxineUserID in the model.
        /// </summary>
        private int _useId;

        private int _notice;

        private string _location;

        private string _language;

        private string _currency;

        private DateTime _serverTime;

        private List<InnerExchangeRateInfo> _exchangeRateList;

        private List<InnerRegionCountryMappingItem> _supportLocationList;

        private int _newsletter;

        private int _syncCortexGames;

        private int _wishlistPolicy;

        #endregion

        #region public properties

        public int UserId
        {
            get { return _useId; }
            set { _useId = value; }
        }

        public int Notice
        {
            get { return _notice; }
            set { _notice = value; }
        }

        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        public string Currency
        {
            get { return _currency; }
            set { _currency = value; }
        }

        public DateTime ServerTime
        {
            get { return _serverTime; }
            set { _serverTime = value; }
        }

        public List<InnerExchangeRateInfo> ExchangeRateList
        {
            get { return _exchangeRateList; }
            set { _exchangeRateList = value; }
        }

        public List<InnerRegionCountryMappingItem> SupportLocationList
        {
            get { return _supportLocationList; }
            set { _supportLocationList = value; }
        }

        public int Newsletter
        {
            get { return _newsletter; }
            set { _newsletter = value; }
        }

        public int SyncCortexGames
        {
            get { return _syncCortexGames; }
            set { _syncCortexGames = value; }
        }

        public int WishlistPolicy
        {
            get { return _wishlistPolicy; }
            set { _wishlistPolicy = value; }
        }

        #endregion

        #region public method

        /// <summary>
        /// Builds a LoginResult whose settings use the same rules as
        /// InnerUserSettings.ToUserSettings: a flag is true only when it equals 1, and wishlist
        /// privacy is Public only for 1, so 0 or 2 give Private.
        /// </summary>
        public LoginResult ToLoginResult()
        {
            var loginResult = new LoginResult();

            loginResult.MaxineUserID = _useId;
            loginResult.Setting = new UserSettings()
            {
                IsEnableWishlistNotification = _notice == 1,
                IsSignUpNewsletter = _newsletter == 1,
                WishlistPrivacy = _wishlistPolicy == 1 ? WishlistPrivacy.Public : WishlistPrivacy.Private,
                IsSyncGameToDeals = _syncCortexGames == 1,
                Region = _location,
                Language = _language,
                Currency = _currency
            };
            // Server time is moved to local time before it is stored.
            loginResult.ServerTime = TimeHelper.ConvertToLocalTime(_serverTime);

            // Unlike the bundle converters, the exchange rate and region lists are always
            // assigned, as empty lists when the server sends none, so consumers never see null
            // here.
            List<ExchangeRateInfo> exchangeRateList = new List<ExchangeRateInfo>();
            if (_exchangeRateList != null)
            {
                foreach (InnerExchangeRateInfo inner in _exchangeRateList)
                {
                    exchangeRateList.Add(inner.ToExchangeRateInfo());
                }
            }
            loginResult.ExchangeRates = exchangeRateList;

            List<RegionCountryMappingItem> regionCountryMappingItems = new List<RegionCountryMappingItem>();
            if (_supportLocationList != null)
            {
                foreach (InnerRegionCountryMappingItem inner in _supportLocationList)
                {
                    regionCountryMappingItems.Add(inner.ToRegionCountryMappingItem());
                }
            }
            loginResult.Regions = regionCountryMappingItems;

            return loginResult;
        }

        #endregion
    }

    /// <summary>
    /// Review score response; Review becomes ReviewsCount and the URL becomes a Uri.
    /// </summary>
    internal class InnerMetacritic : InnerGameStoreResult
    {
        public double Score { get; set; }

        public int Review { get; set; }

        public string Url { get; set; }

        public Metacritic ToMetacritic()
        {
            return new Metacritic
            {
                Score = Score,
                ReviewsCount = Review,
                SourceUrl = UriHelper.CreateUri(Url)
            };
        }
    }

    internal class InnerNewestVersionInfo : InnerGameStoreResult
    {
        public string Version { get; set; }

        public string DownloadUrl { get; set; }

        public string Description { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Builds version info for the newest release, converting the download link to a Uri.
        /// </summary>
        public NewestVersionInfo ToNewestVersionInfo()
        {
            NewestVersionInfo newestVersionInfo = new NewestVersionInfo();
            Version version;
            if (System.Version.TryParse(Version, out version))
            {
                newestVersionInfo.Version = version;
            }
            else
            {
                newestVersionInfo.Version = new Version(0, 0, 0, 0);
            }
            newestVersionInfo.DownloadUrl = UriHelper.CreateUri(DownloadUrl);
            newestVersionInfo.Title = Title;
            newestVersionInfo.Description = Description;
            return newestVersionInfo;
        }
    }

    internal class InnerPromotion : InnerGameStoreResult
    {
        public int CategoryId { get; set; }

        public string ImageUrl { get; set; }

        public string TargetUrl { get; set; }

        public int Type { get; set; }

        /// <summary>
        /// Builds a promotion with both URLs converted to Uri.
        /// </summary>
        public Promotion ToPromotion()
        {
            // Type is cast straight to PromotionTypes without a range check, so an integer with no
            // named member still becomes that numeric enum value.
            return new Promotion()
            {
                ImageUrl = UriHelper.CreateUri(ImageUrl),
                LinkUrl = UriHelper.CreateUri(TargetUrl),
                PromotionType = (PromotionTypes)Type,
                CategoryID = CategoryId
            };
        }
    }

    /// <summary>
    /// Rating summary; Rating becomes Score and Num becomes Count.
    /// </summary>
    internal class InnerRating : InnerGameStoreResult
    {
        public int Rating { get; set; }

        public int Num { get; set; }

        public Rating ToRating()
        {
            return new Rating
            {
                Score = Rating,
                Count = Num
            };
        }
    }

    /// <summary>
    /// One user comment with its author details and usefulness counters.
    /// </summary>
    internal class InnerComment : InnerGameStoreResult
    {
        public int CommentId { set; get; }

        public DateTime UpdateTime { set; get; }

        public string Title { set; get; }

        public int Rating { set; get; }

        public string Content { set; get; }

        public int CommentParentId { set; get; }

        public string CommentType { set; get; }

        /// <summary>
        /// Parses CommentType by member name with case-sensitive matching; null, empty or unknown
        /// text falls back to Review, while numeric text such as "1" is also accepted by
        /// Enum.TryParse.
        /// </summary>
        public CommentTypes CommentTypeEnum
        {
            get
            {
                CommentTypes result;
                if (Enum.TryParse(CommentType, out result))
                {
                    return result;
                }
                return CommentTypes.Review;
            }
        }

        public int UserId { set; get; }

        public string NickName { set; get; }

        public string Avatar { set; get; }

        public int? UserMaked { set; get; }

        public bool UserFlagInappropriate { set; get; }

        public int MakeUsefulNum { set; get; }

        public int MakeUnusefulNum { set; get; }

        /// <summary>
        /// Builds the author as a User from UserId, NickName and Avatar, then the Comment with the
        /// update time moved to local time.
        /// </summary>
        public Comment ToComment()
        {
            User user = new User
            {
                ID = UserId,
                NickName = NickName,
                AvatarUri = UriHelper.CreateUri(Avatar)
            };
            Comment comment = new Comment
            {
                ID = CommentId,
                UpdateTime = TimeHelper.ConvertToLocalTime(UpdateTime),
                Title = Title,
                Rating = Rating,
                Content = Content,
                ParentID = CommentParentId,
                Type = CommentTypeEnum,
                User = user
            };
            // UserMaked is three-state: null gives Unmark, 0 gives Unuseful, and any other value,
            // for example 1 or -1, gives Useful.
            comment.UsefulMark = (!UserMaked.HasValue) ? CommentUsefulMarks.Unmark : (UserMaked.Value != 0 ? CommentUsefulMarks.Useful : CommentUsefulMarks.Unuseful);
            comment.InappropriateMarked = UserFlagInappropriate;
            comment.UsefulMarkCount = MakeUsefulNum;
            comment.UnusefulMarkCount = MakeUnusefulNum;
            return comment;
        }
    }

    /// <summary>
    /// Maps a region code to its country codes and server state.
    /// </summary>
    public class InnerRegionCountryMappingItem
    {
        public string Location { get; set; }

        public int Status { get; set; }

        public List<string> Country { get; set; }

        /// <summary>
        /// Location must be non-null because ToUpperInvariant is called on it directly; Status is
        /// cast to ServerStates without a range check.
        /// </summary>
        public RegionCountryMappingItem ToRegionCountryMappingItem()
        {
            var mappingItem = new RegionCountryMappingItem()
            {
                TwoLetterISORegionName = Location.ToUpperInvariant(),
                ServerState = (ServerStates)Status
            };

            // When Country is null the model keeps its initial empty array.
            if (Country != null)
            {
                // Drops null and empty entries and upper-cases the rest, so ["us", "", null, "ca"]
                // becomes ["US", "CA"].
                var items = new List<string>(Country.Where(p => !String.IsNullOrEmpty(p)).Select(p => p.ToUpperInvariant()));
                mappingItem.TwoLetterISOCountryNames = items;
            }

            return mappingItem;
        }
    }

    /// <summary>
    /// Carries only the integer Status; there is no converter here.
    /// </summary>
    internal class InnerServerStateResult : InnerGameStoreResult
    {
        public int Status { get; set; }
    }

    /// <summary>
    /// Screenshot pair converted to two Uri values.
    /// </summary>
    internal class InnerScreenshot : InnerGameStoreResult
    {
        public string FullImageUrl { get; set; }
        public string SmallImageUrl { get; set; }
        public Screenshot ToScreenshot()
        {
            return new Screenshot()
            {
                FullImageUri = UriHelper.CreateUri(FullImageUrl),
                SmallImageUri = UriHelper.CreateUri(SmallImageUrl)
            };
        }
    }

    /// <summary>
    /// The raw server time with no conversion here, unlike the login result, which moves its server
    /// time to local time.
    /// </summary>
    internal class InnerServerTime : InnerGameStoreResult
    {
        public DateTime ServerTime { get; set; }
    }

    /// <summary>
    /// User settings in wire form, with flags as integers and region, language and currency as
    /// strings.
    /// </summary>
    internal class InnerUserSettings : InnerGameStoreResult
    {
        #region private field

        private int _notice;

        private int _newsletter;

        private int _syncCortexGames;

        private int _wishlistPolicy;

        #endregion

        #region public properties

        public string Location { get; set; }

        public string Language { get; set; }

        public string Currency { get; set; }

        public int Notice
        {
            get { return _notice; }
            set { _notice = value; }
        }

        public int Newsletter
        {
            get { return _newsletter; }
            set { _newsletter = value; }
        }

        public int SyncCortexGames
        {
            get { return _syncCortexGames; }
            set { _syncCortexGames = value; }
        }

        public int WishlistPolicy
        {
            get { return _wishlistPolicy; }
            set { _wishlistPolicy = value; }
        }

        #endregion

        #region public method

        /// <summary>
        /// A flag becomes true only when it equals 1, and wishlist privacy is Public only for 1;
        /// the strings are copied without changing their case.
        /// </summary>
        public UserSettings ToUserSettings()
        {
            var userSettings = new UserSettings();

            userSettings.IsEnableWishlistNotification = _notice == 1;
            userSettings.IsSignUpNewsletter = _newsletter == 1;
            userSettings.IsSyncGameToDeals = _syncCortexGames == 1;
            userSettings.WishlistPrivacy = _wishlistPolicy == 1 ? WishlistPrivacy.Public : WishlistPrivacy.Private;

            userSettings.Region = Location;
            userSettings.Language = Language;
            userSettings.Currency = Currency;

            return userSettings;
        }

        /// <summary>
        /// The reverse of ToUserSettings, used to send settings back; settings must not be null,
        /// and each boolean becomes 1 or 0, with Public privacy giving 1 and anything else 0.
        /// </summary>
        public static InnerUserSettings FromUserSettings(UserSettings settings)
        {
            var result = new InnerUserSettings()
            {
                Notice = settings.IsEnableWishlistNotification ? 1 : 0,
                Newsletter = settings.IsSignUpNewsletter ? 1 : 0,
                SyncCortexGames = settings.IsSyncGameToDeals ? 1 : 0,
                WishlistPolicy = settings.WishlistPrivacy == WishlistPrivacy.Public ? 1 : 0
            };
            // Null strings become empty and all three are lower-cased, so Region "US" is sent as
            // "us" and comes back as "us" after a round trip.
            result.Location = (settings.Region ?? String.Empty).ToLowerInvariant();
            result.Language = (settings.Language ?? String.Empty).ToLowerInvariant();
            result.Currency = (settings.Currency ?? String.Empty).ToLowerInvariant();
            return result;
        }

        #endregion
    }

    /// <summary>
    /// Video link and cover image, both converted to Uri.
    /// </summary>
    internal class InnerVideo : InnerGameStoreResult
    {
        public string VideoCoverArt { get; set; }
        public string VideoUrl { get; set; }

        public Video ToVideo()
        {
            return new Video()
            {
                SourceUri = UriHelper.CreateUri(VideoUrl),
                ImageUri = UriHelper.CreateUri(VideoCoverArt)
            };
        }
    }

    internal class InnerWishlistShareInfo : InnerGameStoreResult
    {
        private string _shareUrl;

        public string ShareUrl
        {
            get { return _shareUrl; }
            set { _shareUrl = value; }
        }

        private string _shareImage;

        public string ShareImage
        {
            get { return _shareImage; }
            set { _shareImage = value; }
        }

        /// <summary>
        /// Unlike the other converters, both values stay as plain strings rather than being turned
        /// into Uri objects.
        /// </summary>
        public WishlistShareInfo ToWishlistShareInfo()
        {
            return new WishlistShareInfo()
            {
                ShareUrl = _shareUrl,
                ImageUrl = _shareImage
            };
        }
    }

    /// <summary>
    /// Carries only the Location string; there is no converter here.
    /// </summary>
    internal class LocationResult : InnerGameStoreResult
    {
        public string Location { get; set; }
    }

    #endregion
}
