/*
 * Holds the state and commands behind the modal dialog that edits one game entry. Assigning
 * EditGame copies the game's name, launch target, start folder, parameters, cover type and icon
 * into bindable properties. Edits to those properties and cover actions recompute
 * IsEnableUpdateGameInfo by comparing against the still-unchanged Game. UpdateGameInfo validates,
 * pushes each changed field to IxtelinGameScanner and the Game, records the change through the
 * detect module, and closes the dialog. DeleteGame opens an uninstall dialog and, once it is
 * confirmed, removes the VR install or the cover files before announcing the removal.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.IO;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Model.Games;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.VR;
using VRModel = Ixtelin.Evnelia.Model.VR.VRModel;
using Ixtelin.WPF.Library.Helper;
using System.Windows.Media.Imaging;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services.BigData;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    /// <summary>
    /// View model for the edit dialog; cover edits stay pending in _gameCoverState and
    /// _gameCoverChanged until UpdateGameInfo applies them.
    /// </summary>
    public class VMEditGame : BaseViewModel
    {
        #region Private

        /// <summary>
        /// Taken from DataRepository under the "GameBoxVM" key when the instance is built.
        /// </summary>
        private VMGameBox _gameBoxVM;
        private string _gameName = string.Empty;
        /// <summary>
        /// Set by a crop or cover reset and cleared only once UpdateGameInfo has applied the cover,
        /// so a pending cover change alone is enough to enable saving.
        /// </summary>
        private bool _gameCoverChanged = false;
        private string _target = string.Empty;
        private string _startIn = string.Empty;
        private string _param = string.Empty;
        /// <summary>
        /// True only while UpdateGameInfo runs; CancelEditGameCommand reports it cannot execute
        /// during that time.
        /// </summary>
        private bool _isUpdatingGameInfo;
        /// <summary>
        /// Full path of the user's cropped cover, built in the EditGame setter from the custom
        /// cover directory and the game's CoverName.
        /// </summary>
        private string _customGameCoverPath;
        private string _defaultGameCoverPath;
        /// <summary>
        /// Cover source the dialog will apply on save; starts as the game's CoverType and is
        /// changed by EditGameCover and ResetToDefaultCover.
        /// </summary>
        private GameCoverType _gameCoverState;

        public event EventHandler RemoveGame;

        public void OnRemoveGame()
        {
            // The delegate is copied to a local first, so a handler unsubscribing between the null
            // check and the call cannot cause a null invocation.
            EventHandler handler = this.RemoveGame;
            if (handler != null)
            {
                // Subscribers receive null, not EventArgs.Empty, as the event arguments.
                handler(this, null);
            }
        }

        public event EventHandler VRGameDeletedEvent;

        public void RaiseVRGameDeletedEvent()
        {
            EventHandler handler = this.VRGameDeletedEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion
        #region Public

        public VMEditGame()
            : base()
        {
            // Returns null instead of throwing if the repository holds no VMGameBox under that
            // key, because of the "as" cast.
            this._gameBoxVM = DataRepository.Default["GameBoxVM"] as VMGameBox;
        }

        #region GameIcon

        public const string GameIconPropertyName = "GameIcon";

        private BitmapSource _gameIcon = null;

        /// <summary>
        /// Sets and gets the GameIcon property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public BitmapSource GameIcon
        {
            get
            {
                return _gameIcon;
            }

            set
            {
                if (_gameIcon != value)
                {
                    _gameIcon = value;
                    this.RaisePropertyChanged(GameIconPropertyName);
                }
            }
        }
        #endregion

        #region GameName

        public const string GameNamePropertyName = "GameName";

        /// <summary>
        /// Sets and gets the GameName property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string GameName
        {
            get
            {
                return _gameName;
            }

            set
            {
                if (_gameName != value)
                {
                    _gameName = value;
                    this.RaisePropertyChanged(GameNamePropertyName);
                    // A rename can enable or disable the save action, so the comparison with
                    // EditGame is redone on every change.
                    UpdateIsEnableUpdateGameInfo();
                }
            }
        }
        #endregion

        #region Target

        public const string TargetPropertyName = "Target";

        /// <summary>
        /// Sets and gets the Target property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Target
        {
            get
            {
                return _target;
            }

            set
            {
                if (_target != value)
                {
                    _target = value;
                    this.RaisePropertyChanged(TargetPropertyName);
                }
            }
        }

        #endregion

        #region StartIn

        public const string StartInPropertyName = "StartIn";

        public string StartIn
        {
            get
            {
                return _startIn;
            }

            set
            {
                if (_startIn != value)
                {
                    _startIn = value;
                    this.RaisePropertyChanged(StartInPropertyName);
                    UpdateIsEnableUpdateGameInfo();
                }
            }
        }

        #endregion

        #region Param

        public const string ParamPropertyName = "Param";

        public string Param
        {
            get
            {
                return _param;
            }

            set
            {
                if (_param != value)
                {
                    _param = value;
                    this.RaisePropertyChanged(ParamPropertyName);
                    UpdateIsEnableUpdateGameInfo();
                }
            }
        }

        #endregion

        private Game _editGame = null;

        public Game EditGame
        {
            get
            {
                return _editGame;
            }

            set
            {
                if (value != _editGame)
                {
                    // The field is assigned before the properties below are copied, because the
                    // GameName, StartIn and Param setters call UpdateIsEnableUpdateGameInfo, which
                    // compares against EditGame.
                    _editGame = value;
                    this.GameName = _editGame.Name;
                    // URL games keep their target in LaunchUrl and all other categories in
                    // LaunchExe, and Target shows whichever applies.
                    if (value.Category == GameCategory.URL)
                    {
                        this.Target = _editGame.LaunchUrl;
                    }
                    else
                    {
                        this.Target = _editGame.LaunchExe;
                    }

                    this.StartIn = _editGame.WorkPath;
                    this.Param = _editGame.LaunchParams;
                    this._gameCoverState = _editGame.CoverType;
                    // For the Icon cover type GameIcon is not copied and keeps whatever value it
                    // already had.
                    if (_editGame.CoverType != GameCoverType.Icon)
                    {
                        this.GameIcon = _editGame.IconSource;
                    }

                    // A game counts as VR whenever it carries an Installation object; DeleteGame
                    // relies on this flag to pick the VR uninstall path.
                    IsVRGame = _editGame.Installation != null;
                    // For a CoverName of "abc" this gives "<CustomGameCoverDirectory>\abc.png";
                    // the default path below is built the same way in the default cover directory.
                    _customGameCoverPath = String.Format(@"{0}\{1}.png", ConstantResource.CustomGameCoverDirectory, _editGame.CoverName);
                    _defaultGameCoverPath = String.Format(@"{0}\{1}.png", ConstantResource.DefaultGameCoverDirectory, _editGame.CoverName);
                }
            }
        }

        #region IsEnableUpdateGameInfo

        public const string IsEnableUpdateGameInfoPropertyName = "IsEnableUpdateGameInfo";

        private bool _isEnableUpdateGameInfo = false;

        /// <summary>
        /// Sets and gets the IsEnableUpdateGameInfo property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsEnableUpdateGameInfo
        {
            get
            {
                return _isEnableUpdateGameInfo;
            }

            set
            {
                if (_isEnableUpdateGameInfo != value)
                {
                    _isEnableUpdateGameInfo = value;
                    this.RaisePropertyChanged(IsEnableUpdateGameInfoPropertyName);
                }
            }
        }
        #endregion

        public bool IsCloudLinked
        {
            get
            {
                // Looked up again on each read, and no PropertyChanged is raised for this
                // property, so bindings only pick up changes when they re-read it.
                VMSaveGames saveGames = DataRepository.Default["SaveGamesVM"] as VMSaveGames;
                // True only when the save-games view model exists, has a third-party cloud
                // service, and that service reports it is logged in.
                return saveGames != null && saveGames.SyncThirdPartyCloudService != null &&
                    saveGames.SyncThirdPartyCloudService.IsLogin();
            }
        }

        public GameSaveCloudKind CloudKind
        {
            get
            {
                VMSaveGames saveGames = DataRepository.Default["SaveGamesVM"] as VMSaveGames;
                if (saveGames == null)
                {
                    // NotInit is reported when the save-games view model has not been registered
                    // yet.
                    return GameSaveCloudKind.NotInit;
                }

                return saveGames.GameSaveCloudType;
            }
        }

        #region IsVRGame

        public const string IsVRGamePropertyName = "IsVRGame";

        private bool _isVRGame;

        /// <summary>
        /// Sets and gets the IsVRGame property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsVRGame
        {
            get
            {
                return _isVRGame;
            }

            set
            {
                if (_isVRGame == value)
                {
                    return;
                }

                _isVRGame = value;
                this.RaisePropertyChanged(IsVRGamePropertyName);
            }
        }
        #endregion
        #endregion

        #region Command

        #region CancelEditGameCommand

        RelayCommand _cancelEditGameCommand;

        public ICommand CancelEditGameCommand
        {
            get
            {
                // Created once on first access; the can-execute check blocks cancelling while an
                // update is in progress.
                return _cancelEditGameCommand ?? (_cancelEditGameCommand = new RelayCommand(
                    () =>
                    {
                        ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                    },
                    () => {
                        return !_isUpdatingGameInfo;
                    }));
            }
        }
        #endregion

        #region NavigationToGameSaveCommand

        private ICommand _navigationToGameSaveCommand = null;

        public ICommand NavigationToGameSaveCommand
        {
            get
            {
                return _navigationToGameSaveCommand ?? (_navigationToGameSaveCommand = new RelayCommand(
                    () =>
                    {
                        // All modal windows are cleared first so that the navigation below is not
                        // hidden behind this dialog.
                        ViewModelLocator.MainWindowVM.ClearModalWindow();
                        VMMainNavigation mainNavigation = ViewModelLocator.MainWindowVM.ActiveVM as VMMainNavigation;
                        // The utilities page is chosen before NavigateTo, so the utilities view
                        // opens directly on save games.
                        mainNavigation.UtilitiesNavigationVM.CurrentPage = UtilitiesNavigationType.SaveGames;
                        mainNavigation.NavigateTo(MainNavigationType.Utilities);
                    }));
            }
        }
        #endregion

        #region UpdateGameInfo

        RelayCommand _updateGameInfoCommand;

        public ICommand UpdateGameInfoCommand
        {
            get
            {
                return _updateGameInfoCommand ?? (_updateGameInfoCommand = new RelayCommand(
                    () =>
                    {
                        UpdateGameInfo();
                    }));
            }
        }

        private void UpdateIsEnableUpdateGameInfo()
        {
            // Enabled when the name, parameters or start folder differ from the stored game, or
            // when a cover change is pending; for example renaming "Foo" to "Bar" enables it, and
            // renaming back to "Foo" disables it again.
            IsEnableUpdateGameInfo = ((EditGame.Name != GameName)
                || (EditGame.LaunchParams != Param)
                || (EditGame.WorkPath != StartIn)
                || (_gameCoverChanged == true));
        }

        private void UpdateGameInfo()
        {
            // Nothing is written when validation fails; the dialog stays open showing the error
            // message.
            if (!VerifyGameInfo())
            {
                return;
            }

            this._isUpdatingGameInfo = true;

            // Each field is checked separately, so only changed values are sent to the scanner,
            // and each change is recorded through CollectChangeGame.
            if (EditGame.Name != GameName)
            {
                // The scanner is updated before the model, and the save-sync message carries
                // OriginName together with the new display name.
                IxtelinGameScanner.Instance.SetAliasName(EditGame, GameName);
                EditGame.Name = GameName;
                MessengerInstance.Send<NotificationMessage<SyncSaveGamesNotifyMessage>>(
                    new NotificationMessage<SyncSaveGamesNotifyMessage>(
                        new SyncSaveGamesNotifyMessage(EditGame.OriginName, null, false, EditGame.Name)));

                // CollectChangeGame is async void, so this call does not wait for the record to be
                // written to file.
                CollectChangeGame(EditGame);
            }

            if (EditGame.LaunchParams != Param)
            {
                IxtelinGameScanner.Instance.SetLaunchParams(EditGame, Param);
                EditGame.LaunchParams = Param;

                CollectChangeGame(EditGame);
            }

            if (EditGame.WorkPath != StartIn)
            {
                IxtelinGameScanner.Instance.SetWorkPath(EditGame, StartIn);
                EditGame.WorkPath = StartIn;

                CollectChangeGame(EditGame);
            }

            if (_gameCoverChanged)
            {
                // DefaultCover deletes the custom PNG and keeps the default image that
                // ResetToDefaultCover loaded into GameIcon.
                if (_gameCoverState == GameCoverType.DefaultCover)
                {
                    try
                    {
                        if (File.Exists(_customGameCoverPath))
                        {
                            File.Delete(_customGameCoverPath);
                        }
                    }
                    catch { }
                    EditGame.CoverType = GameCoverType.DefaultCover;
                    EditGame.IconSource = GameIcon;
                }
                else if (_gameCoverState == GameCoverType.CustomCover)
                {
                    // CustomCover writes the cropped image to the custom path, replacing any
                    // earlier custom cover.
                    SystemFileHelper.SavePngImage(_customGameCoverPath, GameIcon);
                    EditGame.CoverType = GameCoverType.CustomCover;
                    EditGame.IconSource = GameIcon;
                }
                else
                {
                    try
                    {
                        if (File.Exists(_customGameCoverPath))
                        {
                            File.Delete(_customGameCoverPath);
                        }
                    }
                    catch { }
                    EditGame.CoverType = GameCoverType.Icon;
                    EditGame.IconSource = IxtelinGameScanner.Instance.GenerateGameIcon(EditGame);
                }
                // Cleared only after the cover has been applied, so a later edit in the same
                // dialog starts with no pending cover change.
                _gameCoverChanged = false;
            }

            this._isUpdatingGameInfo = false;
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        private bool VerifyGameInfo()
        {
            // Null and empty both fail; the name is checked before the target, and only the first
            // failure is shown.
            if (String.IsNullOrEmpty(GameName))
            {
                string msg = UtilityHelper.GetStringResources("Games_EditGame_GameNameInvalidMsg");
                ShowDialogWnd(msg);
                return false;
            }

            if (String.IsNullOrEmpty(Target))
            {
                string msg = UtilityHelper.GetStringResources("Games_EditGame_GameTargetInvalidMsg");
                ShowDialogWnd(msg);
                return false;
            }

            return true;
        }

        private void ShowDialogWnd(string msg)
        {
            // Shares the single dialog view model from ViewModelLocator, setting its caption from
            // resources and its body to the given message.
            VMDialogWindow dialogWindow = ViewModelLocator.DialogWindowVM;
            dialogWindow.Caption = UtilityHelper.GetStringResources("InformationTitle");
            dialogWindow.Content = msg;
            dialogWindow.Show();
        }

        #endregion

        #region EditStartInCommand

        RelayCommand _editStartInCommand = null;

        public ICommand EditStartInCommand
        {
            get
            {
                return _editStartInCommand ?? (_editStartInCommand = new RelayCommand(
                    () =>
                    {
                        EditStartIn();
                    }));
            }
        }

        private void EditStartIn()
        {
            // The folder picker opens in the current start folder, or in Program Files when none
            // is set.
            FolderDialogResult result = FolderBrowserService.ShowFolderDialog(
                String.IsNullOrEmpty(StartIn) ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) : StartIn);
            if (result.IsValid)
            {
                // Assigning through the property also re-evaluates whether saving is enabled.
                StartIn = result.SelectedPath;
            }
        }

        #endregion

        #region DeleteGameCommand

        RelayCommand _deleteGameCommand;

        public ICommand DeleteGameCommand
        {
            get
            {
                return _deleteGameCommand ?? (_deleteGameCommand = new RelayCommand(
                    () => {
                        DeleteGame();
                    }));
            }
        }

        private void DeleteGame()
        {
            // The uninstall dialog gets the game itself; nothing is deleted until that dialog
            // closes with IsUninstall set.
            VMUninstall uninstallVM = new VMUninstall(this._editGame);
            EventHandler<VMUninstallDialogArgs> uninstallDialogHandler = async (sender, e) =>
                {
                    if (!e.IsUninstall)
                    {
                        return;
                    }

                    // The edit dialog is closed before the deletion is recorded, and the cover
                    // type passed is the one the game has at this point, before any reset further
                    // down.
                    ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                    CollectDeleteGame(EditGame, EditGame.CoverType);

                    // VR games take a separate path that returns early, so the cover cleanup,
                    // RemoveGame and GameRemovedNotifyMessage below run only for non-VR games.
                    if (_isVRGame)
                    {
                        this.RaiseVRGameDeletedEvent();
                        try
                        {
                            // The VR model ID comes from the installation wrapper; an uninstall
                            // failure is only logged and the handler still returns.
                            await VRService.Default.UninstallAsync(((VRModel)this._editGame.Installation.Wrapper.Model).ID);
                        }
                        catch (Exception ex)
                        {
                            UtilityHelper.PrintLog(String.Format("[EditGame] VRService.UninstallAsync failed.\r\n{0}", ex));
                        }

                        return;
                    }

                    //Delete game covers for non-VR games!
                    try
                    {
                        // Games already on the Icon cover type have no cover files to remove.
                        if (EditGame.CoverType != GameCoverType.Icon)
                        {
                            if (File.Exists(_defaultGameCoverPath))
                            {
                                File.Delete(_defaultGameCoverPath);
                            }

                            if (File.Exists(_customGameCoverPath))
                            {
                                File.Delete(_customGameCoverPath);
                            }

                            EditGame.CoverType = GameCoverType.Icon;
                            // After both PNG files are removed the model falls back to the icon
                            // taken from the launch executable.
                            EditGame.IconSource = SystemFileHelper.GetGameIcon(EditGame.LaunchExe);
                        }
                    }
                    catch (Exception ex)
                    {
                        UtilityHelper.PrintLog(String.Format("[EditGame] delete game cover failed.\r\n{0}", ex));
                    }

                    // RemoveGame is raised first, then the removal is broadcast to other view
                    // models through the default messenger.
                    this.OnRemoveGame();

                    Messenger.Default.Send<GameRemovedNotifyMessage>(new GameRemovedNotifyMessage(true,
                        EditGame));
                };
            // The handler is attached before the uninstall dialog is shown, so its close is always
            // observed.
            uninstallVM.CloseEvent += uninstallDialogHandler;
            ViewModelLocator.MainWindowVM.ShowModalWindow(uninstallVM, true);
        }

        #endregion

        #region EditGameCover

        RelayCommand _editGameCoverCommand;

        public ICommand EditGameCoverCommand
        {
            get
            {
                return _editGameCoverCommand ?? (_editGameCoverCommand = new RelayCommand(
                    () => 
                    {
                        EditGameCover();
                    }));
            }
        }

        private void EditGameCover()
        {
            VMCropImage cropImageVM = ViewModelLocator.CropPictureVM;
            // The crop tool requires at least 296 by 166 pixels.
            cropImageVM.ResizeMinWidth = 296;
            cropImageVM.ResizeMinHeight = 166;
            cropImageVM.CropTitle = UtilityHelper.GetStringResources("Games_EditGame_EditCoverTip");
            // A new handler is added to the shared crop view model each time this method runs.
            cropImageVM.CropImage += (s, e) =>
                {
                    // The enable state is recomputed even when cropping is cancelled.
                    UpdateIsEnableUpdateGameInfo();
                    if (e.IsCanceled)
                    {
                        return;
                    }

                    GameIcon = e.CropedImageSource;
                    _gameCoverChanged = true;
                    // The cropped image is held only in GameIcon until UpdateGameInfo saves it
                    // under the custom cover path.
                    _gameCoverState = GameCoverType.CustomCover;

                    //Trigger game info ready to update
                    UpdateIsEnableUpdateGameInfo();
                };

            // The filter offers png, bmp, jpg and jpeg files, starting in the user's Pictures
            // folder with "*.png" as the default.
            FileDialogResult result = FileDialogService.ShowOpenFileDialog(
                String.Format(@"{0} (*.png,*.bmp,*.jpg,*jpeg)|*png;*.bmp;*.jpg;*jpeg;", UtilityHelper.GetStringResources("FileBrowserFilterImageTitle")),
                "*.png",
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));

            if (result.IsValid)
            {
                try
                {
                    // Loading the file can throw, for example on an unreadable image; the error is
                    // logged and the crop view shows its failure tip instead of opening.
                    cropImageVM.CropImageSource = new BitmapImage(
                        new Uri(result.FileName, UriKind.Absolute));
                    ViewModelLocator.MainWindowVM.ShowModalWindow(cropImageVM, true);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(String.Format("[EditGame] load game cover image failed.\r\n{0}", ex));
                    cropImageVM.ShowCropImageFailedTip();
                }
            }
            else
            {
                // Cancelling the file picker closes the crop view model's modal window, in case it
                // is open.
                ViewModelLocator.MainWindowVM.CloseModalWindow(cropImageVM);
            }
        }

        #endregion

        #region ResetToDefaultCover

        RelayCommand _resetToDefaultCoverCommand;

        public ICommand ResetToDefaultCoverCommand
        {
            get
            {
                return _resetToDefaultCoverCommand ?? (_resetToDefaultCoverCommand = new RelayCommand(
                    () =>
                    {
                        ResetToDefaultCover();
                    },
                    () => {
                        return CanResetToDefaultCover();
                    }));
            }
        }

        private bool CanResetToDefaultCover()
        {
            // Resetting is offered only while a custom cover is the current choice.
            return this._gameCoverState == GameCoverType.CustomCover;
        }

        private void ResetToDefaultCover()
        {
            if (File.Exists(_defaultGameCoverPath))
            {
                this._gameCoverState = GameCoverType.DefaultCover;
                // The default cover is loaded with BitmapCacheOption.OnLoad, which reads the whole
                // image into memory when it is created.
                this.GameIcon = ImageHelper.CreateBitmapSource(_defaultGameCoverPath, BitmapCacheOption.OnLoad);
            }
            else
            {
                //If no default game cover found, then we use the exe icon. 
                if (File.Exists(_customGameCoverPath) || this._gameCoverChanged == true)
                {
                    // The Icon state with a null GameIcon makes UpdateGameInfo regenerate the icon
                    // through the scanner on save.
                    this._gameCoverState = GameCoverType.Icon;
                    this.GameIcon = null;
                }
            }
            //If the cover changed, then we should let this modified taked effect. 
            this._gameCoverChanged = true;
            UpdateIsEnableUpdateGameInfo();
        }

        #endregion

        RelayCommand _openOrCloseSyncGameSaveCommand;

        public ICommand OpenOrCloseSyncGameSaveCommand
        {
            get
            {
                return _openOrCloseSyncGameSaveCommand ?? (_openOrCloseSyncGameSaveCommand = new RelayCommand(
                    () =>
                    {
                        VMSaveGames saveGames = DataRepository.Default["SaveGamesVM"] as VMSaveGames;
                        if (saveGames == null)
                        {
                            return;
                        }

                        // Toggles sync for this game's save entry through the save-games view
                        // model's own command.
                        saveGames.SelectOrUnselectSingleGame.Execute(EditGame.GameSave);
                    },
                    () =>
                    {
                        VMSaveGames saveGames = DataRepository.Default["SaveGamesVM"] as VMSaveGames;
                        // Execution is disabled when the save-games view model is missing, no game
                        // is loaded, or the game has no save entry.
                        if (saveGames == null || EditGame == null || EditGame.GameSave == null)
                        {
                            return false;
                        }

                        // Sync also needs the save-games view model to report ready and the game
                        // to have at least one save path.
                        return saveGames.IsSyncReady && EditGame.GameSave != null &&
                        EditGame.GameSave.GameSavesPath != null && EditGame.GameSave.GameSavesPath.Any();
                    }));
            }
        }

        #endregion

        /// <summary>
        /// Async void and wrapped in try/catch, so callers cannot await it and any failure,
        /// including a missing module, is only logged.
        /// </summary>
        private async void CollectDeleteGame(Game game, GameCoverType coverType)
        {
            try
            {
                IGameDetectModule gameDetect = DCSService.GetDetectModule<IGameDetectModule>();
                if (gameDetect != null)
                {
                    // The deletion is recorded in the module first, then the module tries to write
                    // its data to file.
                    gameDetect.Delete(game, coverType);
                    await gameDetect.TrySerializeAvroDataToFileAync();
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[VMEditGame] CollectDeleteGame failed.\r\n{0}", ex));
            }
        }

        /// <summary>
        /// Called once for each changed field in UpdateGameInfo, so one save can record the same
        /// game several times.
        /// </summary>
        private async void CollectChangeGame(Game game)
        {
            try
            {
                IGameDetectModule gameDetect = DCSService.GetDetectModule<IGameDetectModule>();
                if (gameDetect != null)
                {
                    gameDetect.Change(game);
                    await gameDetect.TrySerializeAvroDataToFileAync();
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[VMEditGame] CollectChangeGame failed.\r\n{0}", ex));
            }
        }
    }
}
