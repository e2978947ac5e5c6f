/*
 * Drives the license agreement page. The agree command is enabled only while IsAgreeLicense is
 * set, and it switches the sign-up-or-login host to the login view model. Disagreeing executes the
 * application's CloseWithTip command against the main window, and a separate command closes this
 * view model through the main window's modal host. Each command is created on first access and
 * cached in its field.
 */
using System.Windows;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.WPF.Library.MVVM;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.SSO
{
    public class VMLicenseAgreement : BaseViewModel
    {
        #region IsAgreeLicense

        public const string IsAgreeLicensePropertyName = "IsAgreeLicense";

        /// <summary>
        /// The only condition AgreeLicenseCommand checks before it can run.
        /// </summary>
        private bool _isAgreeLicense;

        public bool IsAgreeLicense
        {
            get
            {
                return this._isAgreeLicense;
            }

            set
            {
                if (this._isAgreeLicense != value)
                {
                    this._isAgreeLicense = value;
                    RaisePropertyChanged(IsAgreeLicensePropertyName);
                }
            }
        }

        #endregion IsAgreeLicense

        public VMLicenseAgreement()
        {
        }

        public ICommand DisagreeLicenseCommand
        {
            get
            {
                return _disagreeLicenseCommand
                    ?? (_disagreeLicenseCommand = new RelayCommand(
                    () =>
                    {
                        // Routed command executed with the main window as its target, so the
                        // response depends on that window's handling of CloseWithTip.
                        AppCommands.CloseWithTip.Execute(null, Application.Current.MainWindow);
                    }));
            }
        }

        public ICommand AgreeLicenseCommand
        {
            get
            {
                return _agreeLicenseCommand
                    ?? (_agreeLicenseCommand = new RelayCommand(
                    () =>
                    {
                        (ViewModelLocator.MainWindowVM.ActiveVM as VMSignUpOrLogin).ActiveVM = ViewModelLocator.LoginVM;
                    }, () =>
                    {
                        return IsAgreeLicense;
                    }));
            }
        }

        public ICommand CloseWindowCommand
        {
            get
            {
                return _closeWindowCommand
                    ?? (_closeWindowCommand = new RelayCommand(
                    () =>
                    {
                        // Passes this instance to the main window's modal host to be closed.
                        ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                    }));
            }
        }

        private RelayCommand _disagreeLicenseCommand;
        private RelayCommand _agreeLicenseCommand;
        private RelayCommand _closeWindowCommand;
    }
}
