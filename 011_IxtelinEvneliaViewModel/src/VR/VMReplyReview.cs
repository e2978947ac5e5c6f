/*
 * Drives the modal reply dialog for one review. Content feeds CanSubmit, which gates the submit
 * command, and Submit posts the trimmed text through a VR service client. On success it raises the
 * review's comment count and closes the dialog; on failure it logs and asks the attached view to
 * show an error. The view attaches through ViewLoaded and ViewUnloaded, and Closed tells the
 * opener whether the reply was posted.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.VR;
    using Ixtelin.VR;
    using Ixtelin.WPF.Library.MVVM;
    using Ixtelin.WPF.Library.MVVM.Command;
    using System;
    using System.Windows.Input;

    /// <summary>The dialog that replies to a review: posts the comment to the store and tells the review when it closes.</summary>
    public class VMReplyReview : BaseViewModel
    {
        private readonly Review _review;
        private IReplyReviewView _view;
        /// <summary>
        /// True while a post is in flight; CanSubmit refuses then, so a second click cannot send
        /// the same reply twice.
        /// </summary>
        private bool _submitBusy = false;

        public event EventHandler<VMReplyReviewCloseArgs> Closed;

        public VMReplyReview(Review review)
        {
            if (review == null)
            {
                throw new ArgumentNullException("review");
            }
            _review = review;
        }

        public Review Review
        {
            get { return _review; }
        }

        public const string ContentPropertyName = "Content";
        private string _content;
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (_content == value)
                {
                    return;
                }
                _content = value;
                RaisePropertyChanged(ContentPropertyName);
                // CanSubmit reads the content, so each edit must refresh the command's enabled
                // state.
                RaiseSubmitCanExecute();
            }
        }

        private RelayCommand _submitCommand;
        public ICommand SubmitCommand
        {
            get { return _submitCommand ?? (_submitCommand = new RelayCommand(Submit, CanSubmit)); }
        }

        private async void Submit()
        {
            // Checked again here because the command can run without its can-execute being
            // consulted; when ShowOfflineMessage returns true nothing is posted.
            if (!CanSubmit() || VRViewModelHelper.ShowOfflineMessage())
            {
                return;
            }

            _submitBusy = true;
            RaiseSubmitCanExecute();
            try
            {
                using (var client = VRService.Default.GetClient())
                {
                    // The length limit in CanSubmit applies to the untrimmed text, while the
                    // trimmed text is what gets posted.
                    await client.PostCommentAsync(_review.ID, _content.Trim());
                }
                // Counted only after the post returns, and before Close, so Closed handlers
                // already see the new count.
                _review.CommentsCount++;
                Close(true);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [VMReplyReview] Reply review failed: {0}", ex));
                // Copied to a local so that an unload in between cannot null it after the check;
                // with no view attached the error is only logged.
                var view = _view;
                if (view != null)
                {
                    view.ShowError("VR_ReplyReviewFailed");
                }
            }
            finally
            {
                // Runs after success too, so the command is re-enabled even once the dialog has
                // closed.
                _submitBusy = false;
                RaiseSubmitCanExecute();
            }
        }

        private bool CanSubmit()
        {
            return !_submitBusy && !string.IsNullOrWhiteSpace(_content) && _content.Length <= VRSettings.MaxCommentLength;
        }

        private void RaiseSubmitCanExecute()
        {
            if (_submitCommand != null)
            {
                _submitCommand.RaiseCanExecuteChanged();
            }
        }

        private RelayCommand _cancelCommand;
        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => Close(false))); }
        }

        private void Close(bool submited)
        {
            // The modal window is removed before Closed fires; Cancel arrives here with false, a
            // successful Submit with true.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            var handler = Closed;
            if (handler != null)
            {
                handler(this, new VMReplyReviewCloseArgs(submited));
            }
        }

        public void ViewLoaded(IReplyReviewView view)
        {
            _view = view;
        }

        public void ViewUnloaded()
        {
            _view = null;
        }
    }

    public class VMReplyReviewCloseArgs : EventArgs
    {
        public VMReplyReviewCloseArgs(bool submited)
        {
            _submited = submited;
        }

        private bool _submited = false;
        public bool Submited
        {
            get { return _submited; }
        }
    }
}
