/*
 * Backs a modal window showing one grabbed coupon code and its instructions over the main window.
 * CopyCommand puts the code on the clipboard and stays disabled while no code is set; CloseCommand
 * asks the main window to close this modal.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Shows a coupon code the user grabbed, with how to use it, over the main window; the code can be copied.
    /// </summary>
    public class VMGetOldCoupon : BaseViewModel
    {
        private RelayCommand _copyCommand;
        private RelayCommand _closeCommand;

        public string Code { get; set; }

        public string Instruction { get; set; }

        public int TotalCodeCount { get; set; }

        public ICommand CopyCommand
        {
            get { return _copyCommand ?? (_copyCommand = new RelayCommand(Copy, () => !string.IsNullOrEmpty(Code))); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(() => ViewModelLocator.MainWindowVM.CloseModalWindow(this))); }
        }

        private void Copy()
        {
            // Clipboard errors are logged and swallowed, so a failed copy never breaks the dialog.
            try
            {
                Clipboard.SetText(Code);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMGetOldCoupon] copy failed.\r\n{0}", ex));
            }
        }
    }
}
