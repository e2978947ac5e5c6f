/*
 * Holds a coupon record and maps it to Coupon. The label becomes ShortTitle, image strings become
 * Uris through UriHelper.CreateUri, and the integer type becomes CouponTypes.
 */
using Ixtelin.GameStore.Helpers;

namespace Ixtelin.GameStore.Models
{
    internal class InnerCoupon : InnerGameStoreResult
    {
        public string Label { get; set; }

        public string Image { get; set; }

        public string DetailUrl { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string BackgroundImage { get; set; }

        public int CouponType { get; set; }

        public Coupon ToCoupon()
        {
            return new Coupon()
            {
                ShortTitle = this.Label,
                Title = this.Title,
                ImageUrl = UriHelper.CreateUri(Image),
                SourceUrl = DetailUrl,
                Description = Description,
                BackgroundImageUrl = UriHelper.CreateUri(BackgroundImage),
                Type = (CouponTypes)CouponType                
            };
        }
    }
}
