/*
 * Backs a prompt naming FileName. Confirm and cancel both close the modal window through the main
 * window view model, then raise Closed with isCanceled false or true respectively.
 */
using System;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// Asks before a screenshot or video is deleted; Closed tells whether the user cancelled.
    /// </summary>
    public class VMDeleteCommunityFileTip : BaseViewModel
    {
        private string _fileName;

        public string FileName
        {
            get { return _fileName; }
            set { Set(() => FileName, ref _fileName, value); }
        }

        public event EventHandler<DeleteFileTipViewClosedEventArgs> Closed;

        private RelayCommand _confirmCommand;

        public ICommand ConfirmCommand
        {
            get { return _confirmCommand ?? (_confirmCommand = new RelayCommand(() => Close(false))); }
        }

        private RelayCommand _cancelCommand;

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => Close(true))); }
        }

        /// <summary>
        /// Closes before raising Closed, so handlers run once the prompt is gone; with no
        /// subscriber only the window closes.
        /// </summary>
        private void Close(bool isCanceled)
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            Closed?.Invoke(this, new DeleteFileTipViewClosedEventArgs(isCanceled));
        }
    }
}
