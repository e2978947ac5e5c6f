/*
 * Supplies a fixed list of four default-constructed ProductViewModel items as sample data for
 * laying out a product group.
 */
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.VR;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.View.VR.Controls
{
    public class ProductGroupSimpleDesignModel : List<ProductViewModel>
    {
        public ProductGroupSimpleDesignModel()
        {
            this.AddRange(new ProductViewModel[]
            {
                new ProductViewModel(),
                new ProductViewModel(),
                new ProductViewModel(),
                new ProductViewModel()
            });
        }
    }
}
