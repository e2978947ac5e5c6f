/*
 * Drives the WPF save-games panel from a VMSaveGames taken from DataContext, switching named
 * elements between a cloud-linked layout and an unlinked login layout. On Loaded it hooks the view
 * model's game collection and PropertyChanged, refreshes the list, applies the current state
 * directly and registers two messenger handlers that show confirmation dialogs. Unloaded removes
 * each of those hooks. While unlinked, the login area also switches on whether any games exist.
 * The _isClouldLinkedState flag lets collection changes be ignored while linked. Checkbox clicks
 * are taken over through mouse capture, so unselecting goes through a confirmation tip first.
 */
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Ixtelin.Evnelia.View.Utilities
{
    /// <summary>
    /// Interaction logic for SaveGamesView.xaml
    /// </summary>
    public partial class SaveGamesView : UserControl
    {
        #region Variables

        /// <summary>
        /// Set from DataContext on each Loaded; stays null when DataContext is not a VMSaveGames,
        /// and the Loaded, dialog and property handlers then return early.
        /// </summary>
        VMSaveGames _vmSaveGames;
        /// <summary>
        /// Cached so Unloaded detaches from the same instance that Loaded attached to.
        /// </summary>
        ObservableCollection<GameSave> _gameDetailsCollection;
        /// <summary>
        /// Mirrors the last value passed to SetCloudLinkVisual; SetLoginContainerHasGamesVisual
        /// returns early while it is true.
        /// </summary>
        bool _isClouldLinkedState = false;

        #endregion

        #region Constructors

        public SaveGamesView()
        {
            InitializeComponent();
            Loaded += SaveGamesView_Loaded;
            Unloaded += SaveGamesView_Unloaded;
            // Added once per control instance, so the grid's view stays sorted by GameName
            // ascending whatever order the bound items arrive in.
            SaveGames_GamesDataGrid.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("GameName", System.ComponentModel.ListSortDirection.Ascending));
        }

        #endregion

        #region Loaded / Unloaded

        /// <summary>
        /// Loaded can run again after Unloaded, and Unloaded removes every handler added here, so
        /// re-attaching on each load does not stack subscriptions.
        /// </summary>
        private void SaveGamesView_Loaded(object sender, RoutedEventArgs e)
        {
            _vmSaveGames = DataContext as VMSaveGames;
            if (_vmSaveGames == null)
                return;
            _gameDetailsCollection = _vmSaveGames.GameDetailCollection;
            if (_gameDetailsCollection != null)
                _gameDetailsCollection.CollectionChanged += _gameDetailsCollection_CollectionChanged;
            // The collection handler is attached before this call, so any collection changes made
            // during the refresh already update the login visuals.
            _vmSaveGames.UpdateList();
            // The initial state is applied directly because PropertyChanged is only subscribed
            // afterwards and would not report the current values.
            SetCloudLinkVisual(_vmSaveGames.IsGameSaveCloudLinked);
            SetUnlinkAndSwitchVisualState(_vmSaveGames.GameSaveCloudType);
            SetFirstUseSaveGamesTipState(_vmSaveGames.GameSaveCloudType);
            _vmSaveGames.PropertyChanged += _vmSaveGames_PropertyChanged;
            // Each token routes a DialogMessage to a handler that answers through msg.Callback
            // once the dialog closes.
            Messenger.Default.Register<DialogMessage>(this, VMSaveGames.ShowUnlinkDropboxDialogMessageToken, ShowUnlinkWarningDialog);
            Messenger.Default.Register<DialogMessage>(this, VMSaveGames.ShowChangeCloudAccountMessageToken, ShowChangeCloudAccountDialog);
        }

        /// <summary>
        /// Uses the shared tip view model from the locator and maps its result to a
        /// MessageBoxResult: Confirm becomes OK, and any other result becomes Cancel.
        /// </summary>
        private void ShowUnlinkWarningDialog(DialogMessage msg)
        {
            if (_vmSaveGames == null)
                return;
            var unlinkTipVM = ViewModelLocator.UnlinkCloundAccountTipVM;
            // Without a sync service the tip gets GameSaveCloudKind.NotInit as its cloud type.
            unlinkTipVM.CurrentCloudType = _vmSaveGames.SyncThirdPartyCloudService != null ? _vmSaveGames.SyncThirdPartyCloudService.CloudKind : GameSaveCloudKind.NotInit;
            unlinkTipVM.ShowCancelButton = true;
            unlinkTipVM.Closed += (object s, DialogWindowClosedEventArgs args) =>
            {
                MessageBoxResult result = MessageBoxResult.Cancel;
                if (args.Result == Ixtelin.Evnelia.Model.System.DialogResult.Confirm)
                    result = MessageBoxResult.OK;
                msg.Callback(result);
            };
            ViewModelLocator.MainWindowVM.ShowDialogWindow(unlinkTipVM);
        }

        /// <summary>
        /// Same confirm-to-OK mapping as the unlink dialog, but no cloud type is set on the tip.
        /// </summary>
        private void ShowChangeCloudAccountDialog(DialogMessage msg)
        {
            if (_vmSaveGames == null)
                return;
            var VMChangeCloudAccountTip = ViewModelLocator.ChangeCloudAccountTipVM;
            VMChangeCloudAccountTip.ShowCancelButton = true;
            VMChangeCloudAccountTip.Closed += (object s, DialogWindowClosedEventArgs args) =>
            {
                MessageBoxResult result = MessageBoxResult.Cancel;
                if (args.Result == Ixtelin.Evnelia.Model.System.DialogResult.Confirm)
                    result = MessageBoxResult.OK;
                msg.Callback(result);
            };
            ViewModelLocator.MainWindowVM.ShowDialogWindow(VMChangeCloudAccountTip);
        }
        
        private void SaveGamesView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_vmSaveGames != null)
                _vmSaveGames.PropertyChanged -= _vmSaveGames_PropertyChanged;
            if (_gameDetailsCollection != null)
                _gameDetailsCollection.CollectionChanged -= _gameDetailsCollection_CollectionChanged;
            // Removes both messenger registrations made in Loaded.
            Messenger.Default.Unregister(this);
        }
        
        /// <summary>
        /// The event details are ignored; the count is re-read, and a null collection counts as
        /// having no games.
        /// </summary>
        private void _gameDetailsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool hasGames = _gameDetailsCollection != null ? _gameDetailsCollection.Count > 0 : false;
            SetLoginContainerHasGamesVisual(hasGames);
        }

        /// <summary>
        /// Property names are compared as string literals, so renaming either view-model property
        /// stops these updates without a compile error.
        /// </summary>
        private void _vmSaveGames_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vmSaveGame = _vmSaveGames;
            if (vmSaveGame == null)
                return;
            if (e.PropertyName == "IsGameSaveCloudLinked")
            {
                // The value is read now and passed as the argument, so the queued update uses the
                // value at notification time rather than whatever it is when the dispatcher runs
                // it.
                this.Dispatcher.BeginInvoke((Action<bool>)(para1 => SetCloudLinkVisual(para1)), vmSaveGame.IsGameSaveCloudLinked);
                return;
            }
            if (e.PropertyName == "GameSaveCloudType")
            {
                this.Dispatcher.BeginInvoke((Action<GameSaveCloudKind>)(para1 =>
                {
                    SetUnlinkAndSwitchVisualState(para1);
                    SetFirstUseSaveGamesTipState(para1);
                }), vmSaveGame.GameSaveCloudType);
            }
        }

        #endregion

        #region Mouse Interaction

        /// <summary>
        /// Capturing the mouse and marking the press handled keeps the checkbox from toggling
        /// itself; the button-up handler decides what happens.
        /// </summary>
        private void SaveGameItemCheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is System.Windows.Controls.CheckBox))
                return;
            System.Windows.Controls.CheckBox cb = sender as System.Windows.Controls.CheckBox;
            cb.CaptureMouse();
            e.Handled = true;
        }

        private void SaveGameItemCheckBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is System.Windows.Controls.CheckBox))
                return;
            System.Windows.Controls.CheckBox cb = sender as System.Windows.Controls.CheckBox;
            // Acts only when this checkbox holds the capture, meaning the press started on it.
            if (!cb.IsMouseCaptured)
                return;

            e.Handled = true;
            cb.ReleaseMouseCapture();
            var game = cb.DataContext as GameSave;
            if (game == null)
                return;
            // Unselecting a selected game needs confirmation: Confirm runs the toggle command, and
            // any other result leaves the game selected. Selecting an unselected game runs the
            // command immediately.
            if (game.IsSelected)
            {
                var tip = ViewModel.ViewModelLocator.GameSaveDeleteTipVM;
                tip.Closed += (s, ev) =>
                {
                    if (ev.Result == Ixtelin.Evnelia.Model.System.DialogResult.Confirm)
                        _vmSaveGames.SelectOrUnselectSingleGame.Execute(game);
                };
                tip.Show();
            }
            else
                _vmSaveGames.SelectOrUnselectSingleGame.Execute(game);
        }

        /// <summary>
        /// Same capture pattern as the per-game checkbox, applied to the select-all box.
        /// </summary>
        private void SaveGameSelectAllCheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is System.Windows.Controls.CheckBox))
                return;
            System.Windows.Controls.CheckBox cb = sender as System.Windows.Controls.CheckBox;
            cb.CaptureMouse();
            e.Handled = true;
        }

        private void SaveGameSelectAllCheckBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is System.Windows.Controls.CheckBox))
                return;
            System.Windows.Controls.CheckBox cb = sender as System.Windows.Controls.CheckBox;
            if (!cb.IsMouseCaptured)
                return;

            e.Handled = true;
            cb.ReleaseMouseCapture();
            // When all games are selected, clearing them all goes through the delete tip.
            // Otherwise the command runs directly.
            if (_vmSaveGames.IsSelectedAllGames)
            {
                var tip = ViewModel.ViewModelLocator.GameSaveDeleteTipVM;
                tip.Closed += (s, ev) =>
                {
                    if (ev.Result == Ixtelin.Evnelia.Model.System.DialogResult.Confirm)
                        _vmSaveGames.SelectOrUnselectAllGamesCommand.Execute(null);
                };
                tip.Show();
            }
            else
                _vmSaveGames.SelectOrUnselectAllGamesCommand.Execute(null);
        }

        /// <summary>
        /// The row's GameSave comes from the clicked element's DataContext; clicks on anything else
        /// are ignored.
        /// </summary>
        private void OnGameItemSavePathButtonClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as FrameworkElement;
            if (btn == null)
                return;
            var gameSave = btn.DataContext as GameSave;
            if (gameSave == null)
                return;
            _vmSaveGames.OpenSaveGameLocationSettingsCommand.Execute(gameSave);
        }
        
        private void OnGameItemSyncErrorButtonClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as FrameworkElement;
            if (btn == null)
                return;
            var gameSave = btn.DataContext as GameSave;
            if (gameSave == null)
                return;
            // A sync conflict opens the conflict tip with DateTime.MinValue for both times; every
            // other sync state opens the save-location settings instead.
            if (gameSave.SyncStateDisplay == GameSaveSyncStateDislpay.SyncConflic)
            {
                _vmSaveGames.ShowSyncConflictTip(gameSave, DateTime.MinValue, DateTime.MinValue);
                return;
            }
            _vmSaveGames.OpenSaveGameLocationSettingsCommand.Execute(gameSave);
        }

        #endregion

        #region Visual Ctrl Tool Mehtods

        /// <summary>
        /// Linked: shows the linked layout and sets the flag. Unlinked: shows the login layout,
        /// then chooses its has-games or no-games variant.
        /// </summary>
        private void SetCloudLinkVisual(bool isCloudLinked)
        {
            if (isCloudLinked)
            {
                GoCloudLinkedState();
                _isClouldLinkedState = true;
            }
            else
            {
                GoCloudUnlikedState();
                // The flag must be cleared before the next call, because
                // SetLoginContainerHasGamesVisual does nothing while it is true.
                _isClouldLinkedState = false;
                bool hasGames = _gameDetailsCollection != null ? _gameDetailsCollection.Count > 0 : false;
                SetLoginContainerHasGamesVisual(hasGames);
            }
        }

        /// <summary>
        /// The total-size text is Hidden rather than Collapsed, so it keeps its layout space.
        /// </summary>
        private void GoCloudLinkedState()
        {
            SaveGames_LoginContainerTotalSizeTextBlock.Visibility = Visibility.Hidden;
            SaveGames_AutoSyncSwitchPanel.Visibility = Visibility.Visible;
            SaveGames_GameDetectedTextBlock.Visibility = Visibility.Visible;
            SaveGameContainer.Visibility = Visibility.Visible;
            LoginContainer.Visibility = Visibility.Collapsed;
        }

        private void GoCloudUnlikedState()
        {
            SaveGames_AutoSyncSwitchPanel.Visibility = Visibility.Hidden;
            SaveGameContainer.Visibility = Visibility.Collapsed;
            LoginContainer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs on collection changes and on unlinking, but only the unlinked login layout is
        /// affected.
        /// </summary>
        private void SetLoginContainerHasGamesVisual(bool hasGames)
        {
            if (_isClouldLinkedState)
                return;
            if (hasGames)
            {
                GoLoginContainerHasGamesState();
            }
            else
            {
                GoLoginContainerNoGamesState();
            }
        }

        /// <summary>
        /// The split line and cloud selection take their widths from the ActualWidth of the second
        /// reference elements. Each call replaces the binding set by the no-games state.
        /// </summary>
        private void GoLoginContainerHasGamesState()
        {
            SaveGames_GameDetectedTextBlock.Visibility = Visibility.Visible;
            SaveGames_LoginContainerTotalSizeTextBlock.Visibility = Visibility.Visible;
            ScannedGamesDataGrid.Visibility = Visibility.Visible;
            Binding spacingBinding = new Binding("ActualWidth");
            spacingBinding.Source = SplitLineReference2;
            LoginContainerSplitLine.SetBinding(Grid.WidthProperty, spacingBinding);
            Binding cloudSelectionBinding = new Binding("ActualWidth");
            cloudSelectionBinding.Source = CloudSelectionReference2;
            LoginContainerCloudSelection.SetBinding(Grid.WidthProperty, cloudSelectionBinding);
            SaveGamesBigPicture.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Mirror of the has-games state: it binds the same widths to the first reference elements
        /// and shows the big picture instead of the scanned-games grid.
        /// </summary>
        private void GoLoginContainerNoGamesState()
        {
            SaveGames_GameDetectedTextBlock.Visibility = Visibility.Hidden;
            SaveGames_LoginContainerTotalSizeTextBlock.Visibility = Visibility.Hidden;
            SaveGamesBigPicture.Visibility = Visibility.Visible;
            Binding spacingBinding = new Binding("ActualWidth");
            spacingBinding.Source = SplitLineReference1;
            LoginContainerSplitLine.SetBinding(Grid.WidthProperty, spacingBinding);
            Binding cloudSelectionBinding = new Binding("ActualWidth");
            cloudSelectionBinding.Source = CloudSelectionReference1;
            LoginContainerCloudSelection.SetBinding(Grid.WidthProperty, cloudSelectionBinding);
            ScannedGamesDataGrid.Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// Shows the "unlink and switch" buttons for the two services that are not currently
        /// linked. For example, with Dropbox linked, the Google Drive and OneDrive buttons appear.
        /// NotInit hides all three, and any other value leaves them as they were.
        /// </summary>
        private void SetUnlinkAndSwitchVisualState(GameSaveCloudKind cloudKind)
        {
            switch (cloudKind)
            {
                case GameSaveCloudKind.NotInit:
                    UnlinkAndToDropbox.Visibility = Visibility.Collapsed;
                    UnlinkAndToGoogleDrive.Visibility = Visibility.Collapsed;
                    UnlinkAndToOneDrive.Visibility = Visibility.Collapsed;
                    break;
                case GameSaveCloudKind.Dropbox:
                    UnlinkAndToDropbox.Visibility = Visibility.Collapsed;
                    UnlinkAndToGoogleDrive.Visibility = Visibility.Visible;
                    UnlinkAndToOneDrive.Visibility = Visibility.Visible;
                    break;
                case GameSaveCloudKind.GoogleDrive:
                    UnlinkAndToDropbox.Visibility = Visibility.Visible;
                    UnlinkAndToGoogleDrive.Visibility = Visibility.Collapsed;
                    UnlinkAndToOneDrive.Visibility = Visibility.Visible;
                    break;
                case GameSaveCloudKind.OneDrive:
                    UnlinkAndToDropbox.Visibility = Visibility.Visible;
                    UnlinkAndToGoogleDrive.Visibility = Visibility.Visible;
                    UnlinkAndToOneDrive.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Both first-use tips are visible only while no cloud service is set, meaning the kind is
        /// NotInit.
        /// </summary>
        private void SetFirstUseSaveGamesTipState(GameSaveCloudKind cloudKind)
        {
            if (cloudKind == GameSaveCloudKind.NotInit)
            {
                FirstUseSaveGamesTip1.Visibility = Visibility.Visible;
                FirstUseSaveGamesTip2.Visibility = Visibility.Visible;
            }
            else
            {
                FirstUseSaveGamesTip1.Visibility = Visibility.Collapsed;
                FirstUseSaveGamesTip2.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

    }
}
