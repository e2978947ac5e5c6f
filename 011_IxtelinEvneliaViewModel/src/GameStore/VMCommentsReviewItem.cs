/*
 * Backs one review in a game's review list. InitAsyncNoWait clears the replies and loads a preview
 * of VMComments.PreviewCommentsCount, and LoadMoreCommentsCommand then pulls pages of
 * CommentPageSize. Reply opens the reply dialog and puts a submitted reply at the top of the list.
 * MarkUseful and MarkInappropriate send the user's mark and change the review's marks and counts
 * locally only when the server accepts it. One _isBusy flag guards loads and marks, and failures
 * set MessageKey to a resource key instead of throwing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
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
    /// One review in the reviews of a store game: its replies (a preview first, then page by page), reply, and the
    /// user's useful and inappropriate marks.
    /// </summary>
    public class VMCommentsReviewItem : BaseViewModel
    {
        public const int CommentPageSize = 10;

        private readonly IGameStoreClientEx _client;
        private Comment _review;
        private ObservableCollection<Comment> _comments = new ObservableCollection<Comment>();
        private int _nextCommentPageIndex = 1;
        /// <summary>
        /// Starts true so loading is allowed before the first answer; after each load it comes from
        /// the server's total.
        /// </summary>
        private bool _hasMoreComments = true;
        private bool _isBusy;
        private string _messageKey;
        private RelayCommand _loadMoreCommentsCommand;
        private RelayCommand _replyCommand;
        private RelayCommand<CommentUsefulMarks> _markUsefulCommand;
        private RelayCommand _markInappropriateCommand;

        public VMCommentsReviewItem(IGameStoreClientEx client)
        {
            _client = client;
        }

        public Game Game { get; set; }

        public Comment Review
        {
            get { return _review; }
            set
            {
                _review = value;
                RaisePropertyChanged("Review");
            }
        }

        public ObservableCollection<Comment> Comments
        {
            get { return _comments; }
        }

        public bool HasMoreComments
        {
            get { return _hasMoreComments; }
            private set
            {
                _hasMoreComments = value;
                RaisePropertyChanged("HasMoreComments");
            }
        }

        /// <summary>The string resource key of the last failure (VMCommentMessageTypes as text), empty when none.</summary>
        public string MessageKey
        {
            get { return _messageKey; }
            private set
            {
                _messageKey = value;
                RaisePropertyChanged("MessageKey");
            }
        }

        public ICommand LoadMoreCommentsCommand
        {
            // Disabled while any load or mark runs and once every reply is shown.
            get { return _loadMoreCommentsCommand ?? (_loadMoreCommentsCommand = new RelayCommand(() => LoadCommentsAsync(CommentPageSize), () => !_isBusy && _hasMoreComments)); }
        }

        public ICommand ReplyCommand
        {
            // Only needs a game and a review, so a reply can be started while a load or mark runs.
            get { return _replyCommand ?? (_replyCommand = new RelayCommand(Reply, () => Game != null && _review != null)); }
        }

        public ICommand MarkUsefulCommand
        {
            get { return _markUsefulCommand ?? (_markUsefulCommand = new RelayCommand<CommentUsefulMarks>(MarkUseful, p => !_isBusy && _review != null)); }
        }

        public ICommand MarkInappropriateCommand
        {
            get { return _markInappropriateCommand ?? (_markInappropriateCommand = new RelayCommand(MarkInappropriate, () => !_isBusy && _review != null)); }
        }

        /// <summary>Loads the first replies of the review.</summary>
        public async void InitAsyncNoWait()
        {
            _comments.Clear();
            _nextCommentPageIndex = 1;
            HasMoreComments = true;
            // Loads at the preview size, which LoadCommentsAsync pages separately from
            // CommentPageSize.
            await LoadCommentsAsync(VMComments.PreviewCommentsCount);
        }

        public void RaiseLanguageChanged()
        {
            // An empty property name tells the bindings that every property changed, so texts
            // taken from resources are read again.
            RaisePropertyChanged(string.Empty);
        }

        public void CancelOperation()
        {
            // Cancels only when the client has a request in flight.
            if (!_client.IsIdle)
                _client.CancelAsync();
        }

        private async Task LoadCommentsAsync(int pageSize)
        {
            // Game and review are read once, so the request uses the pair present when the load
            // started.
            Game game = Game;
            Comment review = _review;
            if (game == null || review == null || _isBusy)
                return;

            SetBusy(true);
            try
            {
                // The preview is the first page of its own size; later pages go on after what is shown.
                int page = pageSize == CommentPageSize ? _comments.Count / CommentPageSize + 1 : _nextCommentPageIndex;
                IGameStoreResponse<GameStoreListResult<Comment>> response = await _client.GetCommentsAsync(game.ID, CommentTypes.Comment, review.ID, page, pageSize);
                if (response.Status != GameStoreResponseStatuses.Success)
                {
                    // The return inside try still runs finally, so the busy flag is cleared.
                    MessageKey = "GameStore_LoadCommentFailed";
                    return;
                }

                var items = response.Data == null || response.Data.Items == null ? new Comment[0] : response.Data.Items.ToArray();
                // Skips replies already in the list by ID, since page numbers derived from the
                // count can return replies that are already shown.
                foreach (Comment comment in items.Where(c => !_comments.Any(p => p.ID == c.ID)))
                    _comments.Add(comment);
                // Example: 20 shown of a total of 25 keeps it true; a response with no data turns
                // it false and stops further loads.
                HasMoreComments = response.Data != null && _comments.Count < response.Data.Total;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMCommentsReviewItem] load comments failed.\r\n{0}", ex));
                MessageKey = "GameStore_LoadCommentFailed";
            }
            finally
            {
                SetBusy(false);
            }
        }

        private void Reply()
        {
            VMReplyComment reply = ViewModelLocator.GameStoreReplyCommentVM;
            reply.Game = Game;
            reply.Review = _review;
            reply.Content = null;
            // The callback handed to ShowModalWindow takes this handler off again, so it isn't
            // left on the view model taken from ViewModelLocator.
            reply.Submitted += Reply_Submitted;
            ViewModelLocator.MainWindowVM.ShowModalWindow(reply, true, () => reply.Submitted -= Reply_Submitted);
        }

        private void Reply_Submitted(object sender, Comment comment)
        {
            // A new reply goes first, ahead of the loaded pages.
            _comments.Insert(0, comment);
        }

        private async void MarkUseful(CommentUsefulMarks mark)
        {
            Comment review = _review;
            // Marking again what is marked takes the mark off.
            CommentUsefulMarks newMark = review.UsefulMark == mark ? CommentUsefulMarks.Unmark : mark;
            SetBusy(true);
            try
            {
                IGameStoreResponse response = await _client.MarkCommentUsefulAsync(review.ID, newMark);
                if (response.Status != GameStoreResponseStatuses.Success)
                {
                    MessageKey = "GameStore_MarkUsefulFailed";
                    return;
                }

                // Counts change only after the server accepts: the old mark's count goes down and
                // the new one's goes up, so going from Useful to Unuseful leaves UsefulMarkCount
                // one lower and UnusefulMarkCount one higher.
                if (review.UsefulMark == CommentUsefulMarks.Useful)
                    review.UsefulMarkCount--;
                else if (review.UsefulMark == CommentUsefulMarks.Unuseful)
                    review.UnusefulMarkCount--;
                if (newMark == CommentUsefulMarks.Useful)
                    review.UsefulMarkCount++;
                else if (newMark == CommentUsefulMarks.Unuseful)
                    review.UnusefulMarkCount++;
                review.UsefulMark = newMark;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMCommentsReviewItem] mark useful failed.\r\n{0}", ex));
                MessageKey = "GameStore_MarkUsefulFailed";
            }
            finally
            {
                SetBusy(false);
            }
        }

        private async void MarkInappropriate()
        {
            Comment review = _review;
            // Toggles the current flag; the local flag is set only after the server succeeds.
            bool mark = !review.InappropriateMarked;
            SetBusy(true);
            try
            {
                IGameStoreResponse response = await _client.MarkCommentInappropriateAsync(review.ID, mark);
                if (response.Status != GameStoreResponseStatuses.Success)
                {
                    MessageKey = "GameStore_MarkInappropriateFailed";
                    return;
                }

                review.InappropriateMarked = mark;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMCommentsReviewItem] mark inappropriate failed.\r\n{0}", ex));
                MessageKey = "GameStore_MarkInappropriateFailed";
            }
            finally
            {
                SetBusy(false);
            }
        }

        private void SetBusy(bool isBusy)
        {
            // Commands whose getters were never read have not been created yet, so they are
            // skipped.
            _isBusy = isBusy;
            if (_loadMoreCommentsCommand != null)
                _loadMoreCommentsCommand.RaiseCanExecuteChanged();
            if (_markUsefulCommand != null)
                _markUsefulCommand.RaiseCanExecuteChanged();
            if (_markInappropriateCommand != null)
                _markInappropriateCommand.RaiseCanExecuteChanged();
        }
    }
}
