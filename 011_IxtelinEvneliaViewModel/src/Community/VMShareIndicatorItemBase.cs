using System;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.SNS;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// One file being shared to a social network (ShareIndicatorView): the SNS client's progress and completion for
    /// this file (keyed by its path) go to ShareFileInfo and out through OnShareProcessChaged / OnShareProcessComplete.
    /// HandleHide hands the share on to the background group (VMShareIndicatorGroup); CancelShareCommand stops it.
    /// </summary>
    public abstract class VMShareIndicatorItemBase : BaseViewModel
    {
        private SNSClient _client;
        private bool _isSharing;

        public ShareFileInfoBase ShareFileInfo { get; set; }

        public ShareCommandType ShareCommandType { get; set; }

        /// <summary>The background share kind this item belongs to (Cancel_Facebook, Cancel_Youtube, Cancel_Twitter).</summary>
        public abstract CancelBackgrounShareType ShareKind { get; }

        public bool IsSharing
        {
            get { return _isSharing; }
            private set { Set(() => IsSharing, ref _isSharing, value); }
        }

        public event EventHandler<ShareFileInfoBase> OnShareProcessChaged;

        public event EventHandler<ShareFileInfoBase> OnShareProcessComplete;

        private RelayCommand _cancelShareCommand;

        public ICommand CancelShareCommand
        {
            get { return _cancelShareCommand ?? (_cancelShareCommand = new RelayCommand(CancelShare)); }
        }

        private RelayCommand _hideCommand;

        public ICommand HideCommand
        {
            get { return _hideCommand ?? (_hideCommand = new RelayCommand(HandleHide)); }
        }

        /// <summary>
        /// Keeps sharing in the background: the item leaves the main window and joins the share group.
        /// </summary>
        public void HandleHide()
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            var group = DataRepository.Default["ShareIndicatorGroupVM"] as VMShareIndicatorGroup;
            if (IsSharing && group != null)
            {
                group.Add(this);
            }
        }

        /// <summary>Starts the upload with the client; its events for this file drive the progress.</summary>
        protected void Share(SNSClient client, Action<SNSClient> post)
        {
            _client = client;
            client.HttpSendProgress += Client_HttpSendProgress;
            client.HttpSendComplete += Client_HttpSendComplete;
            IsSharing = true;
            post(client);
        }

        protected abstract void CancelPost(SNSClient client);

        private void CancelShare()
        {
            if (_client != null && IsSharing)
            {
                CancelPost(_client);
            }
        }

        private bool IsThisFile(string key)
        {
            return ShareFileInfo != null && string.Equals(key, ShareFileInfo.FullPath, StringComparison.OrdinalIgnoreCase);
        }

        private void Client_HttpSendProgress(object sender, HttpSendProgressEventArgs e)
        {
            if (!IsThisFile(e.OnlyKey))
                return;

            ShareFileInfo.TotalBytes = e.TotalBytes;
            ShareFileInfo.TransferredBytes = e.TransferredBytes;
            ShareFileInfo.TransfrePercentage = e.ProgressPercentage;
            OnShareProcessChaged?.Invoke(this, ShareFileInfo);
        }

        private void Client_HttpSendComplete(object sender, HttpSendResult e)
        {
            if (!IsThisFile(e.OnlyKey))
                return;

            var client = sender as SNSClient;
            if (client != null)
            {
                client.HttpSendProgress -= Client_HttpSendProgress;
                client.HttpSendComplete -= Client_HttpSendComplete;
            }
            IsSharing = false;
            ShareFileInfo.ErrorMessage = e.status == ResultType.Succeed ? null : (e.strDescription ?? e.status.ToString());

            var group = DataRepository.Default["ShareIndicatorGroupVM"] as VMShareIndicatorGroup;
            if (group != null)
            {
                group.Remove(this);
            }
            if (e.status != ResultType.Canceled)
            {
                ViewModelLocator.ShareFileBalloonTipVM.Show(new ShareFileTipNotificationMessage(ShareFileInfo.ErrorMessage
                    ?? UtilityHelper.GetStringResources("Community_ShareSucceedTip")));
            }
            OnShareProcessComplete?.Invoke(this, ShareFileInfo);
        }
    }
}
