/*
 * Backs a confirmation dialog about a coupon deal, with Deal and Game set for display. Agree and
 * Cancel each close the modal window and then report the choice to CloseEvent subscribers through
 * IsAgree.
 */
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMCouponSecurity : BaseViewModel
    {
        public VMCouponSecurity()
        {
            // Both can-execute checks return true, so the buttons are never disabled.
            _agreeCommand = new RelayCommand(Agree, CanAgree);
            _cancelCommand = new RelayCommand(Cancel, CanCancel);
        }

        /// <summary>
        /// Raised after the modal window is closed, with IsAgree true for Agree and false for
        /// Cancel.
        /// </summary>
        public event EventHandler<VMCouponSecurityCloseEventArgs> CloseEvent;

        public const string DealPropertyName = "Deal";
        private DealEx _deal;
        public DealEx Deal
        {
            get
            {
                return _deal;
            }
            set
            {
                if (_deal == value)
                {
                    return;
                }

                _deal = value;
                RaisePropertyChanged(DealPropertyName);
            }
        }

        public const string GamePropertyName = "Game";
        private GameEx _game;
        public GameEx Game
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

        private RelayCommand _agreeCommand;
        public ICommand AgreeCommand
        {
            get
            {
                return _agreeCommand;
            }
        }
        private void Agree()
        {
            // Closing comes before the event, so handlers run with the dialog already removed from
            // the main window.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            RaiseCloseEvent(true);
        }
        bool CanAgree()
        {
            return true;
        }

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
        bool CanCancel()
        {
            return true;
        }

        private void RaiseCloseEvent(bool isAgree)
        {
            // Copying the delegate first means a subscriber leaving on another thread between the
            // check and the call cannot cause a null invocation.
            var handle = CloseEvent;
            if (handle != null)
            {
                handle(this, new VMCouponSecurityCloseEventArgs() { IsAgree = isAgree });
            }
        }
    }

    /// <summary>
    /// Carries the user's answer; IsAgree is a plain settable flag with no change notification.
    /// </summary>
    public class VMCouponSecurityCloseEventArgs : EventArgs
    {
        public VMCouponSecurityCloseEventArgs()
        { }
        private bool _isAgree;
        public bool IsAgree
        {
            get
            {
                return _isAgree;
            }
            set
            {
                _isAgree = value;
            }
        }
    }
}
