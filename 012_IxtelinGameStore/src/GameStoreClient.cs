/*
 * Wraps a RestSharp client that talks to a game store web API. Each public call builds a request
 * through RequestHelper, sends it with default Account, Token and UserID headers, and maps the
 * service's Inner* result into the app's model types. Every public request method goes through
 * ExecuteCancelableAsync, which lets one request run at a time. BeginAsync claims a
 * CancellationTokenSource under _asyncLock and resets a wait handle, EndAsync releases both, and a
 * call made while another request is running gets a Busy response instead of waiting in line.
 * CancelAsync cancels the running request's token, WaitAsync blocks until the handle is set again,
 * and IsIdleChanged fires on every claim and release.
 */
using RestSharp;
using Ixtelin.GameStore.Helpers;
using Ixtelin.GameStore.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.GameStore
{
    /// <summary>
    /// All calls on one instance share the same token source and wait handle, which together act as
    /// the busy gate. They also share _requestHelper, which is given the server time reported by
    /// GetServerTimeAsync and LoginAsync.
    /// </summary>
    public class GameStoreClient : IGameStoreClient
    {
        #region Private fields

        /// <summary>
        /// The RestSharp client that sends every request. The constructor creates it with default
        /// headers and timeouts, and it can be replaced through the RestClient property.
        /// </summary>
        private IRestClient _baseClient;
        /// <summary>
        /// Builds every RestRequest this class sends. It is created from the API and current
        /// version strings passed to the constructor. SetServerTime is called on it after
        /// GetServerTimeAsync or LoginAsync returns data.
        /// </summary>
        private RequestHelper _requestHelper;
        /// <summary>
        /// Non-null exactly between BeginAsync and EndAsync, so it doubles as the busy flag read by
        /// IsIdle and BeginAsync. It is only read or written while _asyncLock is held.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;
        /// <summary>
        /// Reset when a request claims the gate and set when it releases it, so WaitAsync completes
        /// only between requests. The default ManualResetEvent starts signaled. The second
        /// constructor can put a caller-owned handle in its place, for example one shared by
        /// several clients.
        /// </summary>
        private EventWaitHandle _asyncWaitHandle;

        #endregion

        #region Properties

        /// <summary>
        /// Backing field with no initializer, so it is null until the Proxy setter runs.
        /// </summary>
        protected IWebProxy _proxy;
        public IWebProxy Proxy
        {
            get
            {
                return _proxy;
            }
            set
            {
                // Interface comparison is by reference, so assigning the same proxy instance again
                // skips OnProxyChanged.
                if (_proxy == value)
                {
                    return;
                }
                _proxy = value;
                // Pushes the new proxy into the current RestSharp client only. A client swapped in
                // later through RestClient does not receive it.
                OnProxyChanged(value);
            }
        }

        /// <summary>
        /// True when no cancelable request holds the gate. The value can change as soon as the lock
        /// is released, so it is a snapshot and not a reservation. BeginAsync repeats the check
        /// itself under the same lock before claiming.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                lock (_asyncLock)
                {
                    return _cancelTokenSource == null;
                }
            }
        }

        /// <summary>
        /// The setter stores the instance as given. The default headers, timeouts and proxy that
        /// the constructor applied belong to the previous instance and are not copied to the new
        /// one.
        /// </summary>
        public IRestClient RestClient
        {
            get
            {
                return _baseClient;
            }
            set
            {
                _baseClient = value;
            }
        }

        /// <summary>
        /// Raised after BeginAsync claims the gate and after EndAsync releases it, while _asyncLock
        /// is still held. Handlers run synchronously on whichever thread does the claim or release.
        /// For EndAsync that is the continuation of the awaited request.
        /// </summary>
        public event EventHandler IsIdleChanged;
        protected virtual void RaiseIsIdleChanged()
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot leave a null delegate to invoke.
            EventHandler handler = IsIdleChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Constructors and destructors
        /// <summary>
        /// Guards _cancelTokenSource and the handle transitions in BeginAsync, EndAsync, IsIdle and
        /// CancelAsync. Monitor locks are reentrant, so CancelAsync can read IsIdle while it
        /// already holds this lock.
        /// </summary>
        private object _asyncLock = new object();
        /// <summary>
        /// Creates the RestSharp client for baseApiUrl and attaches the three identity values as
        /// HTTP headers sent with every request from that client. apiVersion and currentVersion go
        /// only to RequestHelper, not to the headers.
        /// </summary>
        public GameStoreClient(string baseApiUrl, string apiVersion, string currentVersion, string account, string token, string userId)
        {
            _baseClient = new RestClient(baseApiUrl);
            // _proxy is still null at this point, so this copies a null proxy. Later assignments
            // reach the client through OnProxyChanged.
            _baseClient.Proxy = Proxy;
            _baseClient.AddDefaultParameter(new Parameter("Account", account, ParameterType.HttpHeader));
            _baseClient.AddDefaultParameter(new Parameter("Token", token, ParameterType.HttpHeader));
            _baseClient.AddDefaultParameter(new Parameter("UserID", userId, ParameterType.HttpHeader));

            //To add tolerance for timeout exception, the client timeout is 1 min
            const int t = 60000;
            // Client-level limits of 60000 ms (one minute) for the whole request and for reads and
            // writes. ApplyRequestCommonParameter later gives each request its own values of
            // 120000 and 10000 ms wherever the request left them at zero.
            _baseClient.Timeout = t;
            _baseClient.ReadWriteTimeout = t;

            _requestHelper = new RequestHelper(apiVersion, currentVersion);
            _asyncWaitHandle = new ManualResetEvent(true);//mimic the handle is signaled at application start
        }

        /// <summary>
        /// Same setup as the other constructor, then replaces its signaled ManualResetEvent with
        /// the caller's handle. The handle's initial state decides whether WaitAsync completes
        /// before the first request. If it starts unsignaled, WaitAsync blocks until some request
        /// ends or another owner sets it.
        /// </summary>
        public GameStoreClient(string baseApiUrl, string apiVersion, string currentVersion, string account, string token, string UserID, EventWaitHandle asyncWaitHandle)
            : this(baseApiUrl, apiVersion, currentVersion, account, token, UserID)
        {
            _asyncWaitHandle = asyncWaitHandle;
        }

        #endregion

        #region Public methods
        /// <summary>
        /// returns a task that completes when the previous async request calling finished
        /// </summary>
        public Task WaitAsync()
        {
            // WaitOne blocks, so it runs on a thread-pool thread and the caller awaits the task
            // instead. The lambda returns WaitOne's bool, but the method's plain Task return type
            // does not expose it.
            return Task.Run(() =>
            {
                return _asyncWaitHandle.WaitOne();
            });
        }
        /// <summary>
        /// Completes when the handle is signaled or after millisecondsTimeout, whichever comes
        /// first. -1 waits forever and 0 checks the state and returns at once. Other negative
        /// values make WaitOne throw ArgumentOutOfRangeException, which ends up as the task's
        /// exception. The task cannot tell the caller whether the wait timed out.
        /// </summary>
        public Task WaitAsync(int millisecondsTimeout)
        {
            return Task.Run(() =>
            {
                return _asyncWaitHandle.WaitOne(millisecondsTimeout);
            });
        }

        /// <summary>
        /// Cancels the running request, if any, and then waits for it to release the gate. The
        /// final wait runs even when nothing was in flight. With the default handle it returns at
        /// once, because an idle client leaves the handle signaled. With a shared handle it also
        /// depends on the other owners.
        /// </summary>
        public async Task CancelAsync()
        {
            await Task.Run(() =>
            {
                lock (_asyncLock)
                {
                    // IsIdle takes _asyncLock again. That is allowed because this thread already
                    // owns it.
                    if (IsIdle)
                    {
                        return;
                    }

                    if (_cancelTokenSource != null)
                    {
                        // This only signals the token passed to ExecuteTaskAsync. The gate stays
                        // claimed until the request's finally block calls EndAsync, which is why
                        // the method then waits on the handle instead of returning immediately.
                        _cancelTokenSource.Cancel();
                    }
                }
            });
            await WaitAsync();
        }

        /// <summary>
        /// Points the existing client at a new base address and keeps its default headers, proxy
        /// and timeouts. new Uri throws UriFormatException for a string that is not an absolute
        /// URI, and ArgumentNullException for null, before the client is changed.
        /// </summary>
        public void ResetBaseUrl(string url)
        {
            _baseClient.BaseUrl = new Uri(url);
        }

        #endregion

        #region Internal methods
        /// <summary>
        /// Called by the Proxy setter after the field changes. The null check covers a null
        /// _baseClient, which the RestClient setter permits.
        /// </summary>
        internal virtual void OnProxyChanged(IWebProxy proxy)
        {
            //Proxy assignement before constructor
            if (_baseClient != null)
            {
                _baseClient.Proxy = proxy;
            }
        }

        /// <summary>
        /// Fills in timeout defaults, sends the request with the given token, and converts the raw
        /// RestSharp response with ToGameStoreResponse. It does not touch the busy gate;
        /// ExecuteCancelableAsync wraps it for that.
        /// </summary>
        internal async Task<IGameStoreResponse> ExecuteAsync(RestRequest request, CancellationToken cancelToken)
        {
            ApplyRequestCommonParameter(request);
            var respond = await _baseClient.ExecuteTaskAsync(request, cancelToken);
            return respond.ToGameStoreResponse();
        }

        /// <summary>
        /// Typed variant: RestSharp deserializes the body into T. T must derive from
        /// InnerGameStoreResult and be constructible with new().
        /// </summary>
        internal async Task<IGameStoreResponse<T>> ExecuteAsync<T>(RestRequest request, CancellationToken cancelToken) where T : InnerGameStoreResult, new()
        {
            ApplyRequestCommonParameter(request);
            var respond = await _baseClient.ExecuteTaskAsync<T>(request, cancelToken);
            return respond.ToGameStoreResponse();
        }

        /// <summary>
        /// Claims the single-request gate. If another request already holds it, returns a Busy
        /// response right away without sending anything. The finally block releases the gate
        /// whether the request completes, is cancelled or throws, and any exception still reaches
        /// the caller after the release.
        /// </summary>
        internal async Task<IGameStoreResponse> ExecuteCancelableAsync(RestRequest request)
        {
            // The local variable keeps this request's token usable for the whole call, even though
            // EndAsync clears the field.
            var cancelTokenSource = BeginAsync();
            if (cancelTokenSource == null)
            {
                return CreateBusyResponse();
            }
            try
            {
                var r = await ExecuteAsync(request, cancelTokenSource.Token);
                return r;
            }
            finally
            {
                EndAsync();
            }
        }

        /// <summary>
        /// Same gate logic as the non-generic overload. The Busy response is converted to the typed
        /// form, so typed callers see the same status.
        /// </summary>
        internal async Task<IGameStoreResponse<T>> ExecuteCancelableAsync<T>(RestRequest request) where T : InnerGameStoreResult, new()
        {
            var cancelTokenSource = BeginAsync();
            if (cancelTokenSource == null)
            {
                return CreateBusyResponse<T>();
            }
            try
            {
                var r = await ExecuteAsync<T>(request, cancelTokenSource.Token);
                return r;
            }
            finally
            {
                EndAsync();
            }
        }

        /// <summary>
        /// Returns a new token source when the client was idle, or null when a request already
        /// holds the gate; ExecuteCancelableAsync treats null as "busy". The handle reset and the
        /// field assignment both happen inside the lock, so anything else that takes the lock sees
        /// IsIdle and the handle change together.
        /// </summary>
        internal CancellationTokenSource BeginAsync()
        {
            lock (_asyncLock)
            {
                if (_cancelTokenSource != null)
                {
                    return null;
                }

                _asyncWaitHandle.Reset();
                _cancelTokenSource = new CancellationTokenSource();
                // Fires with the lock still held and the state already busy, so a handler that
                // reads IsIdle sees false.
                RaiseIsIdleChanged();
                return _cancelTokenSource;
            }
        }

        /// <summary>
        /// Releases the gate claimed by BeginAsync. Calling it when already idle does nothing, so
        /// an extra call cannot set the handle or raise IsIdleChanged a second time.
        /// </summary>
        internal void EndAsync()
        {
            lock (_asyncLock)
            {
                if (_cancelTokenSource == null)
                {
                    return;
                }
                _cancelTokenSource = null;
                // Wakes every WaitAsync and CancelAsync waiting on the handle. The default
                // ManualResetEvent then stays set until the next BeginAsync resets it.
                _asyncWaitHandle.Set();
                RaiseIsIdleChanged();
            }
        }

        /// <summary>
        /// Built locally when the gate is taken, so no request is sent and the status is Busy.
        /// </summary>
        internal IGameStoreResponse CreateBusyResponse()
        {
            return new GameStoreResponse() { Status = GameStoreResponseStatuses.Busy, Description = "Client is processing, please wait" };
        }

        /// <summary>
        /// Generic&lt;T&gt;() turns the non-generic Busy response into the typed form that typed
        /// methods return.
        /// </summary>
        internal IGameStoreResponse<T> CreateBusyResponse<T>()
        {
            return CreateBusyResponse().Generic<T>();
        }

        /// <summary>
        /// Fills in per-request timeouts only where the request still holds 0, which means the
        /// builder set none; any nonzero value from RequestHelper is kept. Example: a request
        /// arriving with Timeout 0 and ReadWriteTimeout 30000 leaves with 120000 and 30000.
        /// </summary>
        private void ApplyRequestCommonParameter(RestRequest request)
        {
            //App isolate its common configuration from service. 

            //To add tolerance of timeout exception caused by large volume of data transfering, the request timeout defaults to 120 sec.
            if (request.Timeout == 0)
            {
                // 120000 ms is two minutes, twice the 60000 ms set on the client.
                request.Timeout = 120000;
            }

            if (request.ReadWriteTimeout == 0)
            {
                // 10000 ms (ten seconds) for reads and writes, much shorter than both the client's
                // 60000 ms and this request's overall timeout.
                request.ReadWriteTimeout = 10000;
            }
        }
        #endregion

        #region IGameStoreClient Members

        /// <summary>
        /// The caller receives the server time converted to local time. The request helper receives
        /// the raw ServerTime value, not the converted one.
        /// </summary>
        public async Task<IGameStoreResponse<DateTime>> GetServerTimeAsync()
        {
            var request = _requestHelper.CreateGetServerTimeRequest();
            var rsp = await ExecuteCancelableAsync<InnerServerTime>(request);
            var rs = rsp.Generic<DateTime>();
            // Data is only present when the call returned a body. On Busy or on failure, this
            // method returns rs without setting Data. Every method below follows the same pattern.
            if (rsp.Data != null)
            {
                rs.Data = TimeHelper.ConvertToLocalTime(rsp.Data.ServerTime);
                _requestHelper.SetServerTime(rsp.Data.ServerTime);
            }

            return rs;
        }

        /// <summary>
        /// Sends the store account, id, token and nickname. When data comes back, it maps the login
        /// result and records the server time it carries, the same way GetServerTimeAsync does.
        /// </summary>
        public async Task<IGameStoreResponse<LoginResult>> LoginAsync(string ixtelinAccount, string id, string token, string nickName)
        {
            var request = _requestHelper.CreateIxtelinAccountRequest(ixtelinAccount, id, token, nickName);
            var rsp = await ExecuteCancelableAsync<InnerLoginResult>(request);
            var rs = rsp.Generic<LoginResult>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToLoginResult();
                _requestHelper.SetServerTime(rsp.Data.ServerTime);
            }

            return rs;
        }

        /// <summary>
        /// Maps each featured item one to one. A null Items list leaves Data unset rather than
        /// setting an empty list.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<FeatureGame>>> GetFeatureGamesAsync(string userAccount)
        {
            var request = _requestHelper.CreateGetFeatureGameListRequest(userAccount);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerFeatureGame>>(request);
            var rs = rsp.Generic<IEnumerable<FeatureGame>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<FeatureGame> games = new List<FeatureGame>();
                foreach (var i in rsp.Data.Items)
                {
                    var g = i.ToFeatureGame();
                    games.Add(g);
                }

                rs.Data = games;
            }

            return rs;
        }

        /// <summary>
        /// Converts each InnerDeal into a Game and picks its BestDeal. When the game carries its
        /// own Deals list, Game.GetBestDeal chooses between the item's deal and that list.
        /// Otherwise the item's deal becomes BestDeal and is linked back to the game.
        /// GetGamesAsync, GetRecommendedGamesAsync, GetWishesAsync, GetGameDetailAsync and GetGame
        /// repeat this mapping.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Game>>> GetCategoryGamesAsync(int id, string name, string userAccount, int pageIndex, int pageSize)
        {
            var request = _requestHelper.CreateGetGameCategoryListRequest(id, name, userAccount, pageIndex, pageSize);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerDeal>>(request);
            var rs = rsp.Generic<IEnumerable<Game>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<Game> games = new List<Game>();
                foreach (var i in rsp.Data.Items)
                {
                    Game g = i.ToGame();
                    if (g.Deals != null)
                    {
                        // In this branch the deal built from the item goes to GetBestDeal, and its
                        // Game back-reference is not set here.
                        g.BestDeal = Game.GetBestDeal(i.ToDeal(), g.Deals);
                    }
                    else
                    {
                        // A separate ToDeal call from the one in the other branch. Only this
                        // branch sets deal.Game, so the chosen deal points back at its game.
                        var deal = i.ToDeal();
                        deal.Game = g;
                        g.BestDeal = deal;
                    }
                    if (g != null)
                    {
                        games.Add(g);
                    }
                }
                RemoveInvalidGame(games);
                rs.Data = games;
            }

            return rs;
        }

        /// <summary>
        /// Same mapping as GetCategoryGamesAsync. The filters, sort, time zone offset, ownership
        /// option and paging are turned into the request by RequestHelper alone.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Game>>> GetGamesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors,
                string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType,
                bool containsFreeGame, string userAccount, int timezoneOffset, bool isHideOwned, int page, int pageSize)
        {
            var request = _requestHelper.CreateGetAllGamesRequest(category, genres, distributors, key, sort, gameTypes, expireTimeType,
                    containsFreeGame, userAccount, timezoneOffset, isHideOwned, page, pageSize);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerDeal>>(request);
            var rs = rsp.Generic<IEnumerable<Game>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<Game> games = new List<Game>();
                foreach (var i in rsp.Data.Items)
                {
                    Game g = i.ToGame();
                    if (g.Deals != null)
                    {
                        g.BestDeal = Game.GetBestDeal(i.ToDeal(), g.Deals);
                    }
                    else
                    {
                        var deal = i.ToDeal();
                        deal.Game = g;
                        g.BestDeal = deal;
                    }
                    if (g != null)
                    {
                        games.Add(g);
                    }
                }
                RemoveInvalidGame(games);
                rs.Data = games;
            }

            return rs;
        }

        /// <summary>
        /// Same mapping again. isUserInteresting and gameId are extra inputs to the recommendation
        /// request, and the items come back shaped like the all-games list.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Game>>> GetRecommendedGamesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors,
                string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType,
                bool containsFreeGame, string userAccount, int timezoneOffset, bool isUserInteresting, int gameId, int page, int pageSize)
        {
            var request = _requestHelper.CreateGetRecommendListRequest(category, genres, distributors, key, sort, gameTypes, expireTimeType,
                    containsFreeGame, userAccount, timezoneOffset, isUserInteresting, gameId, page, pageSize);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerDeal>>(request);
            var rs = rsp.Generic<IEnumerable<Game>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<Game> games = new List<Game>();
                foreach (var i in rsp.Data.Items)
                {
                    Game g = i.ToGame();
                    if (g.Deals != null)
                    {
                        g.BestDeal = Game.GetBestDeal(i.ToDeal(), g.Deals);
                    }
                    else
                    {
                        var deal = i.ToDeal();
                        deal.Game = g;
                        g.BestDeal = deal;
                    }
                    if (g != null)
                    {
                        games.Add(g);
                    }
                }
                RemoveInvalidGame(games);
                rs.Data = games;
            }

            return rs;
        }

        /// <summary>
        /// Fetches one InnerDeal for the game and maps it like the list methods. Data is assigned
        /// before BestDeal is chosen, and rs still ends up with the final BestDeal because it holds
        /// the same Game instance that is updated afterwards.
        /// </summary>
        public async Task<IGameStoreResponse<Game>> GetGameDetailAsync(int id)
        {
            var request = _requestHelper.CreateGetGameExtensionInfoRequest(id);
            var rsp = await ExecuteCancelableAsync<InnerDeal>(request);
            var rs = rsp.Generic<Game>();
            if (rsp.Data != null)
            {
                Game g = rsp.Data.ToGame();
                rs.Data = g;
                if (g.Deals != null)
                {
                    g.BestDeal = Game.GetBestDeal(rsp.Data.ToDeal(), g.Deals);
                }
                else
                {
                    var deal = rsp.Data.ToDeal();
                    deal.Game = g;
                    g.BestDeal = deal;
                }
            }

            return rs;
        }

        /// <summary>
        /// Returns the per-distributor deals for a game as they come back, with no best-deal
        /// selection and no Game back-references.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Deal>>> GetDealsAsync(int gameID)
        {
            var request = _requestHelper.CreateGetGameDistributorPriceRequest(gameID);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerDeal>>(request);
            var rs = rsp.Generic<IEnumerable<Deal>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<Deal> deals = new List<Deal>();
                foreach (var i in rsp.Data.Items)
                {
                    deals.Add(i.ToDeal());
                }
                rs.Data = deals;
            }

            return rs;
        }

        /// <summary>
        /// Maps the bundle's game list into a single BundleInfo.
        /// </summary>
        public async Task<IGameStoreResponse<BundleInfo>> GetBundleInfoAsync(int bundleID, string userAccount)
        {
            var request = _requestHelper.CreateGetBundleGameListRequest(bundleID, userAccount);
            var rsp = await ExecuteCancelableAsync<InnerBundleGameList>(request);
            var rs = rsp.Generic<BundleInfo>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToBundleInfo();
            }

            return rs;
        }

        /// <summary>
        /// Sends only UserAccount, DealID, Price and SourceUrl from dealSource. A null dealSource
        /// throws NullReferenceException while the request is being built, before the gate is
        /// touched.
        /// </summary>
        public async Task<IGameStoreResponse> UpdateDealAsync(DealSource dealSource)
        {
            var p = _requestHelper.CreateUpdatePriceRequest(dealSource.UserAccount, dealSource.DealID, dealSource.Price, dealSource.SourceUrl);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(p);
            return rsp;
        }

        /// <summary>
        /// Keeps the server's Total next to the mapped page of items, so callers can work out how
        /// many pages exist.
        /// </summary>
        public async Task<IGameStoreResponse<GameStoreListResult<Comment>>> GetCommentsAsync(int gameID, CommentTypes type, int parentID, string userAccount, int page, int pageSize)
        {
            var request = _requestHelper.CreateGetReviewListRequest(gameID, userAccount, type, parentID, page, pageSize);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerComment>>(request);
            var rs = rsp.Generic<GameStoreListResult<Comment>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<Comment> list = new List<Comment>();
                foreach (var i in rsp.Data.Items)
                {
                    list.Add(i.ToComment());
                }

                rs.Data = new GameStoreListResult<Comment>() { Total = rsp.Data.Total, Items = list };
            }

            return rs;
        }

        /// <summary>
        /// Fetches the given user's review of a game as a single Comment.
        /// </summary>
        public async Task<IGameStoreResponse<Comment>> GetReviewAsync(int gameId, string userAccount)
        {
            var request = _requestHelper.CreateGetUserReviewRequest(gameId, userAccount);
            var rsp = await ExecuteCancelableAsync<InnerComment>(request);
            var rs = rsp.Generic<Comment>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToComment();
            }

            return rs;
        }

        /// <summary>
        /// Whenever the server returns items, always returns exactly five entries, for scores 1
        /// through 5. A score the server omitted gets a Rating with Count left at its default.
        /// Example: items {Rating 5, Num 12} and {Rating 3, Num 4} give scores 1 to 5 with counts
        /// default, default, 4, default, 12.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Rating>>> GetRatingsAsync(int gameId)
        {
            var request = _requestHelper.CreateGetGameRatingRequest(gameId);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerRating>>(request);
            var rs = rsp.Generic<IEnumerable<Rating>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<Rating> ratings = new List<Rating>();
                var list = rsp.Data.Items;
                for (int i = 1; i <= 5; i++)
                {
                    // FirstOrDefault takes the first item with this score, so a repeated score is
                    // ignored. Items scored outside 1 to 5 never appear in the result.
                    var item = list.FirstOrDefault(p => p.Rating == i);
                    if (item != null)
                    {
                        ratings.Add(new Rating { Score = i, Count = item.Num });
                    }
                    else
                    {
                        ratings.Add(new Rating { Score = i });
                    }
                }

                rs.Data = ratings;
            }

            return rs;
        }

        /// <summary>
        /// Fetches one comment by id; userAccount is passed to the request builder.
        /// </summary>
        public async Task<IGameStoreResponse<Comment>> GetCommentAsync(int id, string userAccount)
        {
            var request = _requestHelper.CreateGetCommentByIdRequest(id, userAccount);
            var rsp = await ExecuteCancelableAsync<InnerComment>(request);
            var rs = rsp.Generic<Comment>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToComment();
            }

            return rs;
        }

        /// <summary>
        /// Arguments are checked before the gate or the network are involved, so these exceptions
        /// are thrown even while another request is in flight.
        /// </summary>
        public async Task<IGameStoreResponse<Comment>> AddCommentAsync(Comment comment, string userAccount)
        {
            if (comment == null)
            {
                throw new ArgumentNullException("comment");
            }
            if (comment.Game == null)
            {
                throw new ArgumentException("comment.Game can not be null");
            }
            RestRequest request;
            // A ParentID of 0 or less posts a top-level review with title and rating. A positive
            // ParentID posts a reply to that comment and sends only the content, so Title and
            // Rating are not sent.
            if (comment.ParentID <= 0)
            {
                request = _requestHelper.CreateCreateReviewRequest(userAccount, comment.Game.ID, comment.Title, comment.Rating, comment.Content);
            }
            else
            {
                request = _requestHelper.CreateCreateCommentRequest(userAccount, comment.Game.ID, comment.ParentID, comment.Content);
            }
            var rsp = await ExecuteCancelableAsync<InnerComment>(request);
            var rs = rsp.Generic<Comment>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToComment();
            }

            return rs;
        }

        /// <summary>
        /// Runs exactly the AddCommentAsync path, so the same create-review or create-reply request
        /// is sent. The typed Comment result is returned through the non-generic interface type.
        /// </summary>
        public async Task<IGameStoreResponse> UpdateCommentAsync(Comment comment, string userAccount)
        {
            var rsp = await AddCommentAsync(comment, userAccount);
            return rsp;
        }

        /// <summary>
        /// The plain InnerGameStoreResult response carries status only, so nothing is mapped.
        /// </summary>
        public async Task<IGameStoreResponse> MarkCommentUsefulAsync(int id, CommentUsefulMarks mark, string userAccount)
        {
            var request = _requestHelper.CreateMakeUsefulRequest(userAccount, id, mark);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Sends the boolean flag for one comment; as with the useful mark, only status comes back.
        /// </summary>
        public async Task<IGameStoreResponse> MarkCommentInappropriateAsync(int id, bool mark, string userAccount)
        {
            var request = _requestHelper.CreateFlagInappropriateRequest(userAccount, id, mark);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Wish-list version of the game list mapping. offset and length select the slice, in place
        /// of page and pageSize.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Game>>> GetWishesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors,
                string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType,
                bool containsFreeGame, string userAccount, int timezoneOffset, int offset, int length)
        {
            var request = _requestHelper.CreateGetWishListRequest(category, genres, distributors, key, sort, gameTypes,
                    expireTimeType, containsFreeGame, userAccount, timezoneOffset, offset, length);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerDeal>>(request);
            var rs = rsp.Generic<IEnumerable<Game>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<Game> games = new List<Game>();
                foreach (var i in rsp.Data.Items)
                {
                    Game g = i.ToGame();
                    if (g.Deals != null)
                    {
                        g.BestDeal = Game.GetBestDeal(i.ToDeal(), g.Deals);
                    }
                    else
                    {
                        var deal = i.ToDeal();
                        deal.Game = g;
                        g.BestDeal = deal;
                    }
                    if (g != null)
                    {
                        games.Add(g);
                    }
                }
                RemoveInvalidGame(games);
                rs.Data = games;
            }

            return rs;
        }

        /// <summary>
        /// A Status of 0 maps to true and any other value maps to false: 0 gives true, 1 gives
        /// false. When no data comes back, Data is not set here.
        /// </summary>
        public async Task<IGameStoreResponse<bool>> IsWishAsync(string userAccount, int gameID)
        {
            var request = _requestHelper.CreateGetWishListStatusRequest(userAccount, gameID);
            var rsp = await ExecuteCancelableAsync<InnerIsWishResult>(request);
            var rs = rsp.Generic<bool>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.Status == 0;
            }

            return rs;
        }

        /// <summary>
        /// Adds one game to the account's wish list; the response carries status only.
        /// </summary>
        public async Task<IGameStoreResponse> AddWishAsync(string userAccount, int gameId)
        {
            var request = _requestHelper.CreateAddWishListRequest(userAccount, gameId);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Removes one game from the account's wish list; the response carries status only.
        /// </summary>
        public async Task<IGameStoreResponse> RemoveWishAsync(string userAccount, int gameId)
        {
            var request = _requestHelper.CreateDeleteWishListRequest(userAccount, gameId);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Only the nickname from user is sent. An empty userAccount is rejected with
        /// ArgumentNullException just like null, before any request is built.
        /// </summary>
        public async Task<IGameStoreResponse> UpdateUserProfileAsync(string userAccount, User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            if (string.IsNullOrEmpty(userAccount))
            {
                throw new ArgumentNullException("userAccount");
            }
            var request = _requestHelper.CreateUpdateNickNameRequest(userAccount, user.NickName);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// InnerUserSettings.FromUserSettings converts the settings into the service shape before
        /// the request is built. userAccount is not checked here.
        /// </summary>
        public async Task<IGameStoreResponse> UpdateUserSettingsAsync(string userAccount, UserSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            var request = _requestHelper.CreateSetUserSettingRequest(userAccount, InnerUserSettings.FromUserSettings(settings));
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Converts the service settings back into UserSettings with ToUserSettings.
        /// </summary>
        public async Task<IGameStoreResponse<UserSettings>> GetUserSettingsAsync(string userAccount)
        {
            var request = _requestHelper.CreateGetUserSettingRequest(userAccount);
            var rsp = await ExecuteCancelableAsync<InnerUserSettings>(request);
            var rs = rsp.Generic<UserSettings>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToUserSettings();
            }

            return rs;
        }

        /// <summary>
        /// Asks the service for the newest client version and maps it to NewestVersionInfo.
        /// </summary>
        public async Task<IGameStoreResponse<NewestVersionInfo>> GetNewestVersionInfoAsync()
        {
            var request = _requestHelper.CreateGetNewestVersionRequest();
            var rsp = await ExecuteCancelableAsync<InnerNewestVersionInfo>(request);
            var rs = rsp.Generic<NewestVersionInfo>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToNewestVersionInfo();
            }

            return rs;
        }

        /// <summary>
        /// Maps each promotion one to one; a null Items list leaves Data unset.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Promotion>>> GetPromotionsAsync()
        {
            var request = _requestHelper.CreateGetPromotionListRequest();
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerPromotion>>(request);
            var rs = rsp.Generic<IEnumerable<Promotion>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<Promotion> promotions = new List<Promotion>();
                foreach (var i in rsp.Data.Items)
                {
                    var p = i.ToPromotion();
                    promotions.Add(p);
                }

                rs.Data = promotions;
            }

            return rs;
        }

        /// <summary>
        /// Fetches one coupon for the account and maps it to CouponResult.
        /// </summary>
        public async Task<IGameStoreResponse<CouponResult>> GetCouponAsync(int couponId, string userAccount)
        {
            var request = _requestHelper.CreateGetCouponRequest(couponId, userAccount);
            var rsp = await ExecuteCancelableAsync<InnerCouponResult>(request);
            var rs = rsp.Generic<CouponResult>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToCouponResult();
            }

            return rs;
        }

        /// <summary>
        /// Copies the returned strings into a new list, so callers do not hold the deserialized
        /// collection.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<string>>> GetSearchTipsAsync(string key, int count)
        {
            var request = _requestHelper.CreateGetSearchKeyListRequest(key, count);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<string>>(request);
            var rs = rsp.Generic<IEnumerable<string>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<string> ret = new List<string>();
                ret.AddRange(rsp.Data.Items);
                rs.Data = ret;
            }

            return rs;
        }

        /// <summary>
        /// Same as GetSearchTipsAsync, but the request also carries the account.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<string>>> GetWishlistSearchTipsAsync(string key, int count, string account)
        {
            var request = _requestHelper.CreategetWishlistSearchKeyListRequest(key, count, account);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<string>>(request);
            var rs = rsp.Generic<IEnumerable<string>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<string> ret = new List<string>();
                ret.AddRange(rsp.Data.Items);
                rs.Data = ret;
            }

            return rs;
        }

        /// <summary>
        /// Here the helper takes the account first and then key and count, unlike the wish-list
        /// variant.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<string>>> GetRecommendedSearchTipsAsync(string key, int count, string account)
        {
            var request = _requestHelper.CreateGetRecommendedSearchKeyListRequest(account, key, count);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<string>>(request);
            var rs = rsp.Generic<IEnumerable<string>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<string> ret = new List<string>();
                ret.AddRange(rsp.Data.Items);
                rs.Data = ret;
            }

            return rs;
        }

        /// <summary>
        /// Maps each distributor client entry one to one.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<DistributorClient>>> GetDistributorClientsAsync()
        {
            var request = _requestHelper.CreateGetDistributorClientListRequest();
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerDistributorClient>>(request);
            var rs = rsp.Generic<IEnumerable<DistributorClient>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<DistributorClient> clients = new List<DistributorClient>();
                foreach (var i in rsp.Data.Items)
                {
                    clients.Add(i.ToDistributorClient());
                }

                rs.Data = clients;
            }

            return rs;
        }

        /// <summary>
        /// Sends the quality rating and free-text comment for one game's cover.
        /// </summary>
        public async Task<IGameStoreResponse> AddGameCoverFeedbackAsync(string userAccount, int gameId, GameCoverQualities quality, string comment)
        {
            var request = _requestHelper.CreateCoverFeedBackRequest(userAccount, gameId, quality, comment);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Sends both flags for one game in a single request; the response carries status only.
        /// </summary>
        public async Task<IGameStoreResponse> SetGameMarkAsync(string userAccount, int gameId, bool isUserInteresting, bool isAreadyOwn)
        {
            var request = _requestHelper.CreateRecommendMarkItemRequest(userAccount, gameId, isUserInteresting, isAreadyOwn);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Maps each exchange-rate entry one to one; a null Items list leaves Data unset.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<ExchangeRateInfo>>> GetExchangeRates()
        {
            var request = _requestHelper.CreateGetExchangeRateListRequest();
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerExchangeRateInfo>>(request);
            var rs = rsp.Generic<IEnumerable<ExchangeRateInfo>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<ExchangeRateInfo> rates = new List<ExchangeRateInfo>();
                foreach (var i in rsp.Data.Items)
                {
                    rates.Add(i.ToExchangeRateInfo());
                }

                rs.Data = rates;
            }

            return rs;
        }

        /// <summary>
        /// Maps each region-to-country entry one to one.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<RegionCountryMappingItem>>> GetRegionCountryMapping()
        {
            var request = _requestHelper.CreateGetSupportLocationListRequest();
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerRegionCountryMappingItem>>(request);
            var rs = rsp.Generic<IEnumerable<RegionCountryMappingItem>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<RegionCountryMappingItem> items = new List<RegionCountryMappingItem>();
                foreach (var i in rsp.Data.Items)
                {
                    items.Add(i.ToRegionCountryMappingItem());
                }

                rs.Data = items;
            }

            return rs;
        }

        /// <summary>
        /// Only a Status of 1 counts as prepared. Any other status, or a missing body, leaves Data
        /// unset here.
        /// </summary>
        public async Task<IGameStoreResponse<bool>> IsServerPrepeared()
        {
            var request = _requestHelper.CreateGetSupportLocationStatusRequest();
            var rsp = await ExecuteCancelableAsync<InnerServerStateResult>(request);
            var rs = rsp.Generic<bool>();
            if (rsp.Data != null && rsp.Data.Status == 1)
            {
                rs.Data = true;
            }

            return rs;
        }

        /// <summary>
        /// Returns the location string the server stored for the account, unchanged.
        /// </summary>
        public async Task<IGameStoreResponse<string>> GetUserRegion(string account)
        {
            var request = _requestHelper.CreateGetUserLastLocation(account);
            var rsp = await ExecuteCancelableAsync<LocationResult>(request);
            var rs = rsp.Generic<string>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.Location;
            }

            return rs;
        }

        /// <summary>
        /// A null region becomes an empty string, and every region is lower-cased with the
        /// invariant culture before sending, so "US" is stored as "us".
        /// </summary>
        public async Task<IGameStoreResponse> SetUserRegion(string account, string region)
        {
            var request = _requestHelper.CreateSetUserLastLocation(account, (region ?? string.Empty).ToLowerInvariant());
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Maps the game's review scores into Metacritic.
        /// </summary>
        public async Task<IGameStoreResponse<Metacritic>> GetMetacritic(int gameId)
        {
            var request = _requestHelper.CreateGetMetacriticRequest(gameId);
            var rsp = await ExecuteCancelableAsync<InnerMetacritic>(request);
            var rs = rsp.Generic<Metacritic>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToMetacritic();
            }
            return rs;
        }

        /// <summary>
        /// Starts an import from the named platform using openid; the response carries status only.
        /// </summary>
        public async Task<IGameStoreResponse> ImportWishlist(string platform, string userAccount, string openid)
        {
            var request = _requestHelper.CreateImportWishlistRequst(platform, userAccount, openid);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Maps the per-platform import state with GetImportWishlistStatus.
        /// </summary>
        public async Task<IGameStoreResponse<ImportWishlistStatus>> GetImportWishlistStatus(string platform, string userAccount)
        {
            var request = _requestHelper.CreateGetImportWishlistStatusRequst(platform, userAccount);
            var rsp = await ExecuteCancelableAsync<InnerImportWishlistStatus>(request);
            var rs = rsp.Generic<ImportWishlistStatus>();

            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.GetImportWishlistStatus();
            }

            return rs;
        }

        /// <summary>
        /// Maps the account's connection state with GetImportWishlistConnectStatus.
        /// </summary>
        public async Task<IGameStoreResponse<ImportWishlistConnectStatus>> GetImportWishlistConnectStatus(string userAccount)
        {
            var request = _requestHelper.CreateGetImportWishlistConnectStatusRequst(userAccount);
            var rsp = await ExecuteCancelableAsync<InnerImportWishlistConnectStatus>(request);
            var rs = rsp.Generic<ImportWishlistConnectStatus>();

            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.GetImportWishlistConnectStatus();
            }

            return rs;
        }

        /// <summary>
        /// Turns importing off for one distributor; status only.
        /// </summary>
        public async Task<IGameStoreResponse> DisableImportWishlist(string distributor, string userAccount)
        {
            var request = _requestHelper.CreateDisableImportWishlistRequst(distributor, userAccount);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// syncOption selects which import result is fetched; the result is mapped with
        /// GetImportWishlistResult.
        /// </summary>
        public async Task<IGameStoreResponse<ImportWishlistResult>> GetImportWishlistResult(string userAccount, GamePlatformSyncOptions syncOption)
        {
            var request = _requestHelper.CreateGetImportWishlistResultRequst(userAccount, syncOption);
            var rsp = await ExecuteCancelableAsync<InnerImportWishlistResult>(request);
            var rs = rsp.Generic<ImportWishlistResult>();

            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.GetImportWishlistResult();
            }

            return rs;
        }

        /// <summary>
        /// Items is a List, so List.ForEach maps each coupon in its original order.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Coupon>>> GetGameCoupons(int gameId)
        {
            var request = _requestHelper.CreateGetItemNewCouponListRequst(gameId);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerCoupon>>(request);
            var rs = rsp.Generic<IEnumerable<Coupon>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                var coupons = new List<Coupon>();
                rsp.Data.Items.ForEach(p => coupons.Add(p.ToCoupon()));
                rs.Data = coupons;
            }
            return rs;
        }

        /// <summary>
        /// Maps each category in order with the same List.ForEach pattern.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Category>>> GetCategories()
        {
            var request = _requestHelper.CreateGetCategory();
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerCategory>>(request);
            var rs = rsp.Generic<IEnumerable<Category>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                var categories = new List<Category>();
                rsp.Data.Items.ForEach(p => categories.Add(p.ToCategory()));
                rs.Data = categories;
            }

            return rs;
        }

        /// <summary>
        /// Sends only the language string; no account argument is passed at this level.
        /// </summary>
        public async Task<IGameStoreResponse> SetUserLastLanguage(string language)
        {
            var request = _requestHelper.CreateSetUserLastLanguage(language);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Sends only the currency string, like SetUserLastLanguage.
        /// </summary>
        public async Task<IGameStoreResponse> SetUserLastCurrency(string currency)
        {
            var request = _requestHelper.CreateSetUserLastCurrencyRequest(currency);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Maps the dependency description with GetCortexDependency.
        /// </summary>
        public async Task<IGameStoreResponse<CortexDependency>> GetCortexDependency()
        {
            var request = _requestHelper.CreateGetCortexDependencyRequest();
            var rsp = await ExecuteCancelableAsync<InnerCortexDependency>(request);
            var rs = rsp.Generic<CortexDependency>();

            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.GetCortexDependency();
            }

            return rs;
        }

        /// <summary>
        /// Unlike the other game lists, always uses the item's own deal as BestDeal and never looks
        /// at Game.Deals.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Game>>> GetAllPromotionsAsync(PromotionFilters onlyOwned)
        {
            var request = _requestHelper.CreateGetAllPromotionListRequest(onlyOwned);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerDeal>>(request);
            var rs = rsp.Generic<IEnumerable<Game>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<Game> games = new List<Game>();
                foreach (var i in rsp.Data.Items)
                {
                    Game g = i.ToGame();
                    var deal = i.ToDeal();
                    deal.Game = g;
                    g.BestDeal = deal;
                    if (g != null)
                    {
                        games.Add(g);
                    }
                }
                RemoveInvalidGame(games);
                rs.Data = games;
            }
            return rs;
        }

        /// <summary>
        /// Uses only the first item of the returned list. An empty or missing list leaves Data
        /// unset. BestDeal is chosen the same way as in the list methods.
        /// </summary>
        public async Task<IGameStoreResponse<Game>> GetGame(int id)
        {
            var request = _requestHelper.CreateGetItemInfoByIdRequest(id);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerDeal>>(request);
            var rs = rsp.Generic<Game>();
            if (rsp.Data != null && rsp.Data.Items != null && rsp.Data.Items.Count > 0)
            {
                var i = rsp.Data.Items[0];
                Game game = i.ToGame();
                rs.Data = game;
                if (game.Deals != null)
                {
                    game.BestDeal = Game.GetBestDeal(i.ToDeal(), game.Deals);
                }
                else
                {
                    var deal = i.ToDeal();
                    deal.Game = game;
                    game.BestDeal = deal;
                }

                rs.Data = game;
            }

            return rs;
        }

        /// <summary>
        /// Maps the bundle details into the model type HumbleBundle.
        /// </summary>
        public async Task<IGameStoreResponse<Models.HumbleBundle>> GetHumbleBundle(int id)
        {
            var request = _requestHelper.CreategetHumblebundleBundleDetailsRequest(id);
            var rsp = await ExecuteCancelableAsync<InnerHumbleBundle>(request);
            var rs = rsp.Generic<Models.HumbleBundle>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToHumbleBundle();
            }
            return rs;
        }

        /// <summary>
        /// Enables or disables one sync option for a platform in one request.
        /// </summary>
        public async Task<IGameStoreResponse> SetGamePlatformSyncConfig(string platformName, GamePlatformSyncOptions syncOption, bool isEnable)
        {
            var request = _requestHelper.CreateSetImportWishlistStatusRequest(platformName, syncOption, isEnable);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Maps the share settings of the wish list into WishlistShareInfo.
        /// </summary>
        public async Task<IGameStoreResponse<WishlistShareInfo>> GetWishlistShareInfo()
        {
            var request = _requestHelper.CreateGetWishlistShareInfoRequest();
            var rsp = await ExecuteCancelableAsync<InnerWishlistShareInfo>(request);
            var rs = rsp.Generic<WishlistShareInfo>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToWishlistShareInfo();
            }
            return rs;
        }

        /// <summary>
        /// Owned games are mapped with ToGame only, so no BestDeal is chosen here.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<Game>>> GetOwnedGames(int pageIndex, int pageSize)
        {
            var request = _requestHelper.CreateGetAllUserOwnedGamesRequest(pageIndex, pageSize);
            
            var rsp = await ExecuteCancelableAsync<InnerGameStoreListResult<InnerDeal>>(request);
            var rs = rsp.Generic<IEnumerable<Game>>();
            if (rsp.Data != null && rsp.Data.Items != null)
            {
                List<Game> games = new List<Game>();
                foreach (var i in rsp.Data.Items)
                {
                    Game g = i.ToGame();
                    games.Add(g);
                }

                rs.Data = games;
            }
            return rs;
        }

        /// <summary>
        /// Stamps the heartbeat with DateTime.Now, the local clock, not the server time recorded
        /// earlier. Like every call it goes through the gate, so a heartbeat sent while another
        /// request is running comes back Busy.
        /// </summary>
        public async Task<IGameStoreResponse> Heartbeat()
        {
            var request = _requestHelper.CreateSetUserCortexSignRequest(DateTime.Now);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// Stamps the event with the local DateTime.Now. The helper takes serviceType before
        /// sessionID, the reverse of this method's parameter order.
        /// </summary>
        public async Task<IGameStoreResponse> PostStreamingUserData(StreamingActions action, string sessionID, string serviceType, string gameName, string externalDevice)
        {
            var request = _requestHelper.CreateSetCortexStreamingSignRequest(DateTime.Now, action, serviceType, sessionID, gameName, externalDevice);
            var rsp = await ExecuteCancelableAsync<InnerGameStoreResult>(request);
            return rsp;
        }

        /// <summary>
        /// The helper builds the invite URL request, and the result is mapped to BetaVersionInfo.
        /// </summary>
        public async Task<IGameStoreResponse<BetaVersionInfo>> GetBetaVersionInfo()
        {
            var request = _requestHelper.CreateGetInviteUrlRequest();
            var rsp = await ExecuteCancelableAsync<InnerBetaVersionResult>(request);
            var rs = rsp.Generic<BetaVersionInfo>();
            if (rsp.Data != null)
            {
                rs.Data = rsp.Data.ToBetaVersionInfo();
            }

            return rs;
        }
        #endregion

        private void RemoveInvalidGame(List<Game> games)
        {
        }
    }
}
