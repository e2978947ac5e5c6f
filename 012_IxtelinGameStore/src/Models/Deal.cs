/*
 * Holds one distributor's offer for a game as a bindable object: prices, coupon details, giveaway
 * state and DRM. The class only stores values. Every property writes its backing field through the
 * ObservableObject Set helper, and nothing is computed or checked. A Deal points back at its Game,
 * and other models pick a game's best deal with Game.GetBestDeal.
 */
using System;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// The offer of one distributor for a game: prices, coupon and giveaway.
    /// </summary>
    public class Deal : ObservableObject
    {
        private int _id;
        public int ID { get { return _id; } set { Set(ref _id, value); } }

        /// <summary>
        /// Points back to the game this offer belongs to. Game also lists deals through its Deals
        /// property, so the two objects can reference each other.
        /// </summary>
        private Game _game;
        public Game Game { get { return _game; } set { Set(ref _game, value); } }

        private GameDistributors _distributor;
        public GameDistributors Distributor { get { return _distributor; } set { Set(ref _distributor, value); } }

        /// <summary>
        /// Nullable, so an offer can carry no promotion time at all rather than a placeholder date.
        /// </summary>
        private DateTime? _promotionTime;
        public DateTime? PromotionTime { get { return _promotionTime; } set { Set(ref _promotionTime, value); } }

        /// <summary>
        /// Discount, Saves and the two prices are set separately and none is derived from another
        /// here. They agree only as far as the code that fills them keeps them in agreement.
        /// </summary>
        private double _discount;
        public double Discount { get { return _discount; } set { Set(ref _discount, value); } }

        private double _saves;
        public double Saves { get { return _saves; } set { Set(ref _saves, value); } }

        private double _originalPrice;
        public double OriginalPrice { get { return _originalPrice; } set { Set(ref _originalPrice, value); } }

        private double _discountPrice;
        public double DiscountPrice { get { return _discountPrice; } set { Set(ref _discountPrice, value); } }

        private Uri _buyUri;
        public Uri BuyUri { get { return _buyUri; } set { Set(ref _buyUri, value); } }

        private bool _isReleased;
        public bool IsReleased { get { return _isReleased; } set { Set(ref _isReleased, value); } }

        private bool _isUnshelved;
        public bool IsUnshelved { get { return _isUnshelved; } set { Set(ref _isUnshelved, value); } }

        /// <summary>
        /// The coupon counts are independent integers, and nothing here stops RemainingCouponCount
        /// from exceeding TotalCouponCount or going below zero.
        /// </summary>
        private int _totalCouponCount;
        public int TotalCouponCount { get { return _totalCouponCount; } set { Set(ref _totalCouponCount, value); } }

        private int _remainingCouponCount;
        public int RemainingCouponCount { get { return _remainingCouponCount; } set { Set(ref _remainingCouponCount, value); } }

        private string _couponCode;
        public string CouponCode { get { return _couponCode; } set { Set(ref _couponCode, value); } }

        /// <summary>
        /// Either coupon bound may be null independently of the other.
        /// </summary>
        private DateTime? _couponStartTime;
        public DateTime? CouponStartTime { get { return _couponStartTime; } set { Set(ref _couponStartTime, value); } }

        private DateTime? _couponEndTime;
        public DateTime? CouponEndTime { get { return _couponEndTime; } set { Set(ref _couponEndTime, value); } }

        private double _couponCurrentPrice;
        public double CouponCurrentPrice { get { return _couponCurrentPrice; } set { Set(ref _couponCurrentPrice, value); } }

        /// <summary>
        /// A raw double, unlike the nullable DateTime bounds above; CouponResult carries a value of
        /// the same name and type.
        /// </summary>
        private double _couponCloseTime;
        public double CouponCloseTime { get { return _couponCloseTime; } set { Set(ref _couponCloseTime, value); } }

        private OldCouponTypes _couponType;
        public OldCouponTypes CouponType { get { return _couponType; } set { Set(ref _couponType, value); } }

        private string _couponInstruction;
        public string CouponInstruction { get { return _couponInstruction; } set { Set(ref _couponInstruction, value); } }

        private int _couponID;
        public int CouponID { get { return _couponID; } set { Set(ref _couponID, value); } }

        private bool _isShowCouponCount;
        public bool IsShowCouponCount { get { return _isShowCouponCount; } set { Set(ref _isShowCouponCount, value); } }

        /// <summary>
        /// The source prices are kept as separate values beside OriginalPrice and DiscountPrice,
        /// with ISOCurrencySymbol stored as a plain string.
        /// </summary>
        private double _sourceOriginalPrice;
        public double SourceOriginalPrice { get { return _sourceOriginalPrice; } set { Set(ref _sourceOriginalPrice, value); } }

        private double _sourceDiscountPrice;
        public double SourceDiscountPrice { get { return _sourceDiscountPrice; } set { Set(ref _sourceDiscountPrice, value); } }

        private string _isoCurrencySymbol;
        public string ISOCurrencySymbol { get { return _isoCurrencySymbol; } set { Set(ref _isoCurrencySymbol, value); } }

        /// <summary>
        /// A stored flag, not computed from CouponEndTime, so it only changes when someone assigns
        /// it.
        /// </summary>
        private bool _isCouponExpired;
        public bool IsCouponExpired { get { return _isCouponExpired; } set { Set(ref _isCouponExpired, value); } }

        private bool _isGiveaway;
        public bool IsGiveaway { get { return _isGiveaway; } set { Set(ref _isGiveaway, value); } }

        private string _giveawayUrl;
        public string GiveawayUrl { get { return _giveawayUrl; } set { Set(ref _giveawayUrl, value); } }

        private bool _isGiveawayRequirementAchieved;
        public bool IsGiveawayRequirementAchieved { get { return _isGiveawayRequirementAchieved; } set { Set(ref _isGiveawayRequirementAchieved, value); } }

        private int _playeRemainingUnitCount;
        public int PLAYeRemainingUnitCount { get { return _playeRemainingUnitCount; } set { Set(ref _playeRemainingUnitCount, value); } }

        /// <summary>
        /// HasDRM and DRM are independent: DRM keeps whatever GameDistributors value it was given
        /// even when HasDRM is false.
        /// </summary>
        private bool _hasDRM;
        public bool HasDRM { get { return _hasDRM; } set { Set(ref _hasDRM, value); } }

        private GameDistributors _drm;
        public GameDistributors DRM { get { return _drm; } set { Set(ref _drm, value); } }
    }
}
