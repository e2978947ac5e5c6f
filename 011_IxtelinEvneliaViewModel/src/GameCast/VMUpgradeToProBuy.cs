/*
 * Drives the key-entry dialog that activates Pro. The user types four key groups, and each change
 * re-evaluates whether the activate command may run. Running it joins the groups, checks their
 * format and sends the key to ActivationService. On success this dialog is replaced by the
 * upgrading dialog. On failure the service's recorded error is read back and exposed as one true
 * Has*Error flag for the view.
 */
using System;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.ActivationInfoService;
using System.Text.RegularExpressions;
using System.Text;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class VMUpgradeToProBuy : BaseViewModel
    {
        #region filed

        /// <summary>
        /// isActiving is true while a request is in flight; the key groups hold the raw text of
        /// each input box, and activeError holds the last activation failure.
        /// </summary>
        bool isActiving = false;
        string key1, key2, key3, key4;
        ActivationErrors activeError = ActivationErrors.None;

        #endregion

        #region properties

        public bool IsActiving
        {
            get
            {
                return isActiving;
            }
            set
            {
                isActiving = value;
                RaisePropertyChanged("IsActiving");
            }
        }

        /// <summary>
        /// Each key setter re-queries ActiveCommand's can-execute, so the activate button turns on
        /// once all four groups together form a well-formed key.
        /// </summary>
        public string Key1
        {
            get { return key1 ; }
            set
            {
                key1 = value;
                RaisePropertyChanged("Key1");
                ((RelayCommand)ActiveCommand).RaiseCanExecuteChanged();
            }
        }

        public string Key2
        {
            get { return key2; }
            set
            {
                key2 = value;
                RaisePropertyChanged("Key2");
                ((RelayCommand)ActiveCommand).RaiseCanExecuteChanged();
            }
        }

        public string Key3
        {
            get { return key3; }
            set
            {
                key3 = value;
                RaisePropertyChanged("Key3");
                ((RelayCommand)ActiveCommand).RaiseCanExecuteChanged();
            }
        }

        public string Key4
        {
            get { return key4; }
            set
            {
                key4 = value;
                RaisePropertyChanged("Key4");
                ((RelayCommand)ActiveCommand).RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Notifies only the derived Has* flags, and only when the value actually changes; at most
        /// one of them is true, matching the current enum value.
        /// </summary>
        public ActivationErrors ActiveError
        {
            get { return activeError; }
            set 
            {
                if (value != activeError)
                {
                    activeError = value;
                    RaisePropertyChanged("HasHttpError");
                    RaisePropertyChanged("HasWrongKeyError");
                    RaisePropertyChanged("HasSystemError");
                    RaisePropertyChanged("HasUsedKeyError");
                    RaisePropertyChanged("HasLifeTimeKeyError");
                    RaisePropertyChanged("HasBeyondTimeError");
                    RaisePropertyChanged("HasBeyondTimeMonthError");
                }
            }
        }

        public bool HasHttpError
        {
            get { return ActiveError == ActivationErrors.Http; }
        }

        public bool HasWrongKeyError
        {
            get { return ActiveError == ActivationErrors.WrongKey; }
        }

        public bool HasSystemError
        {
            get { return ActiveError == ActivationErrors.System; }
        }

        public bool HasUsedKeyError
        {
            get { return ActiveError == ActivationErrors.UsedKey; }
        }

        public bool HasLifeTimeKeyError
        {
            get { return ActiveError == ActivationErrors.LifeTimeKey; }
        }

        public bool HasBeyondTimeError
        {
            get { return ActiveError == ActivationErrors.BeyondTime; }
        }

        public bool HasBeyondTimeMonthError
        {
            get { return ActiveError == ActivationErrors.BeyondTimeMonth; }
        }

        #endregion

        #region Close Command
        RelayCommand _closeAdCommand;
        public ICommand CloseAdCommand
        {
            get
            {
                // Closing is allowed only while no activation is running, per the predicate below.
                return _closeAdCommand ?? (_closeAdCommand = new RelayCommand(() =>
                {
                    ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                }, () =>
                {
                    return !IsActiving;
                }));
            }
        }
        #endregion

        #region Active Command
        RelayCommand _activeCommand;
        public ICommand ActiveCommand
        {
            get
            {
                // Async lambda: everything after the await continues once the service call
                // finishes.
                return _activeCommand ?? (_activeCommand = new RelayCommand( async () =>
                    {
                        // Reset to None first, so a repeat of the same error is a real change when
                        // SetError assigns it again, and the view's flags get re-raised.
                        ActiveError = ActivationErrors.None;

                        IsActiving = true;

                        // An empty result means the four groups do not form a valid key, and
                        // nothing is sent.
                        var serialNum = GetKeys();
                        if (!string.IsNullOrEmpty(serialNum))
                        {
                            var service = new ActivationService();
                            // The service is created per call and disposed right after the request
                            // returns.
                            var result = await service.Active(serialNum);
                            service.Dispose();

                            IsActiving = false;
                            // Any result other than true goes to SetError, which asks the service
                            // why activation failed.
                            if (result == true)
                            {
                                // The dialog swap runs through DispatcherHelper so the modal
                                // window calls happen on the dispatcher thread.
                                DispatcherHelper.Invoke(() =>
                                    {
                                        ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                                        ViewModelLocator.MainWindowVM.ShowModalWindow(ViewModelLocator.GameCastUpgradingVM, true);
                                    });
                            }
                            else
                            {
                                SetError();
                            }
                        }
                        IsActiving = false;
                    }, () =>
                {
                    // Enabled only when idle and the composed key passes the format check in
                    // GetKeys.
                    return !IsActiving  && !string.IsNullOrEmpty(GetKeys());
                }));
            }
        }

        /// <summary>
        /// Joins the four groups with dashes and returns the result only if every group is exactly
        /// five ASCII letters or digits. For example, ABCDE, 12345, fghij and K0L1M give
        /// ABCDE-12345-fghij-K0L1M. A four-character or null group breaks the pattern and yields an
        /// empty string, since appending null adds nothing.
        /// </summary>
        private string GetKeys()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Key1);
            sb.Append("-");
            sb.Append(Key2);
            sb.Append("-");
            sb.Append(Key3);
            sb.Append("-");
            sb.Append(Key4);
            var serialNum = sb.ToString();
            var pattern = "^[A-Za-z0-9]{5}-[A-Za-z0-9]{5}-[A-Za-z0-9]{5}-[A-Za-z0-9]{5}$";
            if (Regex.IsMatch(serialNum, pattern))
            {
                return serialNum;
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the error the activation service recorded for the failed attempt and publishes it.
        /// It then re-queries the activate command's state.
        /// </summary>
        private void SetError()
        {
            var service = new ActivationService();
            var actInfo = service.GetActivationInfo();
            ActiveError = actInfo.Error;
            service.Dispose();
            ((RelayCommand)(ActiveCommand)).RaiseCanExecuteChanged();
        }
        #endregion
    }
}
