/*
 * Drives the modal dialog that adds one game to the user's wishlist through an injected store
 * client. AddCommand sends the request while IsBusy is set, and on success it sets IsCompleteAdd.
 * Cancel and Done close the modal, and ViewWishlist closes it and then navigates to the wishlist
 * view. Game must be assigned before AddCommand runs.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    using System;
    using System.ComponentModel;
    using Ixtelin.GameStore;
    using Ixtelin.GameStore.Models;
    using Ninject;
    using Ixtelin.Evnelia.Services.GameStore;
    using Ixtelin.WPF.Library.MVVM;
    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.Evnelia.Services;

    public class VMAddWishlist : BaseViewModel
    {
        public const string GamePropertyName = "Game";
        public const string IsCompleteAddPropertyName = "IsCompleteAdd";
        public const string IsBusyPropertyName = "IsBusy";

        private Game game;
        private bool isCompleteAdd;
        private bool isBusy;

        private RelayCommand addCommand;
        private RelayCommand cancelCommand;
        private RelayCommand doneCommand;
        private RelayCommand viewWishlistCommand;

        private IGameStoreClientEx server;

        /// <summary>
        /// Store client used only by the add request.
        /// </summary>
        public VMAddWishlist(IGameStoreClientEx server)
        {
            this.server = server;
        }

        public Game Game
        {
            get { return game; }
            set
            {
                if (game == value)
                {
                    return;
                }

                RaisePropertyChanging(GamePropertyName);
                game = value;
                RaisePropertyChanged(GamePropertyName);
            }
        }

        public bool IsCompleteAdd
        {
            get { return isCompleteAdd; }
            set
            {
                if (isCompleteAdd == value)
                {
                    return;
                }

                RaisePropertyChanging(IsCompleteAddPropertyName);
                isCompleteAdd = value;
                RaisePropertyChanged(IsCompleteAddPropertyName);
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy == value)
                {
                    return;
                }

                RaisePropertyChanging(IsBusyPropertyName);
                isBusy = value;
                RaisePropertyChanged(IsBusyPropertyName);
            }
        }

        /// <summary>
        /// Created on first read and reused, so every binding shares one command instance; the
        /// other three commands follow the same pattern.
        /// </summary>
        public RelayCommand AddCommand
        {
            get
            {
                return this.addCommand ?? (this.addCommand = new RelayCommand(
                    this.ExecuteAddCommand,
                    this.CanExecuteAddCommand));
            }
        }

        /// <summary>
        /// Runs as async void from the command, so the try block is where request failures are
        /// turned into a response for the shared handler below.
        /// </summary>
        private async void ExecuteAddCommand()
        {
            IsBusy = true;

            // Built in advance so the catch block has an object to fill when the call throws. That
            // includes a null Game, because game.ID is read inside the try.
            IGameStoreResponse response = new GameStoreResponse();
            try
            {
                response = await server.AddWishAsync(game.ID);
            }
            catch (Exception ex)
            {
                response.Description = ex.ToString();
                response.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [AddWishlist] AddWishAsync failed.\r\n{0}", ex), null, true);
            }
            // A Description of "OK" skips the handler and counts as success. Otherwise
            // HandleResponse decides: a true result ends here, clearing IsBusy and leaving
            // IsCompleteAdd unset, while a false result falls through to the completed state.
            if (response.Description != "OK" && GameStoreController.HandleResponse(response, "AddWish失败", true))
            {
                IsBusy = false;
                return;
            }

            IsCompleteAdd = true;

            IsBusy = false;
        }

        private bool CanExecuteAddCommand()
        {
            // Reports false while a request is in flight.
            return !IsBusy;
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return this.cancelCommand ?? (this.cancelCommand = new RelayCommand(
                    this.ExecuteCancelCommand,
                    this.CanExecuteCancelCommand));
            }
        }

        private void ExecuteCancelCommand()
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        private bool CanExecuteCancelCommand()
        {
            return true;
        }

        public RelayCommand DoneCommand
        {
            get
            {
                return this.doneCommand ?? (this.doneCommand = new RelayCommand(
                    this.ExecuteDoneCommand,
                    this.CanExecuteDoneCommand));
            }
        }

        private void ExecuteDoneCommand()
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        private bool CanExecuteDoneCommand()
        {
            return true;
        }

        public RelayCommand ViewWishlistCommand
        {
            get
            {
                return this.viewWishlistCommand ?? (this.viewWishlistCommand = new RelayCommand(
                    this.ExecuteViewWishlistCommand,
                    this.CanExecuteViewWishlistCommand));
            }
        }

        /// <summary>
        /// Closes this modal first, then shows the wishlist view resolved from the Ninject kernel.
        /// </summary>
        private void ExecuteViewWishlistCommand()
        {
            ExecuteDoneCommand();

            GameStoreController.NavigateToView(KernelLoader.Kernel.Get<VMWishlist>(), false);
        }

        private bool CanExecuteViewWishlistCommand()
        {
            return true;
        }
    }
}
