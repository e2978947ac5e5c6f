/*
 * Describes one Humble Bundle offer: prices in the source currency and in converted form,
 * discount, link, platform, item type, an optional promotion end, and the games and covers it
 * contains. Every property uses the same pattern of an early return on an equal value, then
 * assignment, then RaisePropertyChanged with the matching name constant. Bindings therefore
 * refresh only when a value actually differs. What counts as equal depends on each field's type:
 * value equality for numbers, enums and nullable dates, and reference identity for the lists.
 */
using System;
using System.Collections.Generic;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// Represents a Humble Bundle game item structure.
    /// </summary>
    public class HumbleBundleItem : ObservableObject
    {
        /// <summary>
        /// Source currency.
        /// </summary>
        public const string SourceCurrencyPropertyName = "SourceCurrency";

        /// <summary>
        /// Stays null until assigned, and string equality is by content, so assigning an equal
        /// string raises nothing.
        /// </summary>
        private string _sourceCurrency;

        /// <summary>
        /// Source currency.
        /// </summary>
        public string SourceCurrency
        {
            get
            {
                return _sourceCurrency;
            }

            set
            {
                if (_sourceCurrency == value)
                {
                    return;
                }

                _sourceCurrency = value;
                RaisePropertyChanged(SourceCurrencyPropertyName);
            }
        }

        /// <summary>
        /// Source original price.
        /// </summary>
        public const string SourceOriginalPricePropertyName = "SourceOriginalPrice";

        /// <summary>
        /// Price in the currency named by SourceCurrency; the unprefixed prices below are kept
        /// apart from these source prices.
        /// </summary>
        private double _sourceOriginalPrice;

        /// <summary>
        /// Source original price.
        /// </summary>
        public double SourceOriginalPrice
        {
            get
            {
                return _sourceOriginalPrice;
            }

            set
            {
                // Doubles compare with ==, so assigning NaN always passes the check and always
                // raises a notice, because NaN never equals itself.
                if (_sourceOriginalPrice == value)
                {
                    return;
                }

                _sourceOriginalPrice = value;
                RaisePropertyChanged(SourceOriginalPricePropertyName);
            }
        }

        /// <summary>
        /// Source current price.
        /// </summary>
        public const string SourceCurrentPricePropertyName = "SourceCurrentPrice";

        /// <summary>
        /// Current price in the source currency; the offer's own discounted price goes in this
        /// field, separate from SourceOriginalPrice.
        /// </summary>
        private double _sourceCurrentPrice;

        /// <summary>
        /// Source current price.
        /// </summary>
        public double SourceCurrentPrice
        {
            get
            {
                return _sourceCurrentPrice;
            }

            set
            {
                if (_sourceCurrentPrice == value)
                {
                    return;
                }

                _sourceCurrentPrice = value;
                RaisePropertyChanged(SourceCurrentPricePropertyName);
            }
        }

        /// <summary>
        /// Original price.
        /// </summary>
        public const string OriginalPricePropertyName = "OriginalPrice";

        /// <summary>
        /// Original price kept beside SourceOriginalPrice, so one item can carry both the source
        /// figure and a second one.
        /// </summary>
        private double _originalPrice;

        /// <summary>
        /// Original price.
        /// </summary>
        public double OriginalPrice
        {
            get
            {
                return _originalPrice;
            }

            set
            {
                if (_originalPrice == value)
                {
                    return;
                }

                _originalPrice = value;
                RaisePropertyChanged(OriginalPricePropertyName);
            }
        }

        /// <summary>
        /// Current price.
        /// </summary>
        public const string CurrentPricePropertyName = "CurrentPrice";

        /// <summary>
        /// Current price kept beside SourceCurrentPrice and compared the same way as the other
        /// doubles.
        /// </summary>
        private double _currentPrice;

        /// <summary>
        /// Current price.
        /// </summary>
        public double CurrentPrice
        {
            get
            {
                return _currentPrice;
            }

            set
            {
                if (_currentPrice == value)
                {
                    return;
                }

                _currentPrice = value;
                RaisePropertyChanged(CurrentPricePropertyName);
            }
        }

        /// <summary>
        /// Discount.
        /// </summary>
        public const string DiscountPropertyName = "Discount";

        /// <summary>
        /// Stored exactly as assigned; no getter or setter here derives it from the prices.
        /// </summary>
        private double _discount;

        /// <summary>
        /// Discount.
        /// </summary>
        public double Discount
        {
            get
            {
                return _discount;
            }

            set
            {
                if (_discount == value)
                {
                    return;
                }

                _discount = value;
                RaisePropertyChanged(DiscountPropertyName);
            }
        }

        /// <summary>
        /// Source url.
        /// </summary>
        public const string SourceUrlPropertyName = "SourceUrl";

        /// <summary>
        /// Uri overloads ==, so a new Uri with the same address counts as unchanged and raises no
        /// notice, and null compared with null returns early too.
        /// </summary>
        private Uri _sourceUrl;

        /// <summary>
        /// Source url.
        /// </summary>
        public Uri SourceUrl
        {
            get
            {
                return _sourceUrl;
            }

            set
            {
                if (_sourceUrl == value)
                {
                    return;
                }

                _sourceUrl = value;
                RaisePropertyChanged(SourceUrlPropertyName);
            }
        }

        /// <summary>
        /// Platform.
        /// </summary>
        public const string PlatformPropertyName = "Platform";

        /// <summary>
        /// Enum equality compares the underlying numbers, so any assignment of the current value is
        /// ignored.
        /// </summary>
        private GameDistributors _platform;

        /// <summary>
        /// Platform.
        /// </summary>
        public GameDistributors Platform
        {
            get
            {
                return _platform;
            }

            set
            {
                if (_platform == value)
                {
                    return;
                }

                _platform = value;
                RaisePropertyChanged(PlatformPropertyName);
            }
        }

        /// <summary>
        /// Item type.
        /// </summary>
        public const string ItemTypePropertyName = "ItemType";

        /// <summary>
        /// Also compared by its underlying number before any notice is raised.
        /// </summary>
        private HumbleBundleItemTypes _itemType;

        /// <summary>
        /// Item type.
        /// </summary>
        public HumbleBundleItemTypes ItemType
        {
            get
            {
                return _itemType;
            }

            set
            {
                if (_itemType == value)
                {
                    return;
                }

                _itemType = value;
                RaisePropertyChanged(ItemTypePropertyName);
            }
        }

        /// <summary>
        /// Promotion end time.
        /// </summary>
        public const string PromotionEndTimePropertyName = "PromotionEndTime";

        /// <summary>
        /// Backs PromotionEndTime despite its name; null means the item has no end time.
        /// </summary>
        private DateTime? _myProperty;

        /// <summary>
        /// Promotion end time.
        /// </summary>
        public DateTime? PromotionEndTime
        {
            get
            {
                return _myProperty;
            }

            set
            {
                // Lifted equality on DateTime? treats two nulls as equal and a null against any
                // date as different, so clearing a set time raises a notice.
                if (_myProperty == value)
                {
                    return;
                }

                _myProperty = value;
                RaisePropertyChanged(PromotionEndTimePropertyName);
            }
        }

        /// <summary>
        /// Game names.
        /// </summary>
        public const string GameNamesPropertyName = "GameNames";

        /// <summary>
        /// Lists compare by reference, so adding or removing entries in the held list raises
        /// nothing; only assigning a different list instance notifies bindings.
        /// </summary>
        private List<HumbleBundleGameName> _gameNames;

        /// <summary>
        /// Game names.
        /// </summary>
        public List<HumbleBundleGameName> GameNames
        {
            get
            {
                return _gameNames;
            }

            set
            {
                if (_gameNames == value)
                {
                    return;
                }

                _gameNames = value;
                RaisePropertyChanged(GameNamesPropertyName);
            }
        }

        /// <summary>
        /// Game covers.
        /// </summary>
        public const string GameCoversPropertyName = "GameCovers";

        /// <summary>
        /// Same rule as GameNames: changes inside the list are silent, and only replacing the list
        /// instance raises GameCovers.
        /// </summary>
        private List<HumbleBundleGameCover> _gameCovers;

        /// <summary>
        /// Game covers.
        /// </summary>
        public List<HumbleBundleGameCover> GameCovers
        {
            get
            {
                return _gameCovers;
            }

            set
            {
                if (_gameCovers == value)
                {
                    return;
                }

                _gameCovers = value;
                RaisePropertyChanged(GameCoversPropertyName);
            }
        }       
    }
}
