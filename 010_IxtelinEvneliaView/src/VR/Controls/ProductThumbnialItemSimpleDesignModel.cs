/*
 * A Product preset with placeholder data for previewing the thumbnail item's appearance: a zero
 * price, two categories and a cover taken from a local image file.
 */
namespace Ixtelin.Evnelia.View.VR.Controls
{
    using System.Collections.Generic;
    using Ixtelin.VR;

    /// <summary>
    /// Thumbnail项的样式控制模型
    /// </summary>
    public class ProductThumbnialItemSimpleDesignModel : Product
    {
        public ProductThumbnialItemSimpleDesignModel()
        {
            Sale = new ProductSale()
            {
                Price = 0
            };

            Categories = new List<ProductCategories>() { ProductCategories.Game, ProductCategories.Service };

            Cover = new ProductCover()
            {
                Normal = @"C:\Windows\Web\Wallpaper\Theme2\img8.jpg"
            };
        }
    }
}
