namespace Ixtelin.Evnelia.View.Utilities
{
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Ixtelin.Evnelia.Model.Core;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.ViewModel.Utilities;
    using Ixtelin.Evnelia.Toolkit.Helper;

    /// <summary>
    /// Interaction logic for TweakView.xaml
    /// </summary>
    public partial class TweakView
    {
        private readonly CollectionViewSource _tweakItemsView;
        private VMTweak _tweakVM;
        private readonly string _defaultValue = UtilityHelper.GetStringResources("Tweaks_NewValue_Value");

        public TweakView()
        {
            InitializeComponent();

            _tweakItemsView = Resources["cvsTweaksItems"] as CollectionViewSource;
            _tweakItemsView.GroupDescriptions.Add(new PropertyGroupDescription("HasBeenTweaked"));

            dataGrid.Loaded += delegate
            {
                //after loaded, make sure column have min width which can adjust the content by column width
                foreach (var column in dataGrid.Columns)
                {
                    column.MinWidth = column.ActualWidth;
                    column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
            };

            Loaded += TweakView_Loaded;
            Unloaded += TweakView_Unloaded;
        }

        private void TweakView_Unloaded(object sender, RoutedEventArgs e)
        {
            _tweakVM.Cleanup();
        }

        private async void TweakView_Loaded(object sender, RoutedEventArgs e)
        {
            _tweakVM = DataContext as VMTweak;
            _tweakVM.TweakItemsView = _tweakItemsView;

            await _tweakVM.InitResources();
        }

        private bool _isCellClicked;
        private int _clickedCellHashCode;

        // Single click select/deselect row (Reset on WPF Datagrid (ToggleButton/Extended)
        // http://stackoverflow.com/questions/5870676/reset-on-wpf-datagrid
        private void OnDataGridPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Before start editing a row, DataGrid capture MouseDown event to do some Preview Processing.
            // And then update IsSelectateForTweak property within GridManagerItem.
            // After called EndEdit method, DataGridRow changed can't updated GridManagerItem's property
            // So here don't use datagrid's editing property, and manully execute EndEdit method in MouseUp event.
            var dep = e.OriginalSource as DependencyObject;
            if (dep == null)
            {
                return;
            }

            var cell = dep.AncestorsAndSelf().FirstOrDefault(p => p is DataGridCell) as DataGridCell;
            if (cell == null)
            {
                return;
            }
            _clickedCellHashCode = cell.GetHashCode();
        }

        private void OnDataGridPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var dep = e.OriginalSource as DependencyObject;
            if (dep == null)
            {
                return;
            }

            var cell = dep.AncestorsAndSelf().FirstOrDefault(p => p is DataGridCell) as DataGridCell;
            if (cell == null)
            {
                return;
            }

            if (_clickedCellHashCode != cell.GetHashCode())
            {
                _clickedCellHashCode = 0;
                return;
            }

            _clickedCellHashCode = 0;

            if (cell.Column.DisplayIndex == 0 || cell.Column.DisplayIndex == dataGrid.Columns.Count - 1)
            {
                // click check box cell or status cell won't toggle tweak selection state
                return;
            }

            var row = cell.Ancestors().FirstOrDefault(p => p is DataGridRow) as DataGridRow;
            if (row == null)
            {
                return;
            }

            var tweakItem = row.DataContext as TweakItem;
            if (tweakItem == null)
            {
                return;
            }

            tweakItem.IsSelectedForTweak = !tweakItem.IsSelectedForTweak;
        }
    }
}
