/*
 * Show copies the message text into ShareFileTip and opens the modal window through the
 * dispatcher, so it can be called from a share completion on any thread. CloseCommand removes the
 * tip from the main window.
 */
using System.Windows.Input;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// The tip over the main window that tells how a share ended.
    /// </summary>
    public class VMShareFileBalloonTip : BaseViewModel
    {
        private string _shareFileTip;

        public string ShareFileTip
        {
            get { return _shareFileTip; }
            set { Set(() => ShareFileTip, ref _shareFileTip, value); }
        }

        private RelayCommand _closeCommand;

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(() => ViewModelLocator.MainWindowVM.CloseModalWindow(this))); }
        }

        public void Show(ShareFileTipNotificationMessage message)
        {
            ShareFileTip = message.ShareFileTip;
            DispatcherHelper.Invoke(() => ViewModelLocator.MainWindowVM.ShowModalWindow(this));
        }
    }
}
