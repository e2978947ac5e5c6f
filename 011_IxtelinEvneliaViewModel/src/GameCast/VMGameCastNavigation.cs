/*
 * Tracks whether the GameCast user has Pro status and switches between the GameCast page view
 * models. The constructor creates an ActivationService, subscribes to its pro-status event and
 * reads the activation info once. After that, every read of IsPro calls GetIsPro again, which also
 * refreshes IsProSuspended and IsTemporaryProState. GetNewPage cleans up the outgoing page before
 * taking the next one from ViewModelLocator. ShowUpgradeInfo chooses between the suspended and buy
 * dialogs using the flags that GetIsPro last stored, and Cleanup detaches the event handler that
 * RaiseProChange attaches again.
 */
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.ActivationInfoService;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    using System;
    using System.Windows;

    public class VMGameCastNavigation : BaseNavigationViewModel
    {
        protected Ixtelin.Evnelia.Model.IActivationInfoService service;
        #region -- Properties --
        public const string IsProPropertyName = "IsPro";
        private bool isPro;
        public bool IsPro
        {
            // The getter queries the service again on every read instead of returning the cached
            // field, so bindings always see current activation data. Each read may also raise
            // change notifications for the two related flags.
            get { isPro = GetIsPro(); return isPro; }
            set
            {
                // The setter raises the notification even when the value has not changed.
                isPro = value;
                RaisePropertyChanged(IsProPropertyName);
            }
        }
        /// <summary>
        /// Reads the activation info once and copies its suspended and temporary flags into their
        /// properties before returning the Pro flag. IsProSuspended is therefore only as current as
        /// the last call to this method.
        /// </summary>
        public bool GetIsPro()
        {
            var data = service.GetActivationInfo();
            IsProSuspended = data.IsProSuspended;
            IsTemporaryProState = data.IsTemporaryState;
            return data.IsPro;
        }

        private bool isProSuspended;

        public bool IsProSuspended
        {
            get { return isProSuspended; }
            set
            {
                if (isProSuspended != value)
                {
                    isProSuspended = value;
                    RaisePropertyChanged("IsProSuspended");
                }
            }
        }

        private bool isTemporaryProState;

        public bool IsTemporaryProState
        {
            get { return isTemporaryProState; }
            set
            {
                if (isTemporaryProState != value)
                {
                    isTemporaryProState = value;
                    RaisePropertyChanged("IsTemporaryProState");
                }
            }
        }


        #endregion -- Properties --

        public IBaseViewModel GetNewPage(GameCastNavigationTypes param)
        {
            // The outgoing page is cleaned up before ActiveVM is replaced. An ActiveVM that is not
            // a BaseViewModel is replaced without any cleanup.
            if (ActiveVM != null && ActiveVM is BaseViewModel)
            {
                (ActiveVM as BaseViewModel).Cleanup();
            }
            switch (param)
            {
                case GameCastNavigationTypes.InGame:
                    ActiveVM = ViewModelLocator.GameCastInGameVM;
                    CurrentPage = param;
                    break;
                case GameCastNavigationTypes.Recordings:
                    ActiveVM = ViewModelLocator.GameCastRecordingsVM;
                    CurrentPage = param;
                    break;
                // Stream, Webcam and Capture change ActiveVM but leave CurrentPage at its previous
                // value.
                case GameCastNavigationTypes.Stream:
                    ActiveVM = ViewModelLocator.GameCastStreamVM;
                    break;
                case GameCastNavigationTypes.Webcam:
                    ActiveVM = ViewModelLocator.GameCastWebcamVM;
                    break;
                case GameCastNavigationTypes.Capture:
                    ActiveVM = ViewModelLocator.GameCastCaptureVM;
                    break;
                // Any value not matched above opens the shortcut keys page and records it as
                // CurrentPage.
                default:
                    ActiveVM = ViewModelLocator.GameCastShortcutKeysVM;
                    CurrentPage = param;
                    break;
            }

            return ActiveVM;
        }

        public VMGameCastNavigation()
            : base()
        {
            service = new ActivationService();
            service.OnProStatusChanged += service_OnProStatusChanged;
            IsPro = GetIsPro();
        }

        public virtual void RaiseProChange()
        {
            if (service != null)
            {
                // Removing the handler before adding it leaves exactly one subscription, whether
                // or not Cleanup ran earlier, so the handler does not fire twice per event.
                service.OnProStatusChanged -= service_OnProStatusChanged;
                service.OnProStatusChanged += service_OnProStatusChanged;
            }

            IsPro = GetIsPro();
            RaisePropertyChanged(IsProPropertyName);
        }

        protected virtual void service_OnProStatusChanged(object sender, EventArgs e)
        {
            IsPro = GetIsPro();
        }

        public override void Cleanup()
        {
            if (service != null)
            {
                service.OnProStatusChanged -= service_OnProStatusChanged;
            }
        }

        public void ShowUpgradeInfo()
        {
            // When Pro is suspended, the suspended dialog is shown and the method returns, without
            // the duplicate-window check used below.
            if(IsProSuspended)
            {
                ViewModelLocator.MainWindowVM.ShowModalWindow(ViewModelLocator.GameCastProSuspendedVM);
                return;
            }

            // Modal windows are compared by the view model's full type name, so the buy dialog is
            // not opened a second time while one is already showing.
            if (!ViewModelLocator.MainWindowVM.ContainsModalWindow(ViewModelLocator.GameCastUpgradeToProBuyVM.GetType().FullName))
            {
                ViewModelLocator.MainWindowVM.ShowModalWindow(ViewModelLocator.GameCastUpgradeToProBuyVM);
            }
        }

        private RelayCommand learnMoreCommand;
        public RelayCommand LearnMoreCommand
        {
            get
            {
                // The command is created on first access and the same instance is reused
                // afterwards.
                return learnMoreCommand ?? (learnMoreCommand = new RelayCommand(() =>
                {
                    ShowUpgradeInfo();
                }));
            }
        }
    }
}
