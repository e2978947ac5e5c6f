/*
 * Hooks a sorted, grouped process list into the VMBoost view model and ties the view model's
 * resources to the control's lifetime. The constructor builds the collection view once. Each
 * Loaded hands that view to the view model before resources are initialized, and Unloaded cleans
 * them up.
 */
namespace Ixtelin.Evnelia.View.Utilities
{
    using System.Windows;
    using Ixtelin.Evnelia.ViewModel.Utilities;

    /// <summary>
    /// BoostView.xaml 的交互逻辑
    /// </summary>
    public partial class BoostView
    {
        System.Windows.Data.CollectionViewSource _cvs;
        VMBoost _vm;

        /// <summary>
        /// 构造方法
        /// </summary>
        public BoostView()
        {
            InitializeComponent();
            _cvs = Resources["ProcessesView"] as System.Windows.Data.CollectionViewSource;
            // BlackList is sorted descending first, so items with the higher value come first and
            // names sort alphabetically within each group.
            _cvs.SortDescriptions.Add(new System.ComponentModel.SortDescription("BlackList", System.ComponentModel.ListSortDirection.Descending));
            _cvs.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
            _cvs.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("BlackList"));
            Unloaded += new RoutedEventHandler(On_Unloaded);
            Loaded += new RoutedEventHandler(On_Loaded);
        }

        /// <summary>
        /// 用户控件载入事件
        /// </summary>
        private void On_Loaded(object sender, RoutedEventArgs e)
        {
            _vm = DataContext as VMBoost;
            // Assigned before InitResources so the view model already has the prepared view while
            // it initializes.
            _vm.ViewSource = _cvs;

            _vm.InitResources();
        }

        /// <summary>
        /// 用户控件卸载事件
        /// </summary>
        private void On_Unloaded(object sender, RoutedEventArgs e)
        {
            _vm.Cleanup();
        }
    }
}
