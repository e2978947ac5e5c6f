/*
 * Holds one game and its price offers as received, with many integer flags, and turns them into
 * the program's Game and Deal models. ToGame maps the item-level fields, then rebuilds genres, a
 * fixed five-level rating table, screenshots, videos and wishlist sources. It then calls ToDeal on
 * each entry of DistributorGameList, so one InnerDeal yields a Game that owns a Deal for every
 * distributor entry. ToDeal maps only the price, coupon and DRM fields of a single entry. Dates
 * pass through TimeHelper.ConvertToLocalTime, and URL strings through UriHelper.CreateUri.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ixtelin.GameStore.Helpers;

namespace Ixtelin.GameStore.Models
{
    internal class InnerDeal : InnerGameStoreResult
    {
        public int ItemId { get; set; }

        public int GameId { get; set; }

        public string ItemTitle { get; set; }

        /// <summary>
        /// May be null; ToGame then leaves all three cover Uris null instead of reading from it.
        /// </summary>
        public InnerGameCover ItemCoverArt { get; set; }

        public List<int> ItemGenre { get; set; }

        public DateTime? ItemPromotionTime { get; set; }

        public DateTime? GamePromotionTime { get; set; }

        public DateTime? AvailableTime { get; set; }

        /// <summary>
        /// Distributor used by ToDeal only when BestPriceDistributor is 0.
        /// </summary>
        public int Platform { get; set; }

        /// <summary>
        /// Zero means this entry names no best-price distributor and ToDeal falls back to Platform.
        /// </summary>
        public int BestPriceDistributor { get; set; }

        public double Discount { get; set; }

        public double SavePrice { get; set; }

        public double OriginalPrice { get; set; }

        public double BestPrice { get; set; }

        public string BuyUrl { get; set; }

        public DateTime PriceUpdateTime { get; set; }

        public string Metacritic { get; set; }

        public string Description { get; set; }

        public string SystemRequirement { get; set; }

        public List<InnerScreenshot> Screenshots { get; set; }

        public List<InnerVideo> GameVideos { get; set; }

        public string OriginalUrl { get; set; }

        /// <summary>
        /// 0 marks a full game, and any other number is mapped to DLC in ToGame.
        /// </summary>
        public int ItemContentType { get; set; }

        public GameTypes ItemType { get; set; }

        public GameStatuses Status { get; set; }

        public int Unreleased { get; set; }

        public int Unavailable { get; set; }

        public List<InnerRating> Rating { get; set; }

        /// <summary>
        /// Each entry becomes one Deal of the Game built by ToGame; any nested lists inside these
        /// entries are not read by ToDeal.
        /// </summary>
        public List<InnerDeal> DistributorGameList { get; set; }

        public int TotalCoupons { get; set; }

        public int RemainingCoupons { get; set; }

        public string CouponCode { get; set; }

        public DateTime? CouponStartTime { get; set; }

        public DateTime? CouponEndTime { get; set; }

        public double CouponCurrentPrice { get; set; }

        public double CouponCloseTime { get; set; }

        public int CouponType { get; set; }

        public int CouponId { get; set; }

        /// <summary>
        /// This flag and Interesting are combined with OR in ToGame, so either being 1 marks the
        /// game as interesting.
        /// </summary>
        public int UserInteresting { get; set; }

        /// <summary>
        /// This flag and AlreadyOwned are combined with OR, so either being 1 marks the game as
        /// owned.
        /// </summary>
        public int UserAlreadyOwn { get; set; }

        public int Interesting { get; set; }

        public int AlreadyOwned { get; set; }

        public int OwnedPlatform { get; set; }
        
        public string OwnedPlatformUrl { get; set; }

        public int RecommendForYou { get; set; }

        public int InUserWishList { get; set; }

        public int ShowCouponLeft { get; set; }

        public double SourceOriginalPrice { get; set; }

        public double SourceCurrentPrice { get; set; }

        public string SourceCurrency { get; set; }

        public List<string> ImportFrom { get; set; }

        public string Label { get; set; }

        public int CouponExpired { get; set; }
        public string Developer { get; set; }
        public string Publisher { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public string SupportedLanguage { get; set; }
        public string UseDescription { get; set; }
        public string PromotionCoverArt { get; set; }
        public string PromotionBackground { get; set; }
        public int PromotionType { get; set; }
        public string PromotionUrl { get; set; }

        public int PromotionCouponType { get; set; }
        public int PromotionNewCouponType { get; set; }
        public string PromotionNewCouponDescription { get; set; }

        public string PromotionTitle { get; set; }
        public int PromotionCouponId { get; set; }
        public int HumbleBundleTotal { get; set; }

        public string HumbleBundleTitle { get; set; }

        /// <summary>
        /// Only the value 2 marks a giveaway in both mappings; 1 or any other value gives false.
        /// </summary>
        public int IsGiveawayCoupon { get; set; }

        public string GiveawayDashboardUrl { get; set; }

        public int IsCompleteTask { get; set; }

        /// <summary>
        /// Starts at -1, meaning no DRM distributor; ToDeal reads any other value as the
        /// distributor whose DRM the game carries.
        /// </summary>
        private int _drm = -1;
        public int DRM
        {
            get
            {
                return _drm;
            }
            set
            {
                _drm = value;
            }
        }

        /// <summary>
        /// Copied as is into PLAYeRemainingUnitCount by ToDeal.
        /// </summary>
        private int _remainingUnit;
        public int RemainingUnit
        {
            get
            {
                return _remainingUnit;
            }
            set
            {
                _remainingUnit = value;
            }
        }

        /// <summary>
        /// Builds a Deal from this entry's price, coupon and giveaway fields. Integer flags become
        /// bools by comparison with one value (Unreleased with 0, and most others with 1). The Game
        /// back reference is left for ToGame to set.
        /// </summary>
        public Deal ToDeal()
        {
            // Picks the distributor: for example BestPriceDistributor 0 with Platform 3 gives
            // distributor 3, while BestPriceDistributor 5 gives 5 whatever Platform holds.
            bool newPrice = BestPriceDistributor != 0;
            var deal = new Deal
            {
                ID = GameId,
                PromotionTime = TimeHelper.ConvertToLocalTime(GamePromotionTime),
                Distributor = (GameDistributors)(newPrice ? BestPriceDistributor : Platform),
                Discount = Discount,
                Saves = SavePrice,
                OriginalPrice = OriginalPrice,
                DiscountPrice = BestPrice,
                BuyUri = UriHelper.CreateUri(BuyUrl),
                IsReleased = Unreleased == 0,
                IsUnshelved = Unavailable == 1,
                TotalCouponCount = TotalCoupons,
                RemainingCouponCount = RemainingCoupons,
                CouponCode = CouponCode,
                CouponStartTime = TimeHelper.ConvertToLocalTime(CouponStartTime),
                CouponEndTime = TimeHelper.ConvertToLocalTime(CouponEndTime),
                CouponCurrentPrice = CouponCurrentPrice,
                CouponCloseTime = CouponCloseTime,
                CouponType = (OldCouponTypes)CouponType,
                CouponInstruction = UseDescription,
                CouponID = CouponId,
                IsShowCouponCount = ShowCouponLeft == 1,
                SourceOriginalPrice = SourceOriginalPrice,
                SourceDiscountPrice = SourceCurrentPrice,
                ISOCurrencySymbol = SourceCurrency,
                IsCouponExpired = CouponExpired == 1,
                IsGiveaway = IsGiveawayCoupon == 2,
                GiveawayUrl = GiveawayDashboardUrl,
                IsGiveawayRequirementAchieved = IsCompleteTask == 1,
                PLAYeRemainingUnitCount = RemainingUnit
            };

            // The -1 sentinel decides both fields: for example DRM 2 sets HasDRM true and DRM to
            // distributor 2, while -1 sets only HasDRM false and leaves DRM at its default.
            if (DRM != -1)
            {
                deal.HasDRM = true;
                deal.DRM = (GameDistributors)DRM;
            }
            else
            {
                deal.HasDRM = false;
            }

            return deal;
        }

        /// <summary>
        /// Builds a full Game: scalar fields first, then each optional list only when it is
        /// present, and each distributor entry last, with its Deal linked back to the new Game.
        /// </summary>
        public Game ToGame()
        {
            // The owned and interested results are each computed twice from the same OR of two
            // flags, so both properties of a pair always agree.
            var game = new Game
            {
                ID = ItemId,
                Status = Status,
                Name = ItemTitle,
                FullCover = ItemCoverArt != null ? UriHelper.CreateUri(ItemCoverArt.FullImageUrl) : null,
                BigCover = ItemCoverArt != null ? UriHelper.CreateUri(ItemCoverArt.BigImageUrl) : null,
                SmallCover = ItemCoverArt != null ? UriHelper.CreateUri(ItemCoverArt.SmallImageUrl) : null,
                Description = Description,
                SystemRequirement = SystemRequirement,
                UpdateTime = TimeHelper.ConvertToLocalTime(PriceUpdateTime),
                Type = ItemType,
                ContentType = ItemContentType == 0 ? GameContentTypes.FullGame : GameContentTypes.DLC,
                OriginalUri = UriHelper.CreateUri(OriginalUrl),
                PromotionTime = TimeHelper.ConvertToLocalTime(ItemPromotionTime),
                IsReleased = Unreleased == 0,
                IsUnshelved = Unavailable == 1,
                AvailableTime = TimeHelper.ConvertToLocalTime(AvailableTime),
                IsRecommended = RecommendForYou == 1,
                IsAlreadyOwn = UserAlreadyOwn == 1 || AlreadyOwned == 1,
                IsInterested = UserInteresting == 1 || Interesting == 1,
                IsUserOwned = UserAlreadyOwn == 1 || AlreadyOwned == 1,
                IsUserInterested = UserInteresting == 1 || Interesting == 1,
                UserOwnedGamePlatform = (GameDistributors)OwnedPlatform,
                UserOwnedGamePlatformUrl = OwnedPlatformUrl,
                IsInWishlist = InUserWishList == 1,
                IsCurrentRegionSupported = DistributorGameList != null && DistributorGameList.Any(),
                IsShowCouponCount = ShowCouponLeft == 1,
                SourceOriginalPrice = SourceOriginalPrice,
                SourceDiscountPrice = SourceCurrentPrice,
                ISOCurrencySymbol = SourceCurrency,
                CouponShortTitle = Label,
                Developer = Developer,
                Publisher = Publisher,
                ReleaseDate = TimeHelper.ConvertToLocalTime(ReleaseDate),
                SupportedLanguage = SupportedLanguage,
                PromotionOldCouponInstruction = UseDescription,
                PromotionCoverUrl = UriHelper.CreateUri(PromotionCoverArt),
                PromotionBackgroundUrl = UriHelper.CreateUri(PromotionBackground),
                PromotionType = (PromotionTypes)PromotionType,
                PromotionCouponSourceUrl = PromotionUrl,
                PromotionOldCouponType = (OldCouponTypes)PromotionCouponType,
                PromotionCouponType = (CouponTypes)PromotionNewCouponType,
                PromotionCouponDescription = PromotionNewCouponDescription,
                PromotionTitle = PromotionTitle,
                PromotionOldCouponID = PromotionCouponId,
                HumbleBundleTitle = HumbleBundleTitle,
                HumbleBundleGameCount = HumbleBundleTotal,
                IsGiveaway = IsGiveawayCoupon == 2,
                GiveawayUrl = GiveawayDashboardUrl,
                IsGiveawayRequirementAchieved = IsCompleteTask == 1
            };

            // Each integer is cast straight to GameGenres in its original order, without checking
            // it against the enum's members.
            if (ItemGenre != null)
            {
                game.Genres = new ObservableCollection<GameGenres>(ItemGenre.Select(value => (GameGenres)value));
            }

            // When Rating is present, the table always has exactly five entries for scores 1 to 5;
            // for example input with only Rating 5 and Num 10 gives score 5 with count 10, and
            // scores 1 to 4 with no Count set.
            if (Rating != null)
            {
                var innerRating = Rating;
                var ratings = game.Ratings = new ObservableCollection<Rating>();

                for (var i = 1; i <= 5; i++)
                {
                    // With duplicate entries for one score, FirstOrDefault takes the first and
                    // ignores the rest; scores outside 1 to 5 are never read.
                    var innerRate = innerRating.FirstOrDefault(p => p.Rating == i);

                    if (innerRate != null)
                    {
                        ratings.Add(new Rating
                        {
                            Score = i,
                            Count = innerRate.Num
                        });
                    }
                    else
                    {
                        ratings.Add(new Rating
                        {
                            Score = i
                        });
                    }
                }
            }

            if (Screenshots != null)
            {
                foreach (var innerScreenshot in Screenshots)
                {
                    // A screenshot is kept only if both its full and small URLs hold non-blank
                    // text; one blank URL drops the whole entry.
                    if (!string.IsNullOrWhiteSpace(innerScreenshot.FullImageUrl)
                        && !string.IsNullOrWhiteSpace(innerScreenshot.SmallImageUrl))
                    {
                        game.Screenshots.Add(innerScreenshot.ToScreenshot());
                    }
                }
            }

            if (GameVideos != null)
            {
                foreach (var innerGameVideo in GameVideos)
                {
                    // A video with a blank URL is skipped, so the game's video list can be shorter
                    // than GameVideos.
                    if (!string.IsNullOrWhiteSpace(innerGameVideo.VideoUrl))
                    {
                        game.Videos.Add(innerGameVideo.ToVideo());
                    }
                }
            }

            if (DistributorGameList != null)
            {
                foreach (var innerDeal in DistributorGameList)
                {
                    var deal = innerDeal.ToDeal();

                    if (deal != null)
                    {
                        // The back reference lets each Deal reach its Game; it is set only after
                        // ToDeal, because ToDeal does not know the Game.
                        deal.Game = game;
                        game.Deals.Add(deal);
                    }
                }
            }

            if (ImportFrom != null)
            {
                // The list is copied into a new collection, and a missing list becomes an empty
                // one, so WishlistSyncSources is never null after ToGame.
                game.WishlistSyncSources = new ObservableCollection<string>(ImportFrom);
            }
            else
            {
                game.WishlistSyncSources = new ObservableCollection<string>();
            }

            return game;
        }
    }
}
