/*
 * Lists games marked not interested and lets the user take a game off the list. The view's command
 * checks the game's owned and interested flags. When the game is unowned and interested, it
 * collapses the row first and only then runs the view model's RemoveFromRecommendCommand;
 * otherwise it runs that command at once. Mouse wheel scrolling and combo box clicks go through
 * the list's virtualizing panel and its IScrollInfo. DataContext is set again each time a language
 * change message arrives.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Toolkit.Helper;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace Ixtelin.Evnelia.View.GameStore
{/// <summary>
/// NotInterestedView.xaml 的交互逻辑
/// </summary>
    public partial class NotInterestedView : UserControl
    {
        public NotInterestedView()
        {
            this.InitializeComponent();

            // Each language change message sets DataContext from ViewModelLocator again, so
            // bindings are re-read against the locator's current not-interested view model.
            Messenger.Default.Register<NotificationMessage<LanguageType>>(this, (lang) =>
             {
                 this.DataContext = Ixtelin.Evnelia.ViewModel.ViewModelLocator.GameStoreNotInterestedVM;
             });
        }

        RelayCommand<GameEx> removeFromNotInterestedCommand;
        public RelayCommand<GameEx> RemoveFromNotInterestedCommand
        {
            get
            {
                // The command is created on first read and cached, so bindings always get the same
                // instance. Its CanExecute is always true, so every check happens in the execute
                // method.
                return removeFromNotInterestedCommand ?? (removeFromNotInterestedCommand = new RelayCommand<GameEx>(
                    ExecuteRemoveFromNotInterestedCommand,
                    CanRemoveFromNotInterestedCommand));
            }
        }

        private void ExecuteRemoveFromNotInterestedCommand(GameEx game)
        {
            if (game == null || game.SourceGame == null)
            {
                return;
            }
            VMNotInterested vm = this.DataContext as VMNotInterested;
            // Example: an unowned game with IsInterested true gets the animated removal. An owned
            // game, or one with IsInterested false, takes the else branch and is removed with no
            // animation.
            if (!game.SourceGame.IsAlreadyOwn && game.SourceGame.IsInterested)
            {
                // ContainerFromItem gives null when the row has no generated container, such as a
                // virtualized row off screen. In that case the game is left in place.
                ListBoxItem item = this.listBox.ItemContainerGenerator.ContainerFromItem(game) as ListBoxItem;
                if (item == null)
                { return; }
                // Opacity 0 hides the row at once while its height shrinks from its current
                // ActualHeight to 0 over 180 ms.
                item.Opacity = 0;
                var animation = new DoubleAnimation(item.ActualHeight, 0, new Duration(TimeSpan.FromMilliseconds(180)));
                // The view model removal runs only after the animation completes, so the row is
                // fully collapsed before the item leaves the collection.
                animation.Completed += (System.EventHandler)((object sender, EventArgs e) =>
                {
                    if (vm.RemoveFromRecommendCommand.CanExecute(game))
                    {
                        vm.RemoveFromRecommendCommand.Execute(game);
                    }
                });
                item.BeginAnimation(FrameworkElement.HeightProperty, animation);
            }
            else
            {
                if (vm.RemoveFromRecommendCommand.CanExecute(game))
                {
                    vm.RemoveFromRecommendCommand.Execute(game);
                }
            }
        }

        private bool CanRemoveFromNotInterestedCommand(GameEx game)
        {
            return true;
        }

        private void ListBoxEx_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var viewer = VisualTreeHelperEx.FindChildren<VirtualizingPanel>((sender as Ixtelin.Evnelia.Toolkit.Controls.ListBoxEx));
            if (viewer == null)
            {
                return;
            }
            IScrollInfo scrollInfo = viewer as IScrollInfo;
            // A negative Delta means the wheel rolled toward the user, which scrolls down. Marking
            // the event handled stops the list's own scrolling from adding a second step.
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

        private void MultipleComboBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var multipleComboBox = sender as FrameworkElement;
            var listBoxContainer = this.listBox.ItemContainerGenerator.ContainerFromItem(multipleComboBox.DataContext) as FrameworkElement;
            // If the clicked row's top left corner is out of view, the row is scrolled into view
            // using a rect 10 pixels above its top. The click is then marked handled, so the combo
            // box does not act on it and a second click is needed to reach it.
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
    }
}
