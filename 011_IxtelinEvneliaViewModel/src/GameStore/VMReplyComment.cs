/*
 * Sends a reply to one review of a store game. Content is typed in, CanSubmit gates the command,
 * and Submit posts a comment whose parent is the review. On success the server's copy goes to
 * Submitted handlers and the modal window closes. On failure IsSubmitFailed is set and the window
 * stays open.
 */
using System;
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
    /// Replies to a review of a store game (ReplyCommentView over the main window). Submitted hands the saved reply on.
    /// </summary>
    public class VMReplyComment : BaseViewModel
    {
        private readonly IGameStoreClientEx _client;
        private string _content;
        private bool _isSubmitting;
        private bool _isSubmitFailed;
        private RelayCommand _submitCommand;

        public VMReplyComment(IGameStoreClientEx client)
        {
            _client = client;
        }

        public event EventHandler<Comment> Submitted;

        public Game Game { get; set; }

        public Comment Review { get; set; }

        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                RaisePropertyChanged("Content");
                // The command's enabled state depends on Content, so it is re-evaluated on every
                // edit.
                if (_submitCommand != null)
                    _submitCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsSubmitFailed
        {
            get { return _isSubmitFailed; }
            private set
            {
                _isSubmitFailed = value;
                RaisePropertyChanged("IsSubmitFailed");
            }
        }

        public ICommand SubmitCommand
        {
            get { return _submitCommand ?? (_submitCommand = new RelayCommand(Submit, CanSubmit)); }
        }

        public bool CanSubmit()
        {
            // Uses the review length limit: 512 characters pass and 513 do not. Whitespace-only
            // text is rejected.
            return !_isSubmitting && Game != null && Review != null && !string.IsNullOrWhiteSpace(_content)
                && _content.Length <= VMWriteReview.MaxContentLength;
        }

        public async void Submit()
        {
            // Re-checked because Submit is public and can be called without going through the
            // command.
            if (!CanSubmit())
                return;

            // Set before the await, so a second call during the request fails CanSubmit.
            _isSubmitting = true;
            IsSubmitFailed = false;
            try
            {
                // A reply is a plain Comment whose ParentID is the review's ID.
                var reply = new Comment { Game = Game, ParentID = Review.ID, Type = CommentTypes.Comment, Content = _content };
                IGameStoreResponse<Comment> response = await _client.AddCommentAsync(reply);
                if (response.Status != GameStoreResponseStatuses.Success)
                {
                    IsSubmitFailed = true;
                    return;
                }

                EventHandler<Comment> handler = Submitted;
                // Falls back to the locally built reply when the server returns no data.
                if (handler != null)
                    handler(this, response.Data ?? reply);
                ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMReplyComment] submit failed.\r\n{0}", ex));
                IsSubmitFailed = true;
            }
            finally
            {
                // Reset in finally so a failed or thrown submit can be retried. The command is
                // notified because CanSubmit reads this flag.
                _isSubmitting = false;
                if (_submitCommand != null)
                    _submitCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
