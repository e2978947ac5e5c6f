/*
 * Edits a copy of a review and saves it to the store, then reports the outcome through Closed with
 * VMWriteReviewCloseArgs. Submit checks the rating and text in order, stops at the first problem
 * and puts a resource key in ErrorMessageKey. It then adds or updates the review depending on its
 * ID. Cancel and a successful submit both close the modal window before raising Closed.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Cancel sends IsSubmitSuccess false with no review; a successful submit sends true with the
    /// saved review.
    /// </summary>
    public class VMWriteReviewCloseArgs : EventArgs
    {
        public bool IsSubmitSuccess { get; set; }

        public Comment Review { get; set; }
    }

    /// <summary>
    /// Writes or edits the user's review of a store game (WriteReviewView over the main window): a new review is
    /// added, an existing one (ID above 0) updated. Closed tells VMComments whether it was saved.
    /// </summary>
    public class VMWriteReview : BaseViewModel
    {
        /// <summary>
        /// Also the reply length limit in VMReplyComment.
        /// </summary>
        public const int MaxContentLength = 512;

        private readonly IGameStoreClientEx _client;
        private Comment _review;
        private bool _isSubmitting;
        private string _errorMessageKey;
        private RelayCommand _submitCommand;
        private RelayCommand _cancelCommand;

        public VMWriteReview(IGameStoreClientEx client)
        {
            _client = client;
        }

        public event EventHandler<VMWriteReviewCloseArgs> Closed;

        public Game Game { get; set; }

        /// <summary>The review being written: a copy, so cancelling leaves the page's review as it was.</summary>
        public Comment Review
        {
            get { return _review; }
            set
            {
                // Setting null clears the review and disables submit.
                _review = value == null ? null : value.Clone();
                RaisePropertyChanged("Review");
                RaiseCanSubmitChanged();
            }
        }

        public bool IsSubmitting
        {
            get { return _isSubmitting; }
            private set
            {
                _isSubmitting = value;
                RaisePropertyChanged("IsSubmitting");
                RaiseCanSubmitChanged();
            }
        }

        public string ErrorMessageKey
        {
            get { return _errorMessageKey; }
            private set
            {
                _errorMessageKey = value;
                RaisePropertyChanged("ErrorMessageKey");
            }
        }

        public ICommand SubmitCommand
        {
            get { return _submitCommand ?? (_submitCommand = new RelayCommand(Submit, CanSubmit)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => Close(false, null))); }
        }

        public bool CanSubmit()
        {
            // Rating and text are checked in Submit, not here, so the user gets a message instead
            // of a disabled button.
            return !_isSubmitting && Game != null && _review != null;
        }

        public async void Submit()
        {
            if (!CanSubmit())
                return;

            Comment review = _review;
            // Checks run in order and stop at the first failure. A review with rating 0 and empty
            // text shows only the rating message; 513 characters of text with a rating shows the
            // too-long message.
            if (review.Rating <= 0)
            {
                ErrorMessageKey = "GameStore_ReviewNeedRating";
                return;
            }
            if (string.IsNullOrWhiteSpace(review.Content))
            {
                ErrorMessageKey = "GameStore_ReviewNeedContent";
                return;
            }
            if (review.Content.Length > MaxContentLength)
            {
                ErrorMessageKey = "GameStore_ReviewContentTooLong";
                return;
            }

            ErrorMessageKey = null;
            IsSubmitting = true;
            // These fields are set on the copy so it is always sent as a top-level review of this
            // game.
            review.Game = Game;
            review.Type = CommentTypes.Review;
            review.ParentID = 0;
            try
            {
                // An ID above 0 updates the existing review; 0 or less adds a new one.
                IGameStoreResponse response = review.ID > 0
                    ? await _client.UpdateCommentAsync(review)
                    : await _client.AddCommentAsync(review);
                if (response.Status != GameStoreResponseStatuses.Success)
                {
                    // A too-frequent status gets its own message and every other failure the
                    // generic one; the window stays open for another try.
                    ErrorMessageKey = response.Status == GameStoreResponseStatuses.TooOften ? "GameStore_TooOften" : "GameStore_SubmitReviewFailed";
                    return;
                }

                // When the response is not a Comment response or carries no data, the local copy
                // is handed back instead.
                var added = response as IGameStoreResponse<Comment>;
                Close(true, added != null && added.Data != null ? added.Data : review);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMWriteReview] submit failed.\r\n{0}", ex));
                ErrorMessageKey = "GameStore_SubmitReviewFailed";
            }
            finally
            {
                // Also runs after Close on success, so the closed view model is left not
                // submitting.
                IsSubmitting = false;
            }
        }

        private void Close(bool isSubmitSuccess, Comment review)
        {
            // The window is closed before handlers run, so they see it already closed.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            EventHandler<VMWriteReviewCloseArgs> handler = Closed;
            if (handler != null)
                handler(this, new VMWriteReviewCloseArgs { IsSubmitSuccess = isSubmitSuccess, Review = review });
        }

        private void RaiseCanSubmitChanged()
        {
            if (_submitCommand != null)
                _submitCommand.RaiseCanExecuteChanged();
        }
    }
}
