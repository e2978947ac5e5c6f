/*
 * Code-behind for a VR product list with genre, category and device filter list boxes bound to a
 * VMAllVR. On load it hands itself to the view model and copies the view model's selections into
 * the lists. Later user changes in any list are copied back. The clear button empties the search
 * key, and OnRefresh reloads the first page of Products.
 */
namespace Ixtelin.Evnelia.View.VR
{
    using System.Collections;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.VR;
    using Ixtelin.VR;

    public partial class AllVRView : UserControl, IAllVRView
    {
        /// <summary>
        /// True only while UserControl_Loaded fills the lists, so FilterList_SelectionChanged
        /// ignores those events and doesn't write half-restored selections back over the view
        /// model.
        /// </summary>
        private bool _selecting;

        public AllVRView()
        {
            this.InitializeComponent();
        }

        private VMAllVR ViewModel
        {
            get { return DataContext as VMAllVR; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = ViewModel;
            if (vm == null)
            {
                return;
            }
            vm.ViewLoad(this);

            // A list box's selected items can't be bound: show the view model's choices, then hand back the user's.
            _selecting = true;
            Select(GenreList, vm.SelectedGenres);
            Select(CategoryList, vm.SelectedCategories);
            Select(DeviceList, (IList)vm.SelectedDevices);
            _selecting = false;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var vm = ViewModel;
            if (vm != null)
            {
                vm.ViewUnload();
            }
        }

        /// <summary>
        /// Replaces the list's selection with those items of selected that the list contains, and a
        /// null source leaves nothing selected. Example: selected holds A and Z and the list holds
        /// A and B, so only A ends up selected.
        /// </summary>
        private static void Select(ListBox list, IEnumerable selected)
        {
            list.SelectedItems.Clear();
            if (selected == null)
            {
                return;
            }
            foreach (var item in selected.Cast<object>().Where(p => list.Items.Contains(p)))
            {
                list.SelectedItems.Add(item);
            }
        }

        private void FilterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = ViewModel;
            if (vm == null || _selecting)
            {
                return;
            }
            // A change in any one list rewrites all three selections on the view model as new
            // lists.
            vm.SelectedGenres = GenreList.SelectedItems.Cast<EnumViewModel>().ToList();
            vm.SelectedCategories = CategoryList.SelectedItems.Cast<EnumViewModel>().ToList();
            vm.SelectedDevices = DeviceList.SelectedItems.Cast<Device>().ToList();
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = ViewModel;
            if (vm != null)
            {
                vm.SearchKey = null;
                vm.ClearSearchKeyCommand.Execute(null);
            }
        }

        public void OnRefresh()
        {
            // The list was emptied: page in its first items again.
            Products.NotifyLoadMoreItems(true);
        }
    }
}
