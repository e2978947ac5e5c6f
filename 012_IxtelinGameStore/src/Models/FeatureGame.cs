/*
 * InnerFeatureGame mirrors the store's record of a featured entry with integer flags and a string
 * link. ToFeatureGame turns it into a bindable FeatureGame and attaches a Game only when an item
 * is present. CopyTo moves one FeatureGame's values into another existing instance in place.
 */
using System;
using Ixtelin.GameStore.Helpers;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// An entry of the front page's featured strip: a game, a coupon, a category or a link.
    /// </summary>
    public class FeatureGame : ObservableObject
    {
        private FeatureTypes _type;
        public FeatureTypes Type { get { return _type; } set { Set(ref _type, value); } }

        private Uri _linkUri;
        public Uri LinkUri { get { return _linkUri; } set { Set(ref _linkUri, value); } }

        private Game _game;
        public Game Game { get { return _game; } set { Set(ref _game, value); } }

        private string _couponShortTitle;
        public string CouponShortTitle { get { return _couponShortTitle; } set { Set(ref _couponShortTitle, value); } }

        private bool _isShowCouponPrice;
        public bool IsShowCouponPrice { get { return _isShowCouponPrice; } set { Set(ref _isShowCouponPrice, value); } }

        private bool _isShowCouponShortTitle;
        public bool IsShowCouponShortTitle { get { return _isShowCouponShortTitle; } set { Set(ref _isShowCouponShortTitle, value); } }

        private int _categoryID;
        public int CategoryID { get { return _categoryID; } set { Set(ref _categoryID, value); } }

        /// <summary>
        /// Writes straight into the other instance's fields and skips the property setters, so no
        /// per-property change notices fire. Game is shared by reference, not cloned.
        /// </summary>
        public void CopyTo(FeatureGame other)
        {
            other._type = _type;
            other._linkUri = _linkUri;
            other._game = _game;
            other._couponShortTitle = _couponShortTitle;
            other._isShowCouponPrice = _isShowCouponPrice;
            other._isShowCouponShortTitle = _isShowCouponShortTitle;
            other._categoryID = _categoryID;
            // Raises a single notice with an empty name, which WPF bindings read as "every
            // property changed," so views bound to the other instance refresh after the bulk copy.
            other.RaisePropertyChanged(String.Empty);
        }
    }

    internal class InnerFeatureGame : InnerGameStoreResult
    {
        public int Type { get; set; }

        public string LinkUrl { get; set; }

        public string Label { get; set; }

        public int ShowCouponPrice { get; set; }

        public int ShowLabel { get; set; }

        public int CategoryId { get; set; }

        public InnerDeal Item { get; set; }

        public FeatureGame ToFeatureGame()
        {
            // Only the value 1 turns a flag on, so ShowCouponPrice of 2 or -1 gives false. Type is
            // cast without a range check, so a number with no matching FeatureTypes member still
            // casts.
            var featureGame = new FeatureGame
            {
                Type = (FeatureTypes)Type,
                LinkUri = UriHelper.CreateUri(LinkUrl),
                CouponShortTitle = Label,
                IsShowCouponPrice = ShowCouponPrice == 1,
                IsShowCouponShortTitle = ShowLabel == 1,
                CategoryID = CategoryId
            };
            // Without an item, Game stays null. Otherwise the same conversion as in
            // InnerBundleGameList sets the best deal.
            if (Item != null)
            {
                Game game = Item.ToGame();
                game.BestDeal = Game.GetBestDeal(Item.ToDeal(), game.Deals);
                featureGame.Game = game;
            }
            return featureGame;
        }
    }
}
