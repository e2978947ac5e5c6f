/*
 * Keeps a user's preference flags, wishlist privacy choice and region, language and currency
 * strings as change-notifying properties. Every setter follows one pattern: it returns early when
 * the new value equals the stored one, else it stores the value and calls RaisePropertyChanged
 * with the constant naming that property. Each constant's text matches its property name, so
 * renaming a property means renaming the string too.
 */
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    public class UserSettings : ObservableObject
    {
        public const string IsEnableWishlistNotificationPropertyName = "IsEnableWishlistNotification";
        /// <summary>
        /// This flag alone starts true; the other flags start false, the privacy value at its
        /// type's default and the strings at null.
        /// </summary>
        private bool _isEnableWishlistNotification = true;
        public const string IsSignUpNewsletterPropertyName = "IsSignUpNewsletter";
        private bool _isSignUpNewsletter;
        public const string IsSyncGameToDealsPropertyName = "IsSyncGameToDeals";
        private bool _isSyncGameToDeals;
        public const string WishlistPrivacyPropertyName = "WishlistPrivacy";
        private WishlistPrivacy _wishlistPrivacy;
        public const string RegionPropertyName = "Region";
        private string _region;
        public const string LanguagePropertyName = "Language";
        private string _language;
        public const string CurrencyPropertyName = "Currency";
        private string _currency;

        public bool IsEnableWishlistNotification
        {
            get { return _isEnableWishlistNotification; }
            set
            {
                // Setting true on a fresh instance raises nothing because the initializer already
                // made it true; the first notification comes from setting false.
                if (_isEnableWishlistNotification == value)
                {
                    return;
                }

                _isEnableWishlistNotification = value;
                RaisePropertyChanged(IsEnableWishlistNotificationPropertyName);
            }
        }

        public bool IsSignUpNewsletter
        {
            get { return _isSignUpNewsletter; }
            set
            {
                if (_isSignUpNewsletter == value)
                {
                    return;
                }

                _isSignUpNewsletter = value;
                RaisePropertyChanged(IsSignUpNewsletterPropertyName);
            }
        }

        public bool IsSyncGameToDeals
        {
            get { return _isSyncGameToDeals; }
            set
            {
                if (_isSyncGameToDeals == value)
                {
                    return;
                }

                _isSyncGameToDeals = value;
                RaisePropertyChanged(IsSyncGameToDealsPropertyName);
            }
        }

        public WishlistPrivacy WishlistPrivacy
        {
            get { return _wishlistPrivacy; }
            set
            {
                // Compared with ==, so only a change to a different privacy value notifies.
                if (_wishlistPrivacy == value)
                {
                    return;
                }

                _wishlistPrivacy = value;
                RaisePropertyChanged(WishlistPrivacyPropertyName);
            }
        }

        public string Region
        {
            get { return _region; }
            set
            {
                // Strings start null: setting null again is skipped, while setting an empty string
                // is a change and notifies.
                if (_region == value)
                {
                    return;
                }

                _region = value;
                RaisePropertyChanged(RegionPropertyName);
            }
        }

        public string Language
        {
            get { return _language; }
            set
            {
                if (_language == value)
                {
                    return;
                }

                _language = value;
                RaisePropertyChanged(LanguagePropertyName);
            }
        }

        public string Currency
        {
            get { return _currency; }
            set
            {
                // As with Region and Language, the comparison is ordinal and case-sensitive, so
                // changing only letter case counts as a change.
                if (_currency == value)
                {
                    return;
                }

                _currency = value;
                RaisePropertyChanged(CurrencyPropertyName);
            }
        }
    }
}
