/*
 * Loads a game's rating breakdown, the signed-in user's own review and a paged list of reviews,
 * and keeps all three in step after the user submits a review. Setting Game runs OnGameChanged,
 * which syncs server time, loads ratings with fallbacks, loads the user's review and its backup
 * copy, resets paging, then starts the first page load through LoadMoreReviewsAsyncNoWait. The
 * load client serves ratings and review pages and the submit client serves the user's own review;
 * each client's IsIdleChanged re-queries one command's can-execute state. After the write-review
 * dialog closes with a successful submit, UpdateReview refetches the review, moves its item to the
 * front and shifts rating counts using the backup's old score. Progress is reported through
 * ProcessMessageManager under one shared token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Ninject;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMComments : BaseViewModel
    {
        /// <summary>
        /// Every begin, failed and success message from this class uses this one token, so the
        /// game-change load and the review page load report against the same token.
        /// </summary>
        public const string ProcessMessageToken = "VMCommentsAndVMGameDetailProcessMessageToken";
        /// <summary>
        /// Used both as the requested page size and as the threshold for moving to the next page:
        /// the index only advances when a page comes back with at least this many items.
        /// </summary>
        public const int ReviewPageSize = 10;
        public const int PreviewCommentsCount = 2;

        /// <summary>
        /// Serves server-time sync, ratings and review pages; its IsIdle also gates
        /// LoadMoreReviewsCommand.
        /// </summary>
        private IGameStoreClientEx _loadReviewClient;
        /// <summary>
        /// Serves the user's own review, both on game change and when it is refetched after a
        /// submit; its idle changes re-query WriteReviewCommand.
        /// </summary>
        private IGameStoreClientEx _submitReviewClient;
        private IMessenger _messenger;

        /// <summary>
        /// One-based index of the next page to request. It is reset to 1 on game change and
        /// incremented only after a full page, so a partial last page is requested again on the
        /// next call.
        /// </summary>
        private int _nextReviewPageIndex = 1;
        /// <summary>
        /// Copy of Review as last loaded or saved. RestoreReview reverts edits to it, and
        /// UpdateReview reads its Rating as the old score to take out of the rating counts.
        /// </summary>
        private Comment _reviewBackup = null;

        /// <summary>
        /// The <see cref="Game" /> property's name.
        /// </summary>
        public const string GamePropertyName = "Game";
        private Game _game = null;
        /// <summary>
        /// Sets and gets the Game property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public Game Game
        {
            get { return _game; }
            set
            {
                // Reference comparison, so assigning the same game instance again does not reload
                // anything.
                if (_game == value)
                {
                    return;
                }

                var oldValue = _game;
                _game = value;
                // OnGameChanged is async void, so it runs synchronously only up to its first
                // await; PropertyChanged below is raised while the loading is still in progress.
                OnGameChanged(oldValue, value);

                // Update bindings, no broadcast
                RaisePropertyChanged(GamePropertyName);
            }
        }

        /// <summary>
        /// Runs the full reload for a new game in a fixed order: server time, then ratings, then
        /// the user's own review, then paging reset and the first review page. Each network step
        /// catches its own exceptions and folds them into a non-success status.
        /// </summary>
        protected virtual async void OnGameChanged(Game oldValue, Game newValue)
        {
            string processMsgToken = ProcessMessageToken;
            IsInitCompleted = false;

            // Review and its backup are reset before anything is awaited, so the previous game's
            // review is not shown or restored while the new one loads.
            Review = CreateDefaultReview();
            _reviewBackup = Review.Clone();

            // A null game clears ratings and reviews without any network call; LoadStatus and
            // IsInitCompleted are left as they are.
            if (newValue == null)
            {
                Ratings = null;
                Reviews = null;
                return;
            }

            ProcessMessageManager.SendBegin(processMsgToken);
            LoadStatus = VMCommentLoadStatuses.Loading;

            try
            {
                // Server-time sync is a hard prerequisite. If it fails or throws, the load stops
                // here with LoadStatus Failed, no ratings or reviews are loaded, and
                // IsInitCompleted stays false.
                var serverTimeResponse = await _loadReviewClient.UpdateServerTimeAsync(true);
                if (serverTimeResponse.Status != GameStoreResponseStatuses.Success)
                {
                    LoadStatus = VMCommentLoadStatuses.Failed;
                    ProcessMessageManager.SendFailed(processMsgToken);
                    PrintLog($"[GameStore] update server time failed. status: {serverTimeResponse.Status}, description: {serverTimeResponse.Description}");

                    return;
                }
            }
            catch(Exception e)
            {
                LoadStatus = VMCommentLoadStatuses.Failed;
                ProcessMessageManager.SendFailed(processMsgToken);
                UtilityHelper.PrintLog($"[Deals] [Comments] [OnGameChanged] failed.\r\n{e}");

                return;
            }

            // Pre-created so that the catch block has an object to record the exception into; its
            // status then fails the success check below.
            IGameStoreResponse<IEnumerable<Rating>> ratingsResponse = new GameStoreResponse<IEnumerable<Rating>>();
            try
            {
                ratingsResponse = await _loadReviewClient.GetRatingsAsync(newValue.ID);
                if (ratingsResponse.Status != GameStoreResponseStatuses.Success)
                {
                    PrintLog($"[GameStore] get ratings failed. status: {ratingsResponse.Status}, description: {ratingsResponse.Description}");
                }
            }
            catch (Exception e)
            {
                ratingsResponse.Description = e.ToString();
                ratingsResponse.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog($"[Deals] [Comments] [GetRatingsAsync] failed.\r\n{e}");
            }

            // Fallback chain: server ratings sorted by descending score, otherwise the game's own
            // ratings, otherwise five zero-count entries. An empty server list counts as a miss.
            // Example: server scores 3, 5, 1 become 5, 3, 1.
            Ratings = null;
            if (ratingsResponse.Status == GameStoreResponseStatuses.Success && ratingsResponse.Data != null && ratingsResponse.Data.Any())
            {
                Ratings = new ObservableCollection<Rating>(ratingsResponse.Data.OrderByDescending(p => p.Score));
            }

            if (Ratings == null)
            {
                Ratings = newValue.Ratings != null ? new ObservableCollection<Rating>(newValue.Ratings.OrderByDescending(p => p.Score)) : null;
            }

            if (Ratings == null)
            {
                Ratings = CreateEmptyRatings();
            }
            // Written back so the game object and this view model share the same collection
            // instance.
            newValue.Ratings = Ratings;

            IGameStoreResponse<Comment> reviewResponse = new GameStoreResponse<Comment>();
            try
            {
                reviewResponse = await _submitReviewClient.GetReviewAsync(newValue.ID);
                if (reviewResponse.Status != GameStoreResponseStatuses.Success)
                {
                    PrintLog($"[GameStore] get review failed. status: {reviewResponse.Status}, description: {reviewResponse.Description}");
                }
            }
            catch (Exception e)
            {
                reviewResponse.Description = e.ToString();
                reviewResponse.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog($"[Deals] [Comments] [GetReviewAsync] failed.\r\n{e}");
            }

            // Only a successful response with data replaces the default review; otherwise the
            // Rating 0 default and its backup set above remain.
            if (reviewResponse.Status == GameStoreResponseStatuses.Success && reviewResponse.Data != null)
            {
                Review = reviewResponse.Data;
                _reviewBackup = Review.Clone();
            }

            // Paging is reset and the list cleared before the first page request, and
            // IsInitCompleted turns true before any review page has arrived.
            _nextReviewPageIndex = 1;
            Reviews = null;
            IsInitCompleted = true;

            // Fire-and-forget call, so the success message below can be sent before the page load
            // sends its own begin, success or failed messages.
            LoadMoreReviewsAsyncNoWait();

            ProcessMessageManager.SendSuccess(processMsgToken);
        }

        /// <summary>
        /// The <see cref="Ratings" /> property's name.
        /// </summary>
        public const string RatingsPropertyName = "Ratings";
        private ObservableCollection<Rating> _ratings = null;
        public ObservableCollection<Rating> Ratings
        {
            get
            {
                return _ratings;
            }
            set
            {
                if (_ratings == value)
                {
                    return;
                }

                // The setter ignores an assignment of the same reference, which is why AddRating
                // and ModifyRating assign a new collection after changing counts.
                _ratings = value;
                RaisePropertyChanged(RatingsPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Reviews" /> property's name.
        /// </summary>
        public const string ReviewsPropertyName = "Reviews";
        private ObservableCollection<VMCommentsReviewItem> _reviews;
        public ObservableCollection<VMCommentsReviewItem> Reviews
        {
            get
            {
                return _reviews;
            }
            set
            {
                if (_reviews == value)
                {
                    return;
                }

                _reviews = value;
                RaisePropertyChanged(ReviewsPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Review" /> property's name.
        /// </summary>
        public const string ReviewProperty = "Review";
        private Comment _review = null;
        public Comment Review
        {
            get
            {
                return this._review;
            }
            set
            {
                if (this._review == value)
                {
                    return;
                }

                // Same reference check as the other setters. WriteReview passes this very object
                // to the dialog.
                this._review = value;
                RaisePropertyChanged(ReviewProperty);
            }
        }

        /// <summary>
        /// The <see cref="LoadStatus" /> property's name.
        /// </summary>
        public const string LoadStatusPropertyName = "LoadStatus";
        private VMCommentLoadStatuses _loadStatus = VMCommentLoadStatuses.None;
        public VMCommentLoadStatuses LoadStatus
        {
            get
            {
                return this._loadStatus;
            }
            set
            {
                if (this._loadStatus == value)
                {
                    return;
                }

                _loadStatus = value;
                RaisePropertyChanged(LoadStatusPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="NoReview" /> property's name.
        /// </summary>
        public const string NoReivewPropertyName = "NoReview";
        private bool _noReview = false;
        /// <summary>
        /// True when the review list is empty after a successful page load, or when a page load
        /// fails while nothing is shown yet.
        /// </summary>
        public bool NoReview
        {
            get
            {
                return this._noReview;
            }
            set
            {
                if (this._noReview == value)
                {
                    return;
                }

                _noReview = value;
                RaisePropertyChanged(NoReivewPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="DefaultStatus" /> property's name.
        /// </summary>
        public const string DefaultStatusPropertyName = "DefaultStatus";
        private VMCommentStatus _defaultStatus = VMCommentStatus.Normal;
        public VMCommentStatus DefaultStatus
        {
            get
            {
                return this._defaultStatus;
            }
            set
            {
                if (this._defaultStatus == value)
                {
                    return;
                }

                _defaultStatus = value;
                RaisePropertyChanged(DefaultStatusPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsInitCompleted" /> property's name.
        /// </summary>
        public const string IsInitCompletedPropertyName = "IsInitCompleted";
        private bool _isInitCompleted = false;
        /// <summary>
        /// False while OnGameChanged is resolving ratings and the user's review; set true once both
        /// are settled, before the review list loads.
        /// </summary>
        public bool IsInitCompleted
        {
            get
            {
                return this._isInitCompleted;
            }
            set
            {
                if (this._isInitCompleted == value)
                {
                    return;
                }

                _isInitCompleted = value;
                RaisePropertyChanged(IsInitCompletedPropertyName);
            }
        }

        private RelayCommand _writeReviewCommand;
        public ICommand WriteReviewCommand
        {
            get
            {
                // Created lazily on first access; the raise helper below does nothing until then.
                return _writeReviewCommand
                    ?? (_writeReviewCommand = new RelayCommand(WriteReview, CanWriteReview));
            }
        }

        protected void RaiseWriteReviewCommandCanExecutedChanged()
        {
            if (_writeReviewCommand != null)
            {
                _writeReviewCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Hands the current Review object itself, not a copy, to the shared write-review view
        /// model and subscribes to its Closed event, which the handler removes again.
        /// </summary>
        public void WriteReview() 
        {
            if(!CanWriteReview())
            {
                return;
            }

            VMWriteReview viewModel = ViewModelLocator.GameStoreWriteReviewVM;
            viewModel.Game = Game;
            viewModel.Review = Review;
            viewModel.Closed += writeViewViewModel_Closed;

            ViewModelLocator.MainWindowVM.ShowModalWindow(viewModel, true);
        }

        /// <summary>
        /// Unsubscribes first, so that if the locator returns the same view model on the next
        /// WriteReview call, the handler is not attached twice.
        /// </summary>
        private async void writeViewViewModel_Closed(object sender, VMWriteReviewCloseArgs e)
        {
            VMWriteReview viewModel = sender as VMWriteReview;
            if(viewModel == null)
            {
                return;
            }
            viewModel.Closed -= writeViewViewModel_Closed;

            string processMsgToken = ProcessMessageToken;

            // Only a successful submit that returns a review triggers the refetch; any other close
            // leaves ratings and the list unchanged.
            if(e.IsSubmitSuccess && e.Review != null)
            {
                ProcessMessageManager.SendBegin(processMsgToken);

                await UpdateReview(e.Review);

                ProcessMessageManager.SendSuccess(processMsgToken);
            }
        }

        /// <summary>
        /// Depends only on Game and Review; the submit client's idle changes merely prompt the
        /// command to ask again.
        /// </summary>
        public bool CanWriteReview()
        {
            return Game != null && Review != null;
        }

        private RelayCommand _loadMoreReviewsCommand;
        public ICommand LoadMoreReviewsCommand
        {
            get
            {
                return _loadMoreReviewsCommand
                    ?? (_loadMoreReviewsCommand = new RelayCommand(LoadMoreReviewsAsyncNoWait, CanLoadMoreReviews));
            }
        }

        protected void RaiseLoadMoreReviewsCommandCanExecuteChanged()
        {
            if (_loadMoreReviewsCommand != null)
            {
                _loadMoreReviewsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Appends the next page of reviews to the list. It is async void, so callers such as
        /// OnGameChanged and the command cannot await it.
        /// </summary>
        public async void LoadMoreReviewsAsyncNoWait()
        {
            UtilityHelper.ValidStackCount();

            string processMsgToken = ProcessMessageToken;
            // Captured once so that the null check and the request both use the same game, even if
            // Game changes during the await.
            Game game = Game;
            if(game == null)
            {
                return;
            }

            ProcessMessageManager.SendBegin(processMsgToken);
            LoadStatus = VMCommentLoadStatuses.Loading;

            int tmpPageSize = ReviewPageSize;
            IGameStoreResponse<GameStoreListResult<Comment>> reviewsResponse = new GameStoreResponse<GameStoreListResult<Comment>>();
            try
            {
                // Requests page _nextReviewPageIndex with ReviewPageSize items for the captured
                // game's ID.
                reviewsResponse = await _loadReviewClient.GetCommentsAsync(game.ID, CommentTypes.Review, -1, _nextReviewPageIndex, tmpPageSize);
            }
            catch (Exception e)
            {
                reviewsResponse.Description = e.ToString();
                reviewsResponse.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog($"[Deals] [Comments] [GetCommentsAsync] failed.\r\n{e}");
            }

            // On failure, existing items are kept and the page index is unchanged, so a retry asks
            // for the same page. NoReview is set only when nothing is displayed.
            if(reviewsResponse.Status != GameStoreResponseStatuses.Success)
            {
                if (Reviews == null || Reviews.Count <= 0)
                {
                    NoReview = true;
                }
                LoadStatus = VMCommentLoadStatuses.Failed;
                ProcessMessageManager.SendFailed(processMsgToken);
                PrintLog($"[GameStore] load reviews failed. status: {reviewsResponse.Status}, discription: {reviewsResponse.Description}");

                return;
            }

            // The collection is created on the first successful page after a reset.
            ObservableCollection<VMCommentsReviewItem> items = Reviews;
            if(items == null)
            {
                Reviews = items = new ObservableCollection<VMCommentsReviewItem>();
            }
            
            if (reviewsResponse.Data != null && reviewsResponse.Data.Items != null)
            {
                long currentUserID = _loadReviewClient.CurrentUserID;

                foreach (Comment item in reviewsResponse.Data.Items)
                {
                    // Deduplicates by review ID. Example: page 2 returned 4 items, so the index
                    // stays 2; the next call fetches page 2 again, skips those 4 and appends only
                    // newer ones. It also skips the user's review if UpdateReview already inserted
                    // it.
                    if(!items.Any(p => p.Review != null && p.Review.ID == item.ID))
                    {
                        VMCommentsReviewItem reviewItemVM = CreateReviewItem(item);
                        reviewItemVM.InitAsyncNoWait();
                        items.Add(reviewItemVM);
                    }
                }

                // Example: 10 items advances the index from 1 to 2, while 7 items leaves it at 1.
                if(reviewsResponse.Data.Items.Count() >= tmpPageSize)
                {
                    _nextReviewPageIndex++;
                }
            }

            // Recomputed from the whole list, not from this page alone.
            NoReview = items.Count <= 0;
            LoadStatus = VMCommentLoadStatuses.Successed;

            ProcessMessageManager.SendSuccess(processMsgToken);
        }

        public bool CanLoadMoreReviews()
        {
            // Requires the load client to be idle, so a second page request cannot start while one
            // is running.
            return _loadReviewClient.IsIdle && Game != null;
        }

        /// <summary>
        /// Subscribes to both clients' idle changes to keep the commands' enabled state current,
        /// and registers for language-change notifications on the default messenger.
        /// </summary>
        public VMComments(IGameStoreClientEx loadReviewClient, IGameStoreClientEx submitReviewClient)
        {
            _loadReviewClient = loadReviewClient;
            _loadReviewClient.IsIdleChanged += LoadReviewClient_IsIdleChanged;

            _submitReviewClient = submitReviewClient;
            _submitReviewClient.IsIdleChanged += SubmitReviewClient_IsIdleChanged;

            _messenger = Messenger.Default;
            Messenger.Default.Register<NotificationMessage<LanguageType>>(this, LanguageChanged);
        }
        
        private void SubmitReviewClient_IsIdleChanged(object sender, EventArgs e)
        {
            RaiseWriteReviewCommandCanExecutedChanged();
        }

        private void LoadReviewClient_IsIdleChanged(object sender, EventArgs e)
        {
            RaiseLoadMoreReviewsCommandCanExecuteChanged();
        }

        private void LanguageChanged(NotificationMessage<LanguageType> currentLanguageType)
        {
            // An empty property name tells WPF bindings that all properties changed, so every
            // bound text re-reads; each review item is then told separately.
            RaisePropertyChanged(string.Empty);

            ObservableCollection<VMCommentsReviewItem> items = Reviews;
            if(items != null)
            {
                foreach (VMCommentsReviewItem item in items)
                {
                    item.RaiseLanguageChanged();
                }
            }
        }

        public void RestoreReview()
        {
            // Assigns a clone so that later edits to Review cannot alter the backup; falls back to
            // a default review if there is no backup.
            Review = _reviewBackup != null ? _reviewBackup.Clone() : CreateDefaultReview();
        }

        public void CancelOperation()
        {
            // Cancels only clients that are busy, then forwards the cancellation to every loaded
            // review item.
            if (!_loadReviewClient.IsIdle)
            {
                _loadReviewClient.CancelAsync();
            }

            if (!_submitReviewClient.IsIdle)
            {
                _submitReviewClient.CancelAsync();
            }

            ObservableCollection<VMCommentsReviewItem> items = Reviews;
            if(items != null)
            {
                foreach (VMCommentsReviewItem item in items)
                {
                    item.CancelOperation();
                }
            }
        }

        private Comment CreateDefaultReview()
        {
            return new Comment { Rating = 0 };
        }

        private VMCommentsReviewItem CreateReviewItem(Comment review)
        {
            // Items are resolved through the Ninject kernel, then given the current game and the
            // review to show.
            VMCommentsReviewItem reviewItemVM = KernelLoader.Kernel.Get<VMCommentsReviewItem>();
            reviewItemVM.Game = Game;
            reviewItemVM.Review = review;

            return reviewItemVM;
        }
        
        private ObservableCollection<Rating> CreateEmptyRatings()
        {
            var emptyRatings = new ObservableCollection<Rating>();
            // Five entries for scores 5 down to 1 with Count 0, in the same descending order used
            // for loaded ratings.
            for (int i = 5; i >= 1; i--)
            {
                emptyRatings.Add(new Rating { Count = 0, Score = i });
            }

            return emptyRatings;
        }
        
        /// <summary>
        /// Refetches the submitted review from the server before updating the list and counts. A
        /// failure returns early, leaving Review, its backup, the list and the ratings untouched.
        /// </summary>
        private async Task UpdateReview(Comment review)
        {
            Game game = Game;
            if(game == null)
            {
                return;
            }
            
            if (review == null)
            {
                return;
            }

            // A review without a positive ID is looked up by game ID, since it has no comment ID
            // to fetch it by; an existing review is fetched by its own ID.
            bool isNewReview = review.ID <= 0;
            if (isNewReview)
            {
                IGameStoreResponse<Comment> response = new GameStoreResponse<Comment>();
                try
                {
                    response = await _submitReviewClient.GetReviewAsync(game.ID);
                }
                catch (Exception e)
                {
                    response.Description = e.ToString();
                    response.Status = GameStoreResponseStatuses.Exception;
                    UtilityHelper.PrintLog($"[Deals] [Comments] [GetReviewAsync] failed.\r\n{e}");
                }

                if(response.Status != GameStoreResponseStatuses.Success)
                {
                    PrintLog($"[GameStore] update review failed. status: {response.Status}, discription: {response.Description}");
                    return;
                }

                review = response.Data;
            }
            else
            {
                IGameStoreResponse<Comment> response = new GameStoreResponse<Comment>();
                try
                {
                    response = await _submitReviewClient.GetCommentAsync(review.ID);
                }
                catch (Exception e)
                {
                    response.Description = e.ToString();
                    response.Status = GameStoreResponseStatuses.Exception;
                    UtilityHelper.PrintLog($"[Deals] [Comments] [GetCommentAsync] failed.\r\n{e}");
                }

                if(response.Status != GameStoreResponseStatuses.Success)
                {
                    PrintLog($"[GameStore] update review failed. status: {response.Status}, discription: {response.Description}");
                    return;
                }

                review = response.Data;
            }

            // The review is already listed: its item gets a fresh copy and moves to the front, and
            // the count moves from the backup's score to the new score.
            if (IsReviewItemExist(review.ID))
            {
                VMCommentsReviewItem reviewItemVM = GetReviewItem(review.ID);
                reviewItemVM.Review = review.Clone();
                MoveOrInsertReviewItemToFirst(reviewItemVM);

                // Example: backup rating 3, new rating 5, so the count for 3 goes down by one and
                // the count for 5 goes up by one.
                ModifyRating(_reviewBackup.Rating, review.Rating);
            }
            else
            {
                // The review is not on any loaded page: a new item is inserted at the front. A new
                // review adds one count, while an edited one shifts its count from the old score.
                VMCommentsReviewItem reviewItemVM = CreateReviewItem(review.Clone());
                reviewItemVM.InitAsyncNoWait();
                MoveOrInsertReviewItemToFirst(reviewItemVM);

                if (isNewReview)
                {
                    AddRating(review.Rating);
                }
                else
                {
                    ModifyRating(_reviewBackup.Rating, review.Rating);
                }
            }

            // Updated only after the rating counts, because ModifyRating needs the old rating
            // still held in _reviewBackup.
            Review = review;
            _reviewBackup = review.Clone();
            NoReview = false;
        }

        private void AddRating(int score)
        {
            // If no ratings are loaded yet, the count is applied to a fresh zero set. Example:
            // score 4 with count 12 becomes 13.
            ObservableCollection<Rating> ratings = Ratings;
            if (ratings == null)
            {
                ratings = CreateEmptyRatings();
            }

            Rating item = ratings.FirstOrDefault(p => p.Score == score);
            // A score with no matching entry, such as 0, changes nothing, but Game.Ratings is
            // still reassigned below.
            if (item != null)
            {
                item.Count += 1;
                // The copy gives the setter a different reference so that PropertyChanged fires;
                // the Rating objects inside are the same ones that were just changed.
                Ratings = new ObservableCollection<Rating>(ratings);
            }

            Game game = Game;
            if (game != null)
            {
                game.Ratings = Ratings;
            }
        }

        /// <summary>
        /// Moves one vote from oldScore to newScore. If both scores are equal, the count drops by
        /// one and rises by one, for no net change, and the collection is still republished.
        /// </summary>
        private void ModifyRating(int oldScore, int newScore)
        {
            ObservableCollection<Rating> ratings = Ratings;
            if (ratings == null)
            {
                return;
            }

            bool updated = false;
            Rating oldItem = ratings.FirstOrDefault(p => p.Score == oldScore);
            if (oldItem != null)
            {
                // The decrement is skipped at zero so counts never go negative. An old score of 0
                // from a default review matches no entry, so only the new score is incremented.
                if (oldItem.Count >= 1)
                {
                    oldItem.Count -= 1;
                    updated = true;
                }
            }

            Rating newRatingItem = ratings.FirstOrDefault(p => p.Score == newScore);
            if (newRatingItem != null)
            {
                newRatingItem.Count += 1;
                updated = true;
            }

            if (updated)
            {
                Ratings = new ObservableCollection<Rating>(ratings);
            }

            Game game = Game;
            if (game != null)
            {
                game.Ratings = Ratings;
            }
        }

        /// <summary>
        /// Looks up an item by review ID. Items whose Review is null never match.
        /// </summary>
        private bool IsReviewItemExist(int id)
        {
            ObservableCollection<VMCommentsReviewItem> items = Reviews;
            if(items == null || !items.Any())
            {
                return false;
            }

            return items.Any(p => p.Review != null && p.Review.ID == id);
        }

        /// <summary>
        /// Returns null when there is no match; UpdateReview calls it only after IsReviewItemExist
        /// returns true.
        /// </summary>
        private VMCommentsReviewItem GetReviewItem(int id)
        {
            ObservableCollection<VMCommentsReviewItem> items = Reviews;
            if (items == null || !items.Any())
            {
                return null;
            }

            return items.FirstOrDefault(p => p.Review != null && p.Review.ID == id);
        }

        private void MoveOrInsertReviewItemToFirst(VMCommentsReviewItem reviewItem)
        {
            ObservableCollection<VMCommentsReviewItem> items = Reviews;
            // When the list has not been created yet, a new list holding just this item is created
            // and assigned.
            if (items == null)
            {
                items = new ObservableCollection<VMCommentsReviewItem>();
                items.Add(reviewItem);
                Reviews = items;

                return;
            }

            // Remove returns false for an item not in the list, so the same two calls serve both
            // moving an existing item and inserting a new one at the front.
            items.Remove(reviewItem);
            items.Insert(0, reviewItem);
        }
        
        private void PrintLog(string content)
        {
            UtilityHelper.PrintLog(content);
        }

        private UserProfile GetUserProfile()
        {
            // The as cast gives null when the stored value is not a UserProfile, as does a missing
            // key.
            if(DataRepository.Default.ContainsKey("UserProfile"))
            {
                return DataRepository.Default["UserProfile"] as UserProfile;
            }

            return null; 
        }
    }
}
