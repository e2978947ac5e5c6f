/*
 * Defines the coupon model: the older coupon kinds, the current coupon kinds, and a bindable
 * Coupon whose fields all go through the base class's Set helper.
 */
using System;
using Ixtelin.GameStore.Helpers;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    public enum OldCouponTypes
    {
        /// <summary>
        /// Unkown is 0, so an OldCouponTypes value that was never assigned takes this member.
        /// </summary>
        Unkown = 0,
        Normal = 1,
        NeedShareEmail = 2
    }


    /// <summary>
    /// 取得 Coupon 狀態
    /// </summary>
    public enum CouponTypes
    {
        /// <summary>
        /// 無 Key 與 Store 的連結
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 有 Key 且與 Store 有連結
        /// </summary>
        HasKeyIcon = 1,
    }

    /// <summary>
    /// A coupon offered for a game.
    /// </summary>
    public class Coupon : ObservableObject
    {
        private string _shortTitle;
        public string ShortTitle { get { return _shortTitle; } set { Set(ref _shortTitle, value); } }

        private string _title;
        public string Title { get { return _title; } set { Set(ref _title, value); } }

        private Uri _imageUrl;
        public Uri ImageUrl { get { return _imageUrl; } set { Set(ref _imageUrl, value); } }

        /// <summary>
        /// Unlike the image addresses, SourceUrl is kept as a string, so nothing checks it as an
        /// address when it is set.
        /// </summary>
        private string _sourceUrl;
        public string SourceUrl { get { return _sourceUrl; } set { Set(ref _sourceUrl, value); } }

        private string _description;
        public string Description { get { return _description; } set { Set(ref _description, value); } }

        private Uri _backgroundImageUrl;
        public Uri BackgroundImageUrl { get { return _backgroundImageUrl; } set { Set(ref _backgroundImageUrl, value); } }

        /// <summary>
        /// Defaults to CouponTypes.Normal, because Normal is 0.
        /// </summary>
        private CouponTypes _type;
        public CouponTypes Type { get { return _type; } set { Set(ref _type, value); } }
    }
}
