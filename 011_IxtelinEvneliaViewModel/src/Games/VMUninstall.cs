/*
 * Backs an uninstall confirmation dialog for one Game. Both the uninstall and cancel commands
 * close the dialog through the main window view model and then raise CloseEvent, whose IsUninstall
 * value tells the subscriber which button was chosen. IsVRGame records whether the game has an
 * Installation.
 */
#region

using System;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

#endregion

namespace Ixtelin.Evnelia.ViewModel.Games
{
	public class VMUninstall : BaseViewModel
	{
        private Game _game;

        public const string GamePropertyName = "Game";
        /// <summary>
        /// Compared by reference, so assigning the same Game instance raises no change.
        /// </summary>
        public Game Game
        {
            get
            {
                return _game;
            }
            set
            {
                if (_game == value)
                {
                    return;
                }
                _game = value;
                RaisePropertyChanged(GamePropertyName);
            }
        }

        private bool _isVRGame;
        public const string IsVRGamePropertyName = "IsVRGame";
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
                RaisePropertyChanged(IsVRGamePropertyName);
			}
		}

        /// <summary>
		/// Initializes a new instance of the VMUninstall class.
        /// </summary>
        #region Constructions

        public VMUninstall()
		{
            var imageSrc = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"C:\Windows\WinSxS\amd64_microsoft-windows-shell-wallpaper-theme1_31bf3856ad364e35_6.3.9600.16384_none_c798631778e4f8cc\img1.jpg", UriKind.RelativeOrAbsolute));
            // Freezing makes the image read-only and usable from threads other than the one that
            // created it.
            imageSrc.Freeze();

            _game = new Game()
            {
                Name = "World of Warcraft",
                IconSource = imageSrc,
                CoverType = GameCoverType.DefaultCover,
            };
		    _isVRGame = false;
		}

        /// <summary>
        /// The game must not be null, because its Installation is read at once. IsVRGame is true
        /// exactly when that Installation exists.
        /// </summary>
        public VMUninstall(Game game)
        {
            _game = game;
            _isVRGame = _game.Installation != null;

            _uninstallCommand = new RelayCommand(Uninstall, CanUninstall);
            _cancelCommand = new RelayCommand(Cancel, CanCancel);
        }

		#endregion // Constructions
        
        /// <summary>
        /// Uninstall 
        /// </summary>
        private RelayCommand _uninstallCommand;
        public ICommand UninstallCommand
        {
            get
            {
                return _uninstallCommand;
            }
        }

        private void Uninstall()
        {
            // The dialog is closed before CloseEvent is raised, so subscribers act after it is
            // gone. Cancel uses the same order.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);

            RaiseCloseEvent(true);
        }

        private bool CanUninstall()
        {
            return true;
        }

        /// <summary>
        /// Cancel.
        /// </summary>
        private RelayCommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand;
            }
        }

        private void Cancel()
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            RaiseCloseEvent(false);
        }

        private bool CanCancel()
        {
            return true;
        }

        #region Event Raise

        public event EventHandler<VMUninstallDialogArgs> CloseEvent;

        /// <summary>
        /// With no subscriber, the choice is dropped silently.
        /// </summary>
        private void RaiseCloseEvent(bool isUninstall)
        {
            if (CloseEvent != null)
            {
                VMUninstallDialogArgs args = new VMUninstallDialogArgs()
                {
                    IsUninstall = isUninstall
                };
                CloseEvent(this, args);
            }
        }
        #endregion
	}

	/// <summary>
	/// Carries the dialog choice: true after Uninstall, false after Cancel. A new instance defaults
	/// to false.
	/// </summary>
	public class VMUninstallDialogArgs : EventArgs
	{
	    private bool _isUninstall;

	    public bool IsUninstall
	    {
	        get
	        {
	           return _isUninstall;
	        }
	        set
	        {
	            _isUninstall = value;
	        }
	    }
	}
}
