/*
 * Runs a modal sweepstake enrollment window and supplies the page it loads. Show and Close flip
 * IsShown and ask the main window view model to open or close the modal, and each returns at once
 * if the window is already in that state. GetFirstPage stores two flags with the sweepstake
 * service: whether a third-party cloud service is logged in and whether any game has a sync time.
 * It then fetches the enrollment URI and broadcasts it on WebNavigationMessageToken for a listener
 * to navigate to. ScriptingObject is visible to COM, so script in an embedded page can call
 * navigate_to_savegames, which sends a message on its own token.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.Utilities;
using Ixtelin.Evnelia.ViewModel.Games;

namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    public class VMEnrollSweepstake : BaseViewModel
    {
        #region Embeded Web Browser document navigate call back

        /// <summary>
        /// ComVisible makes the public members reachable from COM callers such as script in an
        /// embedded browser.
        /// </summary>
        [ComVisible(true)]
        public class ScriptingObject
        {
            public static readonly string NavigateToSaveGamesMessageToken = "NavigateToSaveGamesMessageToken";

            public void navigate_to_savegames()
            {
                // The message carries only the sender; subscribers to this token decide what to
                // do.
                Messenger.Default.Send(new MessageBase(this), NavigateToSaveGamesMessageToken);
            }
        }

        #endregion

        #region Properties

        public static readonly string WebNavigationMessageToken = "WebNavigationMessageToken";

        public ICommand CloseCommand { get; private set; }
        public ICommand ShowCommand { get; private set; }

        private bool _isShown;
        /// <summary>
        /// Set raises the change notification, so bindings on IsShown update.
        /// </summary>
        public bool IsShown { get { return _isShown; } private set { Set(() => IsShown, ref _isShown, value); } }
        #endregion

        public VMEnrollSweepstake()
        {
            CloseCommand = new RelayCommand(Close);
            ShowCommand = new RelayCommand(Show);
        }

        public void Close()
        {
            // The guard makes a second Close a no-op, so the main window is asked to close this
            // modal only once.
            if (IsShown)
            {
                IsShown = false;
                ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            }
        }

        public void Show()
        {
            if (!IsShown)
            {
                IsShown = true;
                ViewModelLocator.MainWindowVM.ShowModalWindow(this, true, null);
            }
        }

        /// <summary>
        /// async void: the method returns at the first await, so a caller cannot wait for the
        /// navigation message or catch its errors.
        /// </summary>
        public async void GetFirstPage()
        {
            if (!SweepstakeService.Default.IsInited)
            {
                "SweepstakeService not initialized.".PrintLog();
                return;
            }

            // The save finishes before the URI is requested. A failed lookup in either helper
            // sends false, not an error.
            await SweepstakeService.Default.SaveSweepstakeProcedureTask(IsDropboxLinked(), IsSyncAtLeastOneGame());
            var uri = await SweepstakeService.Default.GetSweepstakeEnrollUriTask();
            Messenger.Default.Send(new GenericMessage<Uri>(this, uri), WebNavigationMessageToken);
        }

        #region used model no cloud

        // judge if dropbox is authorize
        private bool IsDropboxLinked()
        {
            // False if the save-games view model is missing, has no cloud service, or throws.
            return TryVMSaveGames(vm => vm.SyncThirdPartyCloudService != null && vm.SyncThirdPartyCloudService.IsLogin());
        }

        // judge whether at least one game is synced
        private bool IsSyncAtLeastOneGame()
        {
            // False for an empty collection; a game counts as synced when SyncedSavesTime is not
            // null.
            return TryVMGameBox(
                gameboxVM => gameboxVM.ShowGameCollection.Any(p => p.GameSave.SyncedSavesTime != null)
                );
        }

        #endregion

        #region Util methods

        /// <summary>
        /// Looks up the shared game box view model by key and runs func on it, returning
        /// defaultValue if the lookup yields no VMGameBox, func is null, or func throws. With T as
        /// bool the default is false.
        /// </summary>
        private T TryVMGameBox<T>(Func<VMGameBox, T> func, T defaultValue = default(T))
        {
            // Taken here so the log line can name this caller's method.
            string methodDesc = UtilityHelper.GetMethodDescription();

            var gameboxVM = DataRepository.Default["GameBoxVM"] as VMGameBox;
            if (gameboxVM == null || func == null)
                return defaultValue;

            try
            {
                return func(gameboxVM);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("Error {0} {1}", methodDesc, e));
                return defaultValue;
            }
        }

        /// <summary>
        /// Works like TryVMGameBox, but on the view model stored under the save-games key.
        /// </summary>
        private T TryVMSaveGames<T>(Func<VMSaveGames, T> func, T defaultValue = default(T))
        {
            string methodDesc = UtilityHelper.GetMethodDescription();

            var saveGameVM = DataRepository.Default["SaveGamesVM"] as VMSaveGames;
            if (saveGameVM == null || func == null)
                return defaultValue;
            try
            {
                return func(saveGameVM);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("Error {0} {1}", methodDesc, e));
                return defaultValue;
            }
        }

        #endregion
    }
}
