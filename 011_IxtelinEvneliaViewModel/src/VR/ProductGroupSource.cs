/*
 * Loads featured games in pages for one product group, for incremental display. Each load asks the
 * VR service for the next page of Windows games, ordered by weekly sales, starting at the number
 * of items already loaded. It drops any product whose ID is already in the list. It then decides
 * from the reported total whether more pages remain, and a reset restores that flag to true.
 */
using System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.VR;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class ProductGroupSource : IncrementalLoadingSource<ProductViewModel>
    {
        private ProductGroups _group;

        public const string IsLoadSuccessPropertyName = "IsLoadSuccess";
        private bool _isLoadSuccess = false;

        public bool IsLoadSuccess
        {
            get
            {
                return _isLoadSuccess;
            }
            private set
            {
                if (_isLoadSuccess == value)
                {
                    return;
                }
                _isLoadSuccess = value;
                NotifyOfPropertyChange(IsLoadSuccessPropertyName);
            }
        }


        bool _hasMoreItems = true;

        public ProductGroupSource(ProductGroups group)
        {
            _group = group;
        }

        protected override async Task<IList<ProductViewModel>> LoadMoreItemsOverrideAsync(CancellationToken c, int count)
        {
            // Throwing here while offline makes the load end with an error instead of waiting on
            // the service.
            if (VRViewModelHelper.CheckIsOffline())
                throw new Exception("Can not load data in offline.");//for avoid loading progress block forever
            var vrService = VRService.Default;
            var productPropertiesDict = new Dictionary<int, IEnumerable<int>>();
            ProductsPage page;
            try
            {
                using (var client = vrService.GetClient())
                {
                    page = await client.GetProductsAsync(Count, count, string.Empty, _group,
                        new ProductCategories[] { ProductCategories.Games },
                        productPropertiesDict,
                        ProductOrders.SalesWeek,
                        new ProductPlatforms[] { ProductPlatforms.Windows },
                        new ProductGenres[] { ProductGenres.None });
                    // IsLoadSuccess turns true only after the service call has returned, and false
                    // on any failure before the exception is rethrown.
                    IsLoadSuccess = true;
                }
            }
            catch (Exception ex)
            {
                IsLoadSuccess = false;
                UtilityHelper.PrintLog($"[Featured] Load more items failed: {ex}");
                throw ex;
            }

            List<ProductViewModel> rev = new List<ProductViewModel>();

            // A null product list is treated as empty, and products already present by ID are
            // skipped.
            foreach (Product game in page.Products ?? new List<Product>())
            {
                if (this.Any(p => p.Product.ID == game.ID) == false)
                {
                    rev.Add(new ProductViewModel(game));
                }
            }
            // Example: with 20 items loaded, 10 new ones and a Total of 30, 20 + 10 < 30 is false,
            // so loading stops. Skipped duplicates do not add to the count.
            _hasMoreItems = Count + rev.Count < page.Total;

            return rev;
        }

        protected override void OnReset()
        {
            base.OnReset();
            _hasMoreItems = true;
        }

        protected override bool HasMoreItemsOverride()
        {
            return _hasMoreItems;
        }
    }
}
