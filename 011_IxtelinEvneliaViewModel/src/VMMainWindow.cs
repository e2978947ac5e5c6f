using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.Games;
using Ixtelin.WPF.Library.MVVM;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// The main window: the page it shows (ActiveVM: sign-up or log-in, then the main navigation), the modal windows
    /// over the page (the last one shown on top), the dialog windows over those, the gamepad controller hint and the
    /// suspension window.
    /// </summary>
    public class VMMainWindow : BaseNavigationViewModel
    {
        private class ModalWindowOptions
        {
            public bool IsShowMask;
            public Action OnClosed;
        }

        private readonly Dictionary<IBaseViewModel, ModalWindowOptions> _modalWindowOptions = new Dictionary<IBaseViewModel, ModalWindowOptions>();

        public VMMainWindow()
        {
            ModalWindows = new ObservableCollection<IBaseViewModel>();
            DialogWindows = new ObservableCollection<VMDialogWindow>();
        }

        #region Modal windows

        public ObservableCollection<IBaseViewModel> ModalWindows { get; private set; }

        /// <summary>
        /// The modal window on top, null when none is shown.
        /// </summary>
        public IBaseViewModel ModalWindowVM
        {
            get { return ModalWindows.LastOrDefault(); }
        }

        public bool IsShowModalWindow
        {
            get { return ModalWindows.Count > 0; }
        }

        /// <summary>
        /// Whether the modal window on top asked for the page to be masked behind it.
        /// </summary>
        public bool IsShowModalMask
        {
            get
            {
                IBaseViewModel top = ModalWindowVM;
                return top != null && _modalWindowOptions[top].IsShowMask;
            }
        }

        public void ShowModalWindow(IBaseViewModel viewModel)
        {
            ShowModalWindow(viewModel, false, null);
        }

        public void ShowModalWindow<T>(T viewModel) where T : IBaseViewModel
        {
            ShowModalWindow(viewModel, false, null);
        }

        public void ShowModalWindow(IBaseViewModel viewModel, bool isShowMask)
        {
            ShowModalWindow(viewModel, isShowMask, null);
        }

        /// <param name="onClosed">Run once the window is closed (CloseModalWindow or ClearModalWindow).</param>
        public void ShowModalWindow(IBaseViewModel viewModel, bool isShowMask, Action onClosed)
        {
            if (viewModel == null || _modalWindowOptions.ContainsKey(viewModel))
            {
                return;
            }

            _modalWindowOptions.Add(viewModel, new ModalWindowOptions { IsShowMask = isShowMask, OnClosed = onClosed });
            ModalWindows.Add(viewModel);
            RaiseModalWindowsChanged();
        }

        public void CloseModalWindow(IBaseViewModel viewModel)
        {
            ModalWindowOptions options;
            if (viewModel == null || !_modalWindowOptions.TryGetValue(viewModel, out options))
            {
                return;
            }

            _modalWindowOptions.Remove(viewModel);
            ModalWindows.Remove(viewModel);
            RaiseModalWindowsChanged();

            if (options.OnClosed != null)
            {
                options.OnClosed();
            }
        }

        /// <summary>
        /// Closes every modal window, the top one first.
        /// </summary>
        public void ClearModalWindow()
        {
            foreach (IBaseViewModel viewModel in ModalWindows.Reverse().ToList())
            {
                CloseModalWindow(viewModel);
            }
        }

        /// <param name="typeFullName">Full name of the view model's type.</param>
        public bool ContainsModalWindow(string typeFullName)
        {
            return ModalWindows.Any(p => p.GetType().FullName == typeFullName);
        }

        private void RaiseModalWindowsChanged()
        {
            RaisePropertyChanged("ModalWindowVM");
            RaisePropertyChanged("IsShowModalWindow");
            RaisePropertyChanged("IsShowModalMask");
        }

        #endregion

        #region Dialog windows

        public ObservableCollection<VMDialogWindow> DialogWindows { get; private set; }

        /// <summary>
        /// The dialog window on top, null when none is shown.
        /// </summary>
        public VMDialogWindow DialogWindowVM
        {
            get { return DialogWindows.LastOrDefault(); }
        }

        public bool IsShowDialogWnd
        {
            get { return DialogWindows.Count > 0; }
        }

        public void ShowDialogWindow(VMDialogWindow viewModel)
        {
            if (viewModel == null || DialogWindows.Contains(viewModel))
            {
                return;
            }

            DialogWindows.Add(viewModel);
            RaiseDialogWindowsChanged();
        }

        public void CloseDialogWindow(VMDialogWindow viewModel)
        {
            if (DialogWindows.Remove(viewModel))
            {
                RaiseDialogWindowsChanged();
            }
        }

        private void RaiseDialogWindowsChanged()
        {
            RaisePropertyChanged("DialogWindowVM");
            RaisePropertyChanged("IsShowDialogWnd");
        }

        #endregion

        #region IsShowController

        public const string IsShowControllerPropertyName = "IsShowController";

        private bool _isShowController;

        /// <summary>
        /// Shows the gamepad controller hint (a gamepad is attached and the user wants the hint).
        /// </summary>
        public bool IsShowController
        {
            get { return _isShowController; }
            set
            {
                if (_isShowController != value)
                {
                    _isShowController = value;
                    RaisePropertyChanged(IsShowControllerPropertyName);
                }
            }
        }

        #endregion

        #region Suspension window

        public const string SuspensionVMPropertyName = "SuspensionVM";

        private VMSuspension _suspensionVM;

        /// <summary>
        /// The small boost/restore window that floats over the desktop.
        /// </summary>
        public VMSuspension SuspensionVM
        {
            get { return _suspensionVM; }
            private set
            {
                if (_suspensionVM != value)
                {
                    _suspensionVM = value;
                    RaisePropertyChanged(SuspensionVMPropertyName);
                }
            }
        }

        public const string IsShowSuspensionWindowPropertyName = "IsShowSuspensionWindow";

        private bool _isShowSuspensionWindow;

        public bool IsShowSuspensionWindow
        {
            get { return _isShowSuspensionWindow; }
            private set
            {
                if (_isShowSuspensionWindow != value)
                {
                    _isShowSuspensionWindow = value;
                    RaisePropertyChanged(IsShowSuspensionWindowPropertyName);
                }
            }
        }

        public void ShowSuspensionWindow()
        {
            if (SuspensionVM == null)
            {
                SuspensionVM = new VMSuspension();
            }
            IsShowSuspensionWindow = true;
        }

        public void CloseSuspensionWindow()
        {
            IsShowSuspensionWindow = false;
        }

        #endregion
    }
}
