/*
 * Backs a page listing one product group in full, reached from the featured page's ShowMore
 * command. The group constructor builds a ProductGroupSource for that group and starts it loading,
 * and the product-details command navigates through the view supplied by ViewLoad and then reports
 * the visit to a detect module, logging any reporting failure.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.VR;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class VMFeaturedMore : BaseViewModel
    {
        #region fields
        /// <summary>
        /// Navigation target, held only between ViewLoad and ViewUnload; ShowProductDetailPage
        /// skips navigation while it is null.
        /// </summary>
        private FrameworkElement _view;
        #endregion // fields

        #region properties

        #region Products
        public const string ProductsPropertyName = "Products";
        private ProductGroupSource _products;

        /// <summary>
        /// Read-only: it is fixed by the constructor and stays null when the parameterless
        /// constructor is used.
        /// </summary>
        public ProductGroupSource Products
        {
            get
            {
                return _products;
            }
        }
        #endregion // Products

        #region Group
        public const string GroupPropertyName = "Group";
        private ProductGroups _group;

        /// <summary>
        /// Setting Group raises a change notification but does not rebuild Products, which stays on
        /// the group given to the constructor.
        /// </summary>
        public ProductGroups Group
        {
            get
            {
                return _group;
            }
            set
            {
                if (_group == value)
                    return;
                _group = value;
                RaisePropertyChanged(GroupPropertyName);
            }
        }
        #endregion // Group

        #region commands

        #region ShowProductDetailPageCommand

        private RelayCommand<Product> _showProductDetailPageCommand;

        /// <summary>
        /// Gets the ShowProductDetailPageCommand.
        /// </summary>
        public ICommand ShowProductDetailPageCommand
        {
            get
            {
                return _showProductDetailPageCommand
                    ?? (_showProductDetailPageCommand = new RelayCommand<Product>(
                                          ShowProductDetailPage, CanShowProductDetailPage));
            }
        }

        /// <summary>
        /// Method to invoke when the ShowProductDetailPageCommand command is executed.
        /// </summary>
        public void ShowProductDetailPage(Product product)
        {
            // A true result from ShowOfflineMessage ends the command before navigation and
            // reporting.
            if (VRViewModelHelper.ShowOfflineMessage())
                return;

            // Navigates first; the report below runs afterwards, and its failures are only logged.
            if (_view != null)
                NavigationCommands.GoToPage.Execute(new VMProductDetails(product), _view);

            try
            {
                var detectModule = DCSService.GetDetectModule<IVRDetectModule>();
                // Skipped when no detect module is available or the product is null.
                if (detectModule != null && product != null)
                    detectModule.VRGoToDetail(product);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [VMFeaturedMore] ShowProductDetailPage collect bigdata failed.\r\n{0}", ex));
            }

        }

        /// <summary>
        /// Method to check whether the ShowProductDetailPageCommand command can be executed.
        /// </summary>
        public bool CanShowProductDetailPage(Product product)
        {
            return product != null;
        }

        #endregion // ShowProductDetailPageCommand

        #endregion // commands

        #endregion // properties

        #region constructor
        /// <summary>
        /// Initializes a new instance of the VMFeaturedMore class.
        /// </summary>
        public VMFeaturedMore()
        {
        }

        /// <summary>
        /// Stores the group, then creates its source and calls ReadyToLoading so that items start
        /// loading for the page.
        /// </summary>
        public VMFeaturedMore(ProductGroups group)
        {
            _group = group;
            _products = new ProductGroupSource(group);
            _products.ReadyToLoading();
        }

        #endregion // constructor

        #region view event
        public void ViewLoad(FrameworkElement view)
        {
            _view = view;
        }

        public void ViewUnload()
        {
            _view = null;
        }
        #endregion
    }
}
