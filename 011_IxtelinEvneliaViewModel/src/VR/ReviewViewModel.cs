/*
 * Binds one review to its comment list and to the reader's actions on it. Comments are fetched on
 * demand in pages of five, using the current count as the offset. Busy flags gate each command's
 * CanExecute, and every async handler clears its flag and requeries in finally. Report toggles a
 * spam flag. Approve and Disapprove share one busy flag and one service call; they toggle the
 * review's approval and adjust its approval and disapproval counters locally once the call
 * succeeds. Replying opens a modal dialog, and a submitted reply re-enables comment loading.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.VR;
    using Ixtelin.VR;
    using Ixtelin.WPF.Library.MVVM;
    using Ixtelin.WPF.Library.MVVM.Command;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    public class ReviewViewModel : BaseViewModel
    {
        /// <summary>
        /// Leaves _review null, and every command reads it, so Review has to be set before any of
        /// them runs.
        /// </summary>
        public ReviewViewModel()
        { }

        public ReviewViewModel(Review review)
        {
            if (review == null)
            {
                throw new ArgumentNullException("review");
            }
            _review = review;
            // Only seeds HasComments; the Comments collection stays empty until LoadMore runs.
            _hasComments = review.CommentsCount > 0;
        }

        public const string ReviewPropertyName = "Review";
        private Review _review = null;
        public Review Review
        {
            get
            {
                return _review;
            }
            set
            {
                if (_review == value) { return; }
                _review = value;
                RaisePropertyChanged(ReviewPropertyName);
            }
        }

        public const string CommentsPropertyName = "Comments";
        private ObservableCollection<CommentViewModel> _comments = new ObservableCollection<CommentViewModel>();
        public ObservableCollection<CommentViewModel> Comments { get { return _comments; } }

        public const string HasMoreCommentsPropertyName = "HasMoreComments";
        /// <summary>
        /// Starts true so the first LoadMore is allowed before the server's total is known.
        /// </summary>
        private bool _hasMoreComments = true;
        public bool HasMoreComments
        {
            get
            {
                return _hasMoreComments;
            }
            set
            {
                if (_hasMoreComments == value)
                {
                    return;
                }
                _hasMoreComments = value;
                RaisePropertyChanged(HasMoreCommentsPropertyName);
            }
        }

        public const string LoadMoreBusyPropertyName = "LoadMoreBusy";
        private bool _loadMoreBusy = false;
        public bool LoadMoreBusy
        {
            get
            {
                return _loadMoreBusy;
            }
            set
            {
                if (_loadMoreBusy == value)
                {
                    return;
                }
                _loadMoreBusy = value;
                RaisePropertyChanged(LoadMoreBusyPropertyName);
            }
        }

        public const string HasCommentsPropertyName = "HasComments";
        private bool _hasComments = false;
        public bool HasComments
        {
            get
            {
                return _hasComments;
            }
            private set
            {
                if (_hasComments == value)
                {
                    return;
                }
                _hasComments = value;
                RaisePropertyChanged(HasCommentsPropertyName);
            }
        }

        private RelayCommand _loadMoreCommand = null;
        public ICommand LoadMoreCommand
        {
            get
            {
                // LoadMore is reachable only through this command, so _loadMoreCommand is already
                // set when LoadMore's finally block uses it.
                return _loadMoreCommand ??
                (_loadMoreCommand = new RelayCommand(LoadMore, CanLoadMore));
            }
        }

        private async void LoadMore()
        {
            try
            {
                LoadMoreBusy = true;
                using (var client = VRService.Default.GetClient())
                {
                    // Using the current count as the offset means each page is five comments
                    // following the ones already shown. For example, with 10 shown it asks for the
                    // five starting at offset 10.
                    var page = await client.GetCommentsAsync(_comments.Count, 5, _review.ID);
                    var user = await UserHelper.GetLocalUserAsync();

                    foreach (var comment in page.Comments ?? new System.Collections.Generic.List<Comment>())
                    {
                        // Skips comments that are already present, so an overlapping page adds no
                        // duplicate entries.
                        if (false == _comments.Any(p => p.Comment.ID == comment.ID))
                        {
                            // Comments written by the local account, matched by account string,
                            // get the local nickname and avatar path.
                            if (user != null && comment.User != null && user.Account == comment.User.Account)
                            {
                                comment.User.NickName = user.NickName;
                                comment.User.Avatar = UserHelper.GetLocalUserAvatarPath();
                            }
                            if (comment.User != null)
                            {
                                // Every comment author's NickName is then replaced by its display
                                // form: the nickname when set, otherwise a partly masked email
                                // account.
                                comment.User.NickName = UserHelper.GetUserDisplayName(comment.User);
                            }
                            _comments.Add(new CommentViewModel(comment));
                        }
                    }

                    // Example: with a total of 12, loads of 5, 5 and 2 bring the count to 12 and
                    // loading stops. If skipped duplicates keep the count below the total,
                    // HasMoreComments stays true.
                    if (_comments.Count >= page.Total)
                    {
                        HasMoreComments = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed; HasMoreComments is unchanged, so the
                // command can be run again.
                UtilityHelper.PrintLog(string.Format("[VR] [ReviewViewModel] Load more comments failed: {0}", ex));
            }
            finally
            {
                LoadMoreBusy = false;
                _loadMoreCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanLoadMore()
        {
            return _hasMoreComments && !_loadMoreBusy;
        }

        private RelayCommand _replyCommand;
        public ICommand ReplyCommand
        {
            get
            {
                return _replyCommand ?? (_replyCommand = new RelayCommand(Reply));
            }
        }

        private void Reply()
        {
            var dialog = new VMReplyReview(_review);
            dialog.Closed += ReplyDialog_Closed;

            ViewModelLocator.MainWindowVM.ShowModalWindow(dialog);
        }

        private void ReplyDialog_Closed(object sender, VMReplyReviewCloseArgs e)
        {
            // A submitted reply sets HasComments and re-enables loading so the new reply can be
            // fetched. Comments already loaded are kept, and the next load continues from their
            // count.
            if (e.Submited)
            {
                HasComments = true;
                HasMoreComments = true;
            }

            // The dialog can be opened before LoadMoreCommand has ever been read, in which case
            // there is nothing to requery.
            if (_loadMoreCommand != null)
            {
                _loadMoreCommand.RaiseCanExecuteChanged();
            }
        }

        private RelayCommand _reportCommand;
        public ICommand ReportCommand
        {
            get
            {
                return _reportCommand ?? (_reportCommand = new RelayCommand(Report, CanReport));
            }
        }

        private bool _reportBusy = false;
        private async void Report()
        {
            _reportBusy = true;
            // Toggles between None and Spam: any status other than None goes back to None.
            var flag = _review.Report == ReportStatuses.None ? ReportStatuses.Spam : ReportStatuses.None;
            try
            {
                using (var client = VRService.Default.GetClient())
                {
                    await client.ReportReviewAsync(_review.ID, flag);
                }

                // The local status changes only after the service call succeeds, so a failed call
                // leaves it as it was.
                _review.Report = flag;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [ReviewViewModel] report review failed: {0}", ex));
            }
            finally
            {
                _reportBusy = false;
                _reportCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanReport()
        {
            return !_reportBusy;
        }

        private RelayCommand _approveCommand;
        public ICommand ApproveCommand
        {
            get
            {
                return _approveCommand ?? (_approveCommand = new RelayCommand(Approve, CanApprove));
            }
        }

        /// <summary>
        /// Disapprove uses the same flag, so neither action can start while the other is running,
        /// and each finally block requeries both commands.
        /// </summary>
        private bool _approveBusy = false;
        private async void Approve()
        {
            _approveBusy = true;
            var oldFlag = _review.Approval;
            // Approve becomes None, while None or Disapprove becomes Approve.
            var flag = _review.Approval == ApprovalStatuses.Approve ? ApprovalStatuses.None : ApprovalStatuses.Approve;
            try
            {
                using (var client = VRService.Default.GetClient())
                {
                    await client.ApproveReviewAsync(_review.ID, flag);
                }
                _review.Approval = flag;
                // Example: going from Disapprove to Approve adds one approval and removes one
                // disapproval. Going from Approve to None removes one approval.
                if (flag == ApprovalStatuses.Approve)
                {
                    _review.ApprovalsCount++;
                    if (oldFlag == ApprovalStatuses.Disapprove)
                    {
                        _review.DisapprovalsCount--;
                    }
                }
                else
                {
                    _review.ApprovalsCount--;
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [ReviewViewModel] approve review failed: {0}", ex));
            }
            finally
            {
                _approveBusy = false;
                _approveCommand.RaiseCanExecuteChanged();
                _disapproveCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanApprove()
        {
            return !_approveBusy;
        }

        private RelayCommand _disapproveCommand;
        public ICommand DisapproveCommand
        {
            get
            {
                return _disapproveCommand ?? (_disapproveCommand = new RelayCommand(Disapprove, CanDisapprove));
            }
        }
        private async void Disapprove()
        {
            // Shares Approve's busy flag and its ApproveReviewAsync call, passing the disapproval
            // status instead.
            _approveBusy = true;
            var oldFlag = _review.Approval;
            // Disapprove becomes None, while None or Approve becomes Disapprove.
            var flag = _review.Approval == ApprovalStatuses.Disapprove ? ApprovalStatuses.None : ApprovalStatuses.Disapprove;
            try
            {
                using (var client = VRService.Default.GetClient())
                {
                    await client.ApproveReviewAsync(_review.ID, flag);
                }
                _review.Approval = flag;

                // Example: going from Approve to Disapprove adds one disapproval and removes one
                // approval. Going from Disapprove to None removes one disapproval.
                if (flag == ApprovalStatuses.Disapprove)
                {
                    _review.DisapprovalsCount++;
                    if (oldFlag == ApprovalStatuses.Approve)
                    {
                        _review.ApprovalsCount--;
                    }
                }
                else
                {
                    _review.DisapprovalsCount--;
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] [ReviewViewModel] disapprove review failed: {0}", ex));
            }
            finally
            {
                _approveBusy = false;
                _approveCommand.RaiseCanExecuteChanged();
                _disapproveCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanDisapprove()
        {
            return !_approveBusy;
        }
    }
}
