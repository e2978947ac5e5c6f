/*
 * Lists recommended games as a GameStoreView and lets the user hide a game with a collapsing row
 * animation before the view model removes it. Only games that are owned or not interested can be
 * removed. Wheel scrolling and combo box clicks go through the list's virtualizing panel.
 * Navigating to the view refreshes the game list when the view model's IsNeedRefresh flag is set.
 * While the control is loaded, it listens to the main window's state and nudges the list's scroll
 * offset when the window returns to normal size.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Toolkit.Helper;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;

namespace Ixtelin.Evnelia.View.GameStore
{/// <summary>
/// RecommendedView.xaml 的交互逻辑
/// </summary>
    public partial class RecommendedView : Ixtelin.Evnelia.View.GameStore.GameStoreView
    {
        public RecommendedView()
        {
            this.InitializeComponent();
            // Each language change message sets DataContext from ViewModelLocator again, so
            // bindings follow the locator's current recommended view model.
            Messenger.Default.Register<NotificationMessage<LanguageType>>(this, (lang) =>
            {
                this.DataContext = Ixtelin.Evnelia.ViewModel.ViewModelLocator.GameStoreRecommendedVM;
            });
        }
        private void ListBoxEx_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var viewer = VisualTreeHelperEx.FindChildren<VirtualizingPanel>((sender as Ixtelin.Evnelia.Toolkit.Controls.ListBoxEx));
            if (viewer == null)
            {
                return;
            }
            IScrollInfo scrollInfo = viewer as IScrollInfo;
            // A negative Delta scrolls down and a positive one scrolls up. Marking the event
            // handled keeps the list from scrolling a second time.
            if (e.Delta < 0)
            {
                scrollInfo.MouseWheelDown();
            }
            else
            {
                scrollInfo.MouseWheelUp();
            }
            e.Handled = true;
        }
        RelayCommand<GameEx> removeFromRecommendCommand;
        public RelayCommand<GameEx> RemoveFromRecommendCommand
        {
            get
            {
                // The command is created once on first read and cached. Its CanExecute is always
                // true, so every check happens in ExecuteRemoveFromRecommendCommand.
                return removeFromRecommendCommand ?? (removeFromRecommendCommand = new RelayCommand<GameEx>(
                    ExecuteRemoveFromRecommendCommand,
                    CanExecuteRemoveFromRecommendCommand));
            }
        }
        private void ExecuteRemoveFromRecommendCommand(GameEx game)
        {
            // Example: for an unowned game with IsInterested true, the inner test is false, its
            // negation is true, and the method returns. An owned game, or one with IsInterested
            // false, goes on to be removed.
            if (game == null || game.SourceGame == null || !(game.SourceGame.IsAlreadyOwn || (!game.SourceGame.IsInterested))) //Hide from recommend
            {
                return;
            }

            VMRecommended vm = this.DataContext as VMRecommended;
            // A row with no generated container, such as an off-screen virtualized row, stops the
            // removal.
            ListBoxItem item = this.listBox.ItemContainerGenerator.ContainerFromItem(game) as ListBoxItem;
            if (item == null) { return; }
            // The row is hidden at once and its height shrinks to 0 over 180 ms. The view model
            // removes the game only when the animation completes.
            item.Opacity = 0;
            var animation = new DoubleAnimation(item.ActualHeight, 0, new Duration(TimeSpan.FromMilliseconds(180)));
            animation.Completed += (System.EventHandler)((object sender, EventArgs e) =>
            {
                if (vm.RemoveFromRecommendCommand.CanExecute(game))
                {
                    vm.RemoveFromRecommendCommand.Execute(game);
                }
            });
            item.BeginAnimation(FrameworkElement.HeightProperty, animation);
        }

        private bool CanExecuteRemoveFromRecommendCommand(GameEx game)
        {
            return true;
        }

        /// <summary>
        /// mouse left button down event：top left corner should be visible
        /// </summary>
        private void MultipleComboBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var multipleComboBox = sender as FrameworkElement;
            var listBoxContainer = this.listBox.ItemContainerGenerator.ContainerFromItem(multipleComboBox.DataContext) as FrameworkElement;
            // If the row's top left corner is hidden, the row is scrolled into view using a rect
            // 10 pixels above it. The click is marked handled, so it does not reach the combo box.
            var isTopLeftVisibled = VisualTreeHelperEx.IsTopLeftVisible(listBoxContainer, this.listBox);
            if (!isTopLeftVisibled)
            {
                var viewer = VisualTreeHelperEx.FindChildren<VirtualizingPanel>(this.listBox);
                if (viewer == null)
                {
                    return;
                }
                IScrollInfo scrollInfo = viewer as IScrollInfo;
                if (!isTopLeftVisibled)
                {
                    scrollInfo.MakeVisible(listBoxContainer, new Rect(0, -10, 0, 0));
                }
                e.Handled = true;
            }
        }

        public override void OnNavigatedTo(FrameworkElement oldView)
        {
            VMRecommended vm = this.DataContext as VMRecommended;
            // Nothing happens when DataContext is not a VMRecommended or when its IsNeedRefresh
            // flag is false.
            if (vm == null || !vm.IsNeedRefresh)
            {
                return;
            }
            vm.RefreshGameList();       // add for update real status
        }

        #region for refresh scrollviwer rendering

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // Unloaded removes the handler that Loaded adds, so main window state changes stop
            // reaching this view once it leaves the visual tree.
            System.Windows.Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;
        }

        private void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.MainWindow.StateChanged -= MainWindow_StateChanged;
        }


        private async void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // Only a change to Normal state acts here; minimizing or maximizing is ignored.
            if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Normal)
            {
                // After the 100 ms wait the method continues on the UI thread, so the offset
                // changes after the state change event has returned.
                await Task.Delay(100);
                var scrollViewer = VisualTreeHelperEx.FindChildren<ScrollViewer>((FrameworkElement)this.listBox);
                if (scrollViewer != null)
                {
                    // The offset moves down by one pixel. At the bottom of the list the
                    // ScrollViewer clamps the new offset, so it may not move.
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 1);// to fix rendering issue
                }
            }
        }

        #endregion
    }
}
