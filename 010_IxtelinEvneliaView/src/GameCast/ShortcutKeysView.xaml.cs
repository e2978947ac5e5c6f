/*
 * Ties the shortcut-keys control's lifetime to VMShortcutKeys: Loaded hands the view model this
 * control, and Unloaded tells it the view is gone.
 */
namespace Ixtelin.Evnelia.View.GameCast
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.GameCast;

    public partial class ShortcutKeysView : UserControl
    {
        public ShortcutKeysView()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMShortcutKeys;
            if (vm != null)
            {
                vm.ViewLoaded(this);
            }
        }

        /// <summary>
        /// DataContext is read again rather than remembered, so the view model told here is
        /// whichever one is attached at unload.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as VMShortcutKeys;
            if (vm != null)
            {
                vm.ViewUnloaded();
            }
        }
    }
}
