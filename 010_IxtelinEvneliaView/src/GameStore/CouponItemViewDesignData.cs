/*
 * Supplies a Coupon whose constructor fills it with fixed sample text, images, a type and a link,
 * so a coupon item view can be previewed with content.
 */
using System;
using Ixtelin.GameStore.Models;

namespace Ixtelin.Evnelia.View.GameStore
{
    /// <summary>
    /// Design data for <see cref="CouponItemView"/>
    /// </summary>
    public class CouponItemViewDesignData : Coupon
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public CouponItemViewDesignData()
        {
            this.Description = "Ixtelin Cortex: Deals users get access to the best prices in PC gaming, but they also have the privilege of getting their hands on free games!";
            // The image is an absolute local file path, so the preview shows a picture only where
            // that file exists.
            this.ImageUrl = new Uri(@"C:\Windows\Web\Wallpaper\Theme2\img7.jpg", UriKind.Absolute);
            // The background uses the same Uri object as the foreground image.
            this.BackgroundImageUrl = this.ImageUrl;
            this.Type = CouponTypes.FreeGame;
            this.ShortTitle = "PROMOTION: Free Beta Keys";
            this.SourceUrl = "http://www.baidu.com";
            this.Title = "Win one of 50 keys for Sid Meier’s Civilization: Beyond Earth";
        }
    }
}
