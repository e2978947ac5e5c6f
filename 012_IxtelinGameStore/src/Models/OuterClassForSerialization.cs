using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ixtelin.WPF.Library;

// ReSharper disable once CheckNamespace
namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// 登陆返回的结果
    /// 1.user setting
    /// 2.exchange rate
    /// 3.support location
    /// </summary>
    public class LoginResult : ObservableObject
    {
        /// <summary>
        /// The <see cref="MaxineUserID" /> property's name.
        /// </summary>
        public const string MaxineUserIDPropertyName = "MaxineUserID";

        private int _maxineUserID;

        /// <summary>
        /// The <see cref="Setting" /> property's name.
        /// </summary>
        public const string SettingPropertyName = "Setting";

        private UserSettings _setting;

        /// <summary>
        /// The <see cref="ServerTime" /> property's name.
        /// </summary>
        public const string ServerTimePropertyName = "ServerTime";

        private DateTime _serverTime;

        /// <summary>
        /// The <see cref="ExchangeRates" /> property's name.
        /// </summary>
        public const string ExchangeRatesPropertyName = "ExchangeRates";

        private List<ExchangeRateInfo> _exchangeRates;

        /// <summary>
        /// The <see cref="Regions" /> property's name.
        /// </summary>
        public const string RegionsPropertyName = "Regions";

        private List<RegionCountryMappingItem> _regions;

        /// <summary>
        /// The <see cref="IsSignUpNewsletter" /> property's name.
        /// </summary>
        public const string IsSignUpNewsletterPropertyName = "IsSignUpNewsletter";

        private bool _isSignUpNewsletter;

        /// <summary>
        /// The <see cref="IsSyncGameToDeals" /> property's name.
        /// </summary>
        public const string IsSyncGameToDealsPropertyName = "IsSyncGameToDeals";

        private bool _isSyncGameToDeals;

        /// <summary>
        /// The <see cref="WishlistPrivacy" /> property's name.
        /// </summary>
        public const string WishlistPrivacyPropertyName = "WishlistPrivacy";

        private WishlistPrivacy _wishlistPrivacy;

        /// <summary>
        /// Gets the MaxineUserID property.
        /// </summary> 
        public int MaxineUserID
        {
            get { return _maxineUserID; }

            set
            {
                if (_maxineUserID == value) { return; }

                _maxineUserID = value;
                RaisePropertyChanged(MaxineUserIDPropertyName);
            }
        }

        /// <summary>
        /// Gets the Setting property.
        /// </summary> 
        public UserSettings Setting
        {
            get { return _setting; }

            set
            {
                if (_setting == value) { return; }

                _setting = value;
                RaisePropertyChanged(SettingPropertyName);
            }
        }

        /// <summary>
        /// Gets the ServerTime property.
        /// </summary> 
        public DateTime ServerTime
        {
            get { return _serverTime; }

            set
            {
                if (_serverTime == value) { return; }

                _serverTime = value;
                RaisePropertyChanged(ServerTimePropertyName);
            }
        }

        /// <summary>
        /// Gets the ExchangeRates property.
        /// </summary> 
        public List<ExchangeRateInfo> ExchangeRates
        {
            get { return _exchangeRates; }

            set
            {
                if (_exchangeRates == value) { return; }

                _exchangeRates = value;
                RaisePropertyChanged(ExchangeRatesPropertyName);
            }
        }

        /// <summary>
        /// Gets the Regions property.
        /// </summary>
        public List<RegionCountryMappingItem> Regions
        {
            get { return _regions; }

            set
            {
                if (_regions == value) { return; }

                _regions = value;
                RaisePropertyChanged(RegionsPropertyName);
            }
        }

        /// <summary>
        /// Gets the IsSignUpNewsletter property.
        /// </summary>
        public bool IsSignUpNewsletter
        {
            get { return _isSignUpNewsletter; }

            set
            {
                if (_isSignUpNewsletter == value) { return; }

                _isSignUpNewsletter = value;
                RaisePropertyChanged(IsSignUpNewsletterPropertyName);
            }
        }

        /// <summary>
        /// Gets the IsSyncGameToDeals property.
        /// </summary>
        public bool IsSyncGameToDeals
        {
            get { return _isSyncGameToDeals; }

            set
            {
                if (_isSyncGameToDeals == value) { return; }

                _isSyncGameToDeals = value;
                RaisePropertyChanged(IsSyncGameToDealsPropertyName);
            }
        }

        /// <summary>
        /// Gets the WishlistPrivacy property.
        /// </summary>
        public WishlistPrivacy WishlistPrivacy
        {
            get { return _wishlistPrivacy; }

            set
            {
                if (_wishlistPrivacy == value) { return; }

                _wishlistPrivacy = value;
                RaisePropertyChanged(WishlistPrivacyPropertyName);
            }
        }
    }

    public class RegionCountryMappingItem : ObservableObject
    {
        /// <summary>
        /// The <see cref="TwoLetterISORegionName" /> property's name.
        /// </summary>
        public const string TwoLetterISORegionNamePropertyName = "TwoLetterISORegionName";

        private string _twoLetterISORegionName;

        /// <summary>
        /// Gets the TwoLetterISORegionName property.
        /// </summary>
        public string TwoLetterISORegionName
        {
            get { return _twoLetterISORegionName; }

            set
            {
                if (_twoLetterISORegionName == value) { return; }

                _twoLetterISORegionName = value;
                RaisePropertyChanged(TwoLetterISORegionNamePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ServerState" /> property's name.
        /// </summary>
        public const string ServerStatePropertyName = "ServerState";

        private ServerStates _serverState;

        /// <summary>
        /// Gets the ServerState property.
        /// </summary> 
        public ServerStates ServerState
        {
            get { return _serverState; }

            set
            {
                if (_serverState == value) { return; }

                _serverState = value;
                RaisePropertyChanged(ServerStatePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="TwoLetterISOCountryNames" /> property's name.
        /// </summary>
        public const string TwoLetterISOCountryNamesPropertyName = "TwoLetterISOCountryNames";

        private IEnumerable<string> _twoLetterISOCountryNames = new string[] { };

        /// <summary>
        /// Gets the TwoLetterISOCountryNames property.
        /// </summary>
        public IEnumerable<string> TwoLetterISOCountryNames
        {
            get { return _twoLetterISOCountryNames; }

            set
            {
                if (_twoLetterISOCountryNames == value) { return; }

                _twoLetterISOCountryNames = value;
                RaisePropertyChanged(TwoLetterISOCountryNamesPropertyName);
            }
        }
    }

    public class Metacritic : ObservableObject
    {
        /// <summary>
        /// The <see cref="Score" /> property's name.
        /// </summary>
        public const string ScorePropertyName = "Score";

        private double _score;

        /// <summary>
        /// Gets the Score property.
        /// </summary> 
        public double Score
        {
            get { return _score; }

            set
            {
                if (_score == value) { return; }

                _score = value;
                RaisePropertyChanged(ScorePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ReviewsCount" /> property's name.
        /// </summary>
        public const string ReviewsCountPropertyName = "ReviewsCount";

        private int _reviewsCount;

        /// <summary>
        /// Gets the ReviewsCount property.
        /// </summary> 
        public int ReviewsCount
        {
            get { return _reviewsCount; }

            set
            {
                if (_reviewsCount == value) { return; }

                _reviewsCount = value;
                RaisePropertyChanged(ReviewsCountPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="SourceUrl" /> property's name.
        /// </summary>
        public const string SourceUrlPropertyName = "SourceUrl";

        private Uri _srouceUri;

        /// <summary>
        /// Gets the SourceUrl property.
        /// </summary>
        public Uri SourceUrl
        {
            get { return _srouceUri; }

            set
            {
                if (_srouceUri == value) { return; }

                _srouceUri = value;
                RaisePropertyChanged(SourceUrlPropertyName);
            }
        }
    }

    public class NewestVersionInfo : ObservableObject
    {
        /// <summary>
        /// The <see cref="Version" /> property's name.
        /// </summary>
        public const string VersionPropertyName = "Version";

        private Version _version;

        /// <summary>
        /// Gets the Version property.
        /// </summary> 
        public Version Version
        {
            get { return _version; }

            set
            {
                if (Equals(_version, value)) { return; }

                _version = value;
                RaisePropertyChanged(VersionPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="DownloadUrl" /> property's name.
        /// </summary>
        public const string DownloadUrlPropertyName = "DownloadUrl";

        private Uri _downloadUrl;

        /// <summary>
        /// Gets the DownloadUrl property.
        /// </summary> 
        public Uri DownloadUrl
        {
            get { return _downloadUrl; }

            set
            {
                if (Equals(_downloadUrl, value)) { return; }

                _downloadUrl = value;
                RaisePropertyChanged(DownloadUrlPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Title" /> property's name.
        /// </summary>
        public const string TitlePropertyName = "Title";

        private string _title;

        /// <summary>
        /// Gets the Title property.
        /// </summary> 
        public string Title
        {
            get { return _title; }

            set
            {
                if (String.Equals(_title, value)) { return; }

                _title = value;
                RaisePropertyChanged(TitlePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Description" /> property's name.
        /// </summary>
        public const string DescriptionPropertyName = "Description";

        private string _description;

        /// <summary>
        /// Gets the Description property.
        /// </summary> 
        public string Description
        {
            get { return _description; }

            set
            {
                if (String.Equals(_description, value)) { return; }

                _description = value;
                RaisePropertyChanged(DescriptionPropertyName);
            }
        }
    }

    public class Promotion : ObservableObject
    {
        /// <summary>
        /// The <see cref="CategoryID" /> property's name.
        /// </summary>
        public const string CategoryIDPropertyName = "CategoryID";

        private int _categoryID;

        /// <summary>
        /// Gets the CategoryID property.
        /// </summary> 
        public int CategoryID
        {
            get { return _categoryID; }

            set
            {
                if (_categoryID == value) { return; }

                _categoryID = value;
                RaisePropertyChanged(CategoryIDPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ImageUrl" /> property's name.
        /// </summary>
        public const string ImageUrlPropertyName = "ImageUrl";

        private Uri _imageUrl;

        /// <summary>
        /// Gets the ImageUrl property.
        /// </summary>
        public Uri ImageUrl
        {
            get { return _imageUrl; }

            set
            {
                if (Equals(_imageUrl, value)) { return; }

                _imageUrl = value;
                RaisePropertyChanged(ImageUrlPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="LinkUrl" /> property's name.
        /// </summary>
        public const string LinkUrlPropertyName = "LinkUrl";

        private Uri _linkUrl;

        /// <summary>
        /// Gets the LinkUrl property.
        /// </summary>
        public Uri LinkUrl
        {
            get { return _linkUrl; }

            set
            {
                if (Equals(_linkUrl, value)) { return; }

                _linkUrl = value;
                RaisePropertyChanged(LinkUrlPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="PromotionType" /> property's name.
        /// </summary>
        public const string PromotionTypePropertyName = "PromotionType";

        private PromotionTypes _promotionType;

        /// <summary>
        /// Gets the PromotionType property.
        /// </summary> 
        public PromotionTypes PromotionType
        {
            get { return _promotionType; }

            set
            {
                if (_promotionType == value) { return; }

                _promotionType = value;
                RaisePropertyChanged(PromotionTypePropertyName);
            }
        }

        public void CopyTo(Promotion other)
        {
            other._categoryID = _categoryID;
            other._imageUrl = _imageUrl;
            other._linkUrl = _linkUrl;
            other._promotionType = _promotionType;
            other.RaisePropertyChanged(String.Empty);
        }
    }

    public class Rating : ObservableObject
    {
        /// <summary>
        /// The <see cref="Score" /> property's name.
        /// </summary>
        public const string ScorePropertyName = "Score";

        private int _score;

        /// <summary>
        /// Gets the Score property.
        /// </summary>
        public int Score
        {
            get { return _score; }

            set
            {
                if (_score == value) { return; }

                _score = value;
                RaisePropertyChanged(ScorePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Count" /> property's name.
        /// </summary>
        public const string CountPropertyName = "Count";

        private int _count;

        /// <summary>
        /// Gets the Count property.
        /// </summary>
        public int Count
        {
            get { return _count; }

            set
            {
                if (_count == value) { return; }

                _count = value;
                RaisePropertyChanged(CountPropertyName);
            }
        }

        public override bool Equals(object obj)
        {
            Rating other = obj as Rating;
            if (other == null)
            {
                return false;
            }

            return other.Score == Score && other.Count == Count;
        }

        public override int GetHashCode()
        {
            return Score.GetHashCode() + Count.GetHashCode();
        }
    }
}
