/*
 * Wraps two game store HTTP clients behind one service that logs the current user in on demand and
 * tracks the selected region and display currency. One client always targets the main region (US)
 * and the other targets the region that is current when the instance is built. Most public calls
 * first run EnsureLogin. It checks a static per-email login flag, and if that is missing it calls
 * LoginAsync on the main client. LoginAsync caches the LoginResult, which later supplies settings,
 * the region mapping, exchange rates and the server time anchor. Init runs LoginAsync, cached
 * settings, InitRegion and InitExchangeRates in that order. Region, currency, caches and login
 * records are static and shared by every instance, and region switches reach instances through
 * Messenger.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using Ixtelin.Storage;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.GameScannerCommon;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.Evnelia.Services.Properties;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Ixtelin.Evnelia.Services.GameStore
{
	/// <summary>
	/// Instances share all static state, so a login done through one instance makes IsLogin true
	/// for every other instance with the same current user.
	/// </summary>
	public class GameStoreClientEx : Ixtelin.Evnelia.Services.GameStore.IGameStoreClientEx
	{
		/// <summary>
		/// Client for the currently selected region. It serves most catalog, comment, wishlist and
		/// settings reads, and its base URL is reset by OnServerUrlChanged when
		/// SetCurrentRegionInfo broadcasts a new region.
		/// </summary>
		private IGameStoreClient _client;

		/// <summary>
		/// Client fixed to MainRegionInfo. It handles login, settings updates, user region get and
		/// set, the cortex dependency and beta version info, and it is never rebased.
		/// </summary>
		private IGameStoreClient _mainClient;

		/// <summary>
		/// IsValidAccountAsync passes null here. That path calls _client.LoginAsync directly and
		/// never reaches GetUserNickNameAsync, which is the only member that reads this field.
		/// </summary>
		private IAccountService _accountService;

		/// <summary>
		/// Set by InitExchangeRates from the cached LoginResult. While it is null,
		/// CaculateCurrentExchangeRate returns 1.0.
		/// </summary>
		private static List<ExchangeRateInfo> _exchangeRateInfos;

		/// <summary>
		/// Null until InitRegion or SetCurrentRegionInfo assigns it. GetCurrentRegionInfo falls
		/// back to MainRegionInfo meanwhile.
		/// </summary>
		private static RegionInfo _currentRegionInfo;

		/// <summary>
		/// Filled lazily by GetCurrentCurrencyInfo from the user default culture unless
		/// InitExchangeRates or SetCurrentCurrencyInfo sets it first.
		/// </summary>
		private static RegionInfo _currentCurrencyInfo;

		/// <summary>
		/// Built once from the keys of GetRegionCurrencyMapping and then reused, so the supported
		/// regions are exactly those keys.
		/// </summary>
		private static List<RegionInfo> _allRegionInfos;

		/// <summary>
		/// Server region mapping with closed entries removed. InitRegion stores it and
		/// GetRegionServerState reads it.
		/// </summary>
		private static List<RegionCountryMappingItem> _regionCountryMapping;

		/// <summary>
		/// Same value that CaculateCurrentExchangeRate returns when any level of the rate lookup is
		/// missing.
		/// </summary>
		public const double DefaultExchangeRate = 1.0;

		/// <summary>
		/// Private token whose payload is the new server URL. Only instances of this class register
		/// for it, in the constructor.
		/// </summary>
		private const string InnerRegionChangedMessageToken = "GameStoreClientExInnerRegionChanged";

		/// <summary>
		/// Sent with a null payload after SetCurrentRegionInfo has applied a new region and rebased
		/// the region clients.
		/// </summary>
		public const string RegionChangedMessageToken = "GameStoreClientExRegionChanged";

		/// <summary>
		/// Sent with a null payload every time SetCurrentExchangeRate runs, even when the rate is
		/// unchanged.
		/// </summary>
		public const string ExchangeRateChangedMessageToken = "GameStoreClientExExchangeRateChanged";

		/// <summary>
		/// True only when there is a current user and LoginAsync has recorded a successful login
		/// for that user's email. Nothing in this class records false, so once set the flag stays
		/// true for the life of the process.
		/// </summary>
		public bool IsLogin
		{
			get
			{
                Ixtelin.Storage.IxtelinUser currentUser = GetCurrentUser();
				if (currentUser == null)
				{
					return false;
				}
				if (!_loginStatusesRecorder.ContainsKey(currentUser.EMailAddress))
				{
					return false;
				}
				return _loginStatusesRecorder[currentUser.EMailAddress];
			}
		}

		/// <summary>
		/// Reads MaxineUserID from the cached LoginResult. Returns 0 when there is no current user
		/// or no login has succeeded for that email yet.
		/// </summary>
		public int CurrentUserID
		{
			get
			{
                Ixtelin.Storage.IxtelinUser currentUser = GetCurrentUser();
				if (currentUser == null)
				{
					return 0;
				}
				if (_userLoginResults.ContainsKey(currentUser.EMailAddress))
				{
					return _userLoginResults[currentUser.EMailAddress].MaxineUserID;
				}
				return 0;
			}
		}

		/// <summary>
		/// Starts at 1.0 and changes only through SetCurrentExchangeRate.
		/// </summary>
		public static double CurrentExchangeRate
		{
			get
			{
				return _currentExchangeRate;
			}
		}

		/// <summary>
		/// Native Windows call used by GetSystemRegion, through the parameterless GetUserGeoID
		/// wrapper, to find the machine's configured location.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern int GetUserGeoID(int sysGeoClass);

		/// <summary>
		/// Raised when either wrapped client reports an idle change. Listeners should read IsIdle,
		/// which combines both clients.
		/// </summary>
		public event EventHandler IsIdleChanged;
		protected virtual void RaiseIsIdleChanged()
		{
			// Copying the delegate first keeps a handler removed on another thread from causing a
			// null call between the check and the invoke.
			EventHandler handler = IsIdleChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The main client is built first with MainRegionInfo. The region client uses whatever
		/// region is current in static state at this moment, so instances built before InitRegion
		/// start on the main region URL.
		/// </summary>
		public GameStoreClientEx(IAccountService accountService)
		{
			_accountService = accountService;
			_mainClient = CreateClient(MainRegionInfo);
			_mainClient.IsIdleChanged += MainClient_IsIdleChanged;
			_client = CreateCurrentRegionClient();
			_client.IsIdleChanged += Client_IsIdleChanged;
			// Keeps this instance receiving the new server URL whenever SetCurrentRegionInfo
			// switches region.
			Messenger.Default.Register<string>(this, InnerRegionChangedMessageToken, OnServerUrlChanged);
		}

		private void MainClient_IsIdleChanged(object sender, EventArgs e)
		{
			RaiseIsIdleChanged();
		}

		private void Client_IsIdleChanged(object sender, EventArgs e)
		{
			RaiseIsIdleChanged();
		}

		/// <summary>
		/// Only the region client is rebased, so _mainClient keeps calling the main region.
		/// </summary>
		private void OnServerUrlChanged(string url)
		{
			_client.ResetBaseUrl(url);
		}

		public bool IsIdle
		{
			get
			{
				// Both clients must be idle. One busy client makes the whole wrapper busy.
				return _client.IsIdle && _mainClient.IsIdle;
			}
		}

		public Task WaitAsync()
		{
			// Completes when both clients' pending work has completed, and faults if either wait
			// faults.
			return Task.WhenAll(new List<Task>
			{
				_client.WaitAsync(),
				_mainClient.WaitAsync()
			});
		}

		/// <summary>
		/// The timeout applies to each client separately, and the two waits run side by side.
		/// </summary>
		public Task WaitAsync(int millisecondsTimeout)
		{
			return Task.WhenAll(new List<Task>
			{
				_client.WaitAsync(millisecondsTimeout),
				_mainClient.WaitAsync(millisecondsTimeout)
			});
		}

		public Task CancelAsync()
		{
			// Cancels pending work on both clients. The returned task completes once both
			// cancellations complete.
			return Task.WhenAll(new List<Task>
			{
				_client.CancelAsync(),
				_mainClient.CancelAsync()
			});
		}

		/// <summary>
		/// When a server time anchor exists, it extrapolates from it without a network call.
		/// Otherwise it logs in, which records the anchor, and then extrapolates.
		/// </summary>
		public async Task<IGameStoreResponse<DateTime>> UpdateServerTimeAsync(bool isRefresh)
		{
			if (_serverTimeRecordTick > 0)
			{
				DateTime data = GetServerTime();
				return new GameStoreResponse<DateTime>
				{
					Data = data,
					Status = GameStoreResponseStatuses.Success
				};
			}
            else
            {
                // A failed login is returned as the DateTime response, with the login status, and
                // no time is computed.
                IGameStoreResponse marshal = await EnsureLogin();
                if (marshal.Status != GameStoreResponseStatuses.Success)
                {
                    return marshal.Generic<DateTime>();
                }
                // After a successful login the anchor is set, so this extrapolates rather than
                // falling back to local time.
                DateTime data = GetServerTime();
                IGameStoreResponse<DateTime> response = marshal.Generic<DateTime>();
                response.Data = data;
                return response;
            }
		}

		/// <summary>
		/// Returns the server time seen at login plus the local time elapsed since then. Example:
		/// login returned 12:00:00, and 90 seconds of local ticks later this returns 12:01:30.
		/// Without an anchor it logs and returns local DateTime.Now.
		/// </summary>
		public DateTime GetServerTime()
		{
			if (_serverTimeRecordTick <= 0)
            {
                UtilityHelper.PrintLog(string.Format("GameStoreClient GetServerTime _serverTimeRecordTick is invalid:_serverTime:{0},_serverTimeRecordTick:{1}", _serverTime, _serverTimeRecordTick));
                return DateTime.Now;
			}
			else
			{
				long tick = DateTime.Now.Ticks;
				// Uses local tick differences, so a change of the local clock after login shifts
				// the result by the same amount.
				DateTime  data = _serverTime.AddTicks(tick - _serverTimeRecordTick);
                return data;
            }
		}
        /// <summary>
        /// Server time returned by the most recent successful LoginAsync. It is paired with
        /// _serverTimeRecordTick.
        /// </summary>
        static DateTime _serverTime = DateTime.MinValue;
        /// <summary>
        /// Local DateTime.Now.Ticks at the moment _serverTime was stored. Zero means no login has
        /// succeeded yet, which is what GetServerTime and UpdateServerTimeAsync test.
        /// </summary>
        static long _serverTimeRecordTick = 0;

		#region 公共接口

		/// <summary>
		/// Logs in through the main client with the stored user's email, server ID and token, plus
		/// the profile nickname. A success without data is turned into a Failed response. Failure
		/// statuses are returned unchanged and nothing is recorded, so the next EnsureLogin tries
		/// again.
		/// </summary>
		public async Task<IGameStoreResponse<LoginResult>> LoginAsync()
		{
            Ixtelin.Storage.IxtelinUser user = GetCurrentUser();
			// The local named emailAddress holds the nickname from the account service, with null
			// mapped to empty. It is fetched before the null-user check below.
			string emailAddress = (await GetUserNickNameAsync()) ?? string.Empty;
			IGameStoreResponse<LoginResult> response;
			if (user == null)
			{
				return new GameStoreResponse<LoginResult>
				{
					Status = GameStoreResponseStatuses.Failed,
					Description = "User not login"
				};
			}
			else
			{
				response = await _mainClient.LoginAsync(user.EMailAddress, user.ServerID, user.ServerToken, emailAddress);
				if (response.Status == GameStoreResponseStatuses.Success)
				{
					if (response.Data == null)
					{
						return new GameStoreResponse<LoginResult>
						{
							Status = GameStoreResponseStatuses.Failed,
							Description = "LoginResult is null"
						};
					}
					// AddOrUpdate lets a repeated login overwrite the earlier records for the same
					// email.
					_loginStatusesRecorder.AddOrUpdate(user.EMailAddress, true, (string a, bool b) => true);
					_userLoginResults.AddOrUpdate(user.EMailAddress, response.Data, (string a, LoginResult b) => response.Data);
                    // Stores the anchor pair that GetServerTime extrapolates from.
                    _serverTimeRecordTick = DateTime.Now.Ticks;
                    _serverTime = response.Data.ServerTime;
				}
			}
			return response;
		}

		/// <summary>
		/// Probes the account with empty credentials on the region client. Success, Failed,
		/// AccountFrozen and NotReviewAccount count as the server knowing the account, and any
		/// other status gives false.
		/// </summary>
		private async Task<bool> InnerIsValidAccount(string email)
		{
			IGameStoreResponse marshal = await _client.LoginAsync(email, string.Empty, string.Empty, string.Empty);
			switch (marshal.Status)
			{
			case GameStoreResponseStatuses.Success:
			case GameStoreResponseStatuses.Failed:
			case GameStoreResponseStatuses.AccountFrozen:
			case GameStoreResponseStatuses.NotReviewAccount:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Builds a throwaway instance with no account service. Its constructor still creates both
		/// clients and registers with Messenger.
		/// </summary>
		public static Task<bool> IsValidAccountAsync(string email)
		{
			GameStoreClientEx client = new GameStoreClientEx(null);
			return client.InnerIsValidAccount(email);
		}

		public async Task<IGameStoreResponse<IEnumerable<FeatureGame>>> GetFeatureGamesAsync()
		{
			IGameStoreResponse marshal2 = await EnsureLogin();
			if (marshal2.Status != GameStoreResponseStatuses.Success)
			{
				return marshal2.Generic<IEnumerable<FeatureGame>>();
			}
			// Email of the current user. EnsureLogin has just succeeded, so a user exists here.
			string account = GetUserAccount();
			return await _client.GetFeatureGamesAsync(account);
		}

		public async Task<IGameStoreResponse<IEnumerable<Game>>> GetCategoryGamesAsync(int id, string name, int pageIndex, int pageSize)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response.Generic<IEnumerable<Game>>();
			}
			string account = GetUserAccount();
			IGameStoreResponse<IEnumerable<Game>> res = await _client.GetCategoryGamesAsync(id, name, account, pageIndex, pageSize);
            // Ownership repair only runs on a non-empty result, and it changes the returned Game
            // objects in place.
            if (res.Data != null && res.Data.Count() > 0)
            {
                RepaireOwnedInformation(res.Data);
            }
            return res;
		}

        public async Task<IGameStoreResponse<IEnumerable<Game>>> GetGamesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors, string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType, bool containsFreeGame, bool isHideOwned, int page, int pageSize)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response.Generic<IEnumerable<Game>>();
			}
			string account = GetUserAccount();
			// The timezone offset is sent as negated whole hours, see GetTimezoneOffset.
			IGameStoreResponse<IEnumerable<Game>> res = await _client.GetGamesAsync(category, genres, distributors, key, sort, gameTypes, expireTimeType, containsFreeGame, account, GetTimezoneOffset(), isHideOwned, page, pageSize);
            if (res.Data != null && res.Data.Count() > 0)
            {
                // Runs before the hide-owned filter, so games found only in the local scan are
                // also removed below.
                RepaireOwnedInformation(res.Data);

                if (isHideOwned)//PM excel 要求当存在owned flag 和isHideOwned = true时移除owned的game
                {
                    // Copies the results into a list because res.Data is only an IEnumerable. The
                    // filtered list replaces it in the response.
                    var list = new List<Game>(res.Data);
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].IsUserOwned || list[i].IsAlreadyOwn)
                        {
                            list.RemoveAt(i);
                            // Steps back after a removal so the element shifted into index i is
                            // checked next. Example: [A owned, B owned, C] removes A, then i
                            // returns to 0 and B is checked and removed, leaving [C].
                            i -= 1;
                        }

                    }
                    res.Data = list;
                }
               
            }
            return res;
		}

        public async Task<IGameStoreResponse<IEnumerable<Game>>> GetRecommendedGamesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors, string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType, bool containsFreeGame, bool isUserInteresting, int gameId, int page, int pageSize)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response.Generic<IEnumerable<Game>>();
			}
			string account = GetUserAccount();
			IGameStoreResponse<IEnumerable<Game>> res = await _client.GetRecommendedGamesAsync(category, genres, distributors, key, sort, gameTypes, expireTimeType, containsFreeGame, account, GetTimezoneOffset(), isUserInteresting, gameId, page, pageSize);
            if (res.Data != null && res.Data.Count() > 0)
            {
                RepaireOwnedInformation(res.Data);
            }
			return res;
		}

        /// <summary>
        /// Does not require a login. Local ownership repair runs only when the server has not
        /// already marked the game as owned.
        /// </summary>
        public async Task<IGameStoreResponse<Game>> GetGameDetailAsync(int id)
		{
            IGameStoreResponse<Game> res = await _client.GetGameDetailAsync(id);
            if (res.Data != null && !res.Data.IsUserOwned)
            {
                RepaireOwnedInformation(new[] { res.Data });
            }
            return res;
		}

		/// <summary>
		/// Fills detail fields into the caller's Game in place, namely description, requirements,
		/// videos, screenshots and languages, and leaves other fields as they were. A failed
		/// response leaves the game untouched.
		/// </summary>
		public async Task<IGameStoreResponse> GetGameDetailAsync(Game game)
		{
			IGameStoreResponse<Game> response = await _client.GetGameDetailAsync(game.ID);
            if (response.Status != GameStoreResponseStatuses.Success)
            {
                return response;
            }
            if (response.Data != null)
            {
                Game item = response.Data;
                game.Description = item.Description;
                game.SystemRequirement = item.SystemRequirement;
                game.Videos = item.Videos;
                game.Screenshots = item.Screenshots;
                game.SupportedLanguage = item.SupportedLanguage;
            }
			return response;
		}

        /// <summary>
        /// Direct pass-through to the region client, with no login check and no ownership repair.
        /// </summary>
        public Task<IGameStoreResponse<IEnumerable<Deal>>> GetDealsAsync(int gameID)
		{
			return _client.GetDealsAsync(gameID);
		}

		public async Task<IGameStoreResponse<BundleInfo>> GetBundleInfoAsync(int bundleID)
		{
			IGameStoreResponse marshal = await EnsureLogin();
			if (marshal.Status != GameStoreResponseStatuses.Success)
			{
				return marshal.Generic<BundleInfo>();
			}
			string account = GetUserAccount();
			return await _client.GetBundleInfoAsync(bundleID, account);
		}

		/// <summary>
		/// Mutates the caller's DealSource by stamping the current account onto it before sending
		/// it.
		/// </summary>
		public async Task<IGameStoreResponse> UpdateDealAsync(DealSource dealSource)
		{
			IGameStoreResponse marshal = await EnsureLogin();
			if (marshal.Status != GameStoreResponseStatuses.Success)
			{
				return marshal;
			}
			dealSource.UserAccount = GetUserAccount();
			return await _client.UpdateDealAsync(dealSource);
		}

		public async Task<IGameStoreResponse<GameStoreListResult<Comment>>> GetCommentsAsync(int gameID, CommentTypes type, int parentID, int page, int pageSize)
		{
            UtilityHelper.ValidStackCount();
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response.Generic<GameStoreListResult<Comment>>();
			}
			string account = GetUserAccount();
            return await _client.GetCommentsAsync(gameID, type, parentID, account, page, pageSize);
		}

		public async Task<IGameStoreResponse<Comment>> GetCommentAsync(int id)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response.Generic<Comment>();
			}
			string account = GetUserAccount();
            return await _client.GetCommentAsync(id, account);
		}

        public async Task<IGameStoreResponse<Comment>> GetReviewAsync(int gameID)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response.Generic<Comment>();
			}
			string account = GetUserAccount();
            return await _client.GetReviewAsync(gameID, account);
		}

        public Task<IGameStoreResponse<IEnumerable<Rating>>> GetRatingsAsync(int gameID)
		{
            return _client.GetRatingsAsync(gameID);
		}

		public async Task<IGameStoreResponse<Comment>> AddCommentAsync(Comment comment)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response.Generic<Comment>();
			}
			string account = GetUserAccount();
            return await _client.AddCommentAsync(comment, account);
		}

		public async Task<IGameStoreResponse> UpdateCommentAsync(Comment comment)
		{
			// Returns the login failure itself when login fails, and otherwise the server response
			// of the comment update.
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
			return await _client.UpdateCommentAsync(comment, account);
		}

		public async Task<IGameStoreResponse> MarkCommentUsefulAsync(int id, CommentUsefulMarks mark)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
			return await _client.MarkCommentUsefulAsync(id, mark, account);
		}

		public async Task<IGameStoreResponse> MarkCommentInappropriateAsync(int id, bool mark)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
			return await _client.MarkCommentInappropriateAsync(id, mark, account);
		}

        public async Task<IGameStoreResponse<IEnumerable<Game>>> GetWishesAsync(GameCateories? category, IEnumerable<GameGenres> genres, IEnumerable<GameDistributors> distributors, string key, GameSorts sort, IEnumerable<GameTypeSearchOptions> gameTypes, ExpireTimeTypes expireTimeType, bool containsFreeGame, int offset, int length)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response.Generic<IEnumerable<Game>>();
			}
			string account = GetUserAccount();
			IGameStoreResponse<IEnumerable<Game>> res = await _client.GetWishesAsync(category, genres, distributors, key, sort, gameTypes, expireTimeType, containsFreeGame, account,
				GetTimezoneOffset(), offset, length);
			if (res.Data != null && res.Data.Count() > 0)
			{
				RepaireOwnedInformation(res.Data);
			}
			return res;
		}

		public async Task<IGameStoreResponse<bool>> IsWishAsync(int gameID)
		{
			IGameStoreResponse marshal = await EnsureLogin();
			if (marshal.Status != GameStoreResponseStatuses.Success)
			{
				return marshal.Generic<bool>();
			}
			string account = GetUserAccount();
			return await _client.IsWishAsync(account, gameID);
		}

		public async Task<IGameStoreResponse> AddWishAsync(int gameId)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
            return await _client.AddWishAsync(account, gameId);
		}

		public async Task<IGameStoreResponse> RemoveWishAsync(int gameId)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
            return await _client.RemoveWishAsync(account, gameId);
		}

		public async Task<IGameStoreResponse> UpdateUserProfileAsync(Ixtelin.GameStore.Models.User user)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
            return await _client.UpdateUserProfileAsync(account, user);
		}

		public async Task<IGameStoreResponse> UpdateUserSettingsAsync(UserSettings settings)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
			// Settings updates go to the main client while GetUserSettingsAsync reads them from
			// the region client.
			return await _mainClient.UpdateUserSettingsAsync(account, settings);
		}

		/// <summary>
		/// With useCache, it returns the settings held in the cached LoginResult without a network
		/// call. Without it, it fetches the settings and refreshes that cache.
		/// </summary>
		public async Task<IGameStoreResponse<UserSettings>> GetUserSettingsAsync(bool useCache)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response.Generic<UserSettings>();
			}
			string account = GetUserAccount();
			if (useCache)
			{
				// EnsureLogin succeeding means LoginAsync stored a LoginResult under this email,
				// so the indexer finds an entry.
				return new GameStoreResponse<UserSettings>
				{
					Status = GameStoreResponseStatuses.Success,
					Data = _userLoginResults[account].Setting
				};
			}
			IGameStoreResponse<UserSettings> res2 = await _client.GetUserSettingsAsync(account);
			IGameStoreResponse<UserSettings> res = res2;
			if (res.Status == GameStoreResponseStatuses.Success)
			{
				// Keeps later cached reads, such as the one in Init, in step with the freshly
				// fetched settings.
				_userLoginResults[account].Setting = res.Data;
			}
			return res;
		}

        public Task<IGameStoreResponse<NewestVersionInfo>> GetNewestVersionInfoAsync()
		{
            return _client.GetNewestVersionInfoAsync();
		}

        public Task<IGameStoreResponse<IEnumerable<Promotion>>> GetPromotionsAsync()
		{
            return _client.GetPromotionsAsync();
		}

        public async Task<IGameStoreResponse<CouponResult>> GetCouponAsync(int couponId)
        {
            IGameStoreResponse marshal = await EnsureLogin();
            if (marshal.Status != GameStoreResponseStatuses.Success)
            {
                return marshal.Generic<CouponResult>();
            }
            string account = GetUserAccount();
            return await _client.GetCouponAsync(couponId, account);
        }

        /// <summary>
        /// Caches tips by search key only. The cache is static, shared across users, needs no login
        /// and is never evicted in this class. Only successful responses are cached, and at most
        /// count tips are requested.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<string>>> GetSearchTipsAsync(string key)
		{
            IEnumerable<string> tips;
            int count = 10;
            if (_searchTipsCache.TryGetValue(key, out tips))
            {
                return new GameStoreResponse<IEnumerable<string>>
                {
                    Data = tips,
                    Status = GameStoreResponseStatuses.Success
                };
            }
            else
            {
                IGameStoreResponse<IEnumerable<string>> res = await _client.GetSearchTipsAsync(key, count);
                if (res.Status != GameStoreResponseStatuses.Success)
                {
                    return res;
                }
                // A null result becomes an empty array, so callers and the cache never hold null
                // tips.
                tips = res.Data ?? new string[0];
                res.Data = tips;
                _searchTipsCache.AddOrUpdate(key, tips, (key1, value1) => tips);
                return res;
            }
		}

        /// <summary>
        /// Same pattern as GetSearchTipsAsync but cached per account then per key.
        /// ClearWishlistSearchTips clears one account's entries.
        /// </summary>
        public async Task<IGameStoreResponse<IEnumerable<string>>> GetWishlistSearchTipsAsync(string key)
        {
            IEnumerable<string> tips;
            int count = 10;
            IGameStoreResponse response = await EnsureLogin();
            if (response.Status != GameStoreResponseStatuses.Success)
            {
                return response.Generic<IEnumerable<string>>();
            }
            string account = GetUserAccount();
            ConcurrentDictionary<string, IEnumerable<string>> userWishlistSearchTips;
            // When the account entry exists but the key misses, userWishlistSearchTips is non-null
            // and is reused below.
            if (_wishlistSearchTipsCache.TryGetValue(account, out userWishlistSearchTips) && userWishlistSearchTips.TryGetValue(key, out tips))
            {
                return new GameStoreResponse<IEnumerable<string>>
                {
                    Data = tips,
                    Status = GameStoreResponseStatuses.Success
                };
            }
            else
            {
                IGameStoreResponse<IEnumerable<string>> res = await _client.GetWishlistSearchTipsAsync(key, count, account);
                if (res.Status != GameStoreResponseStatuses.Success)
                {
                    return res;
                }
                tips = res.Data ?? new string[0];
                res.Data = tips;
                if (userWishlistSearchTips == null)
                {
                    userWishlistSearchTips = new ConcurrentDictionary<string, IEnumerable<string>>();
                    // The update delegate keeps any dictionary another call inserted in the
                    // meantime, so both calls write into the same inner dictionary.
                    userWishlistSearchTips = _wishlistSearchTipsCache.AddOrUpdate(account, userWishlistSearchTips, (user1, value1) => value1);
                }
                userWishlistSearchTips.AddOrUpdate(key, tips, (key1, value1) => tips);
                return res;
            }
        }

		/// <summary>
		/// Per-account, per-key cache kept apart from the wishlist tips. Nothing in this class
		/// clears it.
		/// </summary>
		public async Task<IGameStoreResponse<IEnumerable<string>>> GetRecommendedSearchTipsAsync(string key)
		{
            IEnumerable<string> tips;
            int count = 10;
            IGameStoreResponse response = await EnsureLogin();
            if (response.Status != GameStoreResponseStatuses.Success)
            {
                return response.Generic<IEnumerable<string>>();
            }
            string account = GetUserAccount();
            ConcurrentDictionary<string, IEnumerable<string>> userRecommendedSearchTips;
            if (_recommendedSearchTipsCache.TryGetValue(account, out userRecommendedSearchTips) && userRecommendedSearchTips.TryGetValue(key, out tips))
            {
                return new GameStoreResponse<IEnumerable<string>>
                {
                    Data = tips,
                    Status = GameStoreResponseStatuses.Success
                };
            }
            else
            {
                IGameStoreResponse<IEnumerable<string>> res = await _client.GetRecommendedSearchTipsAsync(key, count, account);
                if (res.Status != GameStoreResponseStatuses.Success)
                {
                    return res;
                }
                tips = res.Data ?? new string[0];
                res.Data = tips;
                if (userRecommendedSearchTips == null)
                {
                    userRecommendedSearchTips = new ConcurrentDictionary<string, IEnumerable<string>>();
                    userRecommendedSearchTips = _recommendedSearchTipsCache.AddOrUpdate(account, userRecommendedSearchTips, (user1, value1) => value1);
                }
                userRecommendedSearchTips.AddOrUpdate(key, tips, (key1, value1) => tips);
                return res;
            }
		}

		public Task<IGameStoreResponse<IEnumerable<DistributorClient>>> GetDistributorClientsAsync()
		{
			return _client.GetDistributorClientsAsync();
		}

		public async Task<IGameStoreResponse> AddGameCoverFeedbackAsync(int gameId, GameCoverQualities quality, string comment)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
            return await _client.AddGameCoverFeedbackAsync(account, gameId, quality, comment);
		}

		public async Task<IGameStoreResponse> SetGameMarkAsync(int gameId, bool isUserInteresting, bool isAreadyOwn)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
            return await _client.SetGameMarkAsync(account, gameId, isUserInteresting, isAreadyOwn);
		}

		public async Task<IGameStoreResponse<IEnumerable<Category>>> GetCategories()
		{
			return await _client.GetCategories();
		}

		/// <summary>
		/// Makes no network call. The mapping comes from the LoginResult cached at login.
		/// </summary>
		public async Task<IGameStoreResponse<IEnumerable<RegionCountryMappingItem>>> GetRegionCountryMapping()
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response.Generic<IEnumerable<RegionCountryMappingItem>>();
			}
			string account = GetUserAccount();
			return new GameStoreResponse<IEnumerable<RegionCountryMappingItem>>
			{
				Status = GameStoreResponseStatuses.Success,
				Data = _userLoginResults[account].Regions
			};
		}

        public Task<IGameStoreResponse<string>> GetUserRegionAsync(string account)
		{
			// The account is passed by the caller rather than taken from the current user, and no
			// login check is made.
			return this._mainClient.GetUserRegion(account);
		}

		/// <summary>
		/// Case-insensitive match against the supported regions from GetRegionCurrencyMapping.
		/// Returns null for an empty name or a region outside that list.
		/// </summary>
		public RegionInfo GetRegionInfo(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			// Only supported regions can match, so any other name gives null.
			return GetAllRegionInfos().FirstOrDefault((RegionInfo p) => string.Equals(name, p.TwoLetterISORegionName, StringComparison.InvariantCultureIgnoreCase));
		}

        public Task<IGameStoreResponse> SetUserRegionAsync(string account, string region)
		{
			return _mainClient.SetUserRegion(account, region);
		}

        public Task<IGameStoreResponse<bool>> IsServerPrepeared()
		{
            return this._client.IsServerPrepeared();
		}

		public async Task<IGameStoreResponse> SetUserLastLanguage(string language)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			return await _client.SetUserLastLanguage(language);
		}

        /// <summary>
        /// Region must be settled before exchange rates, because CaculateCurrentExchangeRate reads
        /// the current region to choose the server currency.
        /// </summary>
        public async Task<IGameStoreResponse> Init()
        {
            IGameStoreResponse response = await LoginAsync();
            if (response.Status != GameStoreResponseStatuses.Success)
            {
                return response;
            }
			IGameStoreResponse<UserSettings> response2 = await GetUserSettingsAsync(true);
            // A missing settings object becomes a default UserSettings, so the region and currency
            // steps still run with its values.
            UserSettings setting = response2.Data ?? new UserSettings();
            response = await InitRegion(setting.Region);
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			return await InitExchangeRates(setting.Currency);
        }

		/// <summary>
		/// Stores the cached exchange rates, picks the currency region whose ISO symbol matches the
		/// setting, and recomputes the current rate. For a symbol shared by several regions, such
		/// as EUR, the first match in GetAllRegionInfos wins. With no match or an empty setting,
		/// the earlier currency or the lazy default is kept.
		/// </summary>
		public async Task<IGameStoreResponse> InitExchangeRates(string currencySetting)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
			_exchangeRateInfos = _userLoginResults[account].ExchangeRates;
			if (!string.IsNullOrEmpty(currencySetting))
			{
				foreach (RegionInfo allRegionInfo in GetAllRegionInfos())
				{
					if (string.Equals(allRegionInfo.ISOCurrencySymbol, currencySetting, StringComparison.InvariantCultureIgnoreCase))
					{
						_currentCurrencyInfo = allRegionInfo;
						break;
					}
				}
			}
			// This sends ExchangeRateChangedMessageToken even if the rate did not change.
			SetCurrentExchangeRate(CaculateCurrentExchangeRate());
			return response;
		}

		/// <summary>
		/// Chooses the current region in this order. First the saved setting, if it is an open
		/// server region. Then the Windows location, if it is itself an open region. Then an open
		/// region whose country list contains that location. Last the main region. The field is set
		/// directly and no messages are sent, so only clients created afterwards pick up the new
		/// region URL.
		/// </summary>
		public async Task<IGameStoreResponse> InitRegion(string regionSetting)
		{
            IGameStoreResponse<IEnumerable<RegionCountryMappingItem>> response = await GetRegionCountryMapping();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
			RegionInfo userRegion = GetRegionInfo(regionSetting);
			GameStoreResponse success = new GameStoreResponse
			{
				Status = GameStoreResponseStatuses.Success
			};
			IEnumerable<RegionCountryMappingItem> mapping = response.Data;
			// The saved region and the system region can only resolve to one of these five
			// regions.
			string[] filters = new string[5] { "US", "GB", "CA", "FR", "DE" };
			IEnumerable<RegionInfo> allRegions = from p in GetAllRegionInfos()
												 where filters.Any((string x) => x == p.TwoLetterISORegionName)
												 select p;
            // Closed regions are dropped, so every later choice lands on an open server or on the
            // main region.
            mapping = from p in mapping
                      where p.ServerState != ServerStates.Close
                      select p;
			// Saved for GetRegionServerState before any early return below.
			_regionCountryMapping = new List<RegionCountryMappingItem>(mapping);
			if (mapping == null || !mapping.Any())
			{
				_currentRegionInfo = MainRegionInfo;
				return success;
			}
			// The saved region is accepted only if it is one of the five and also appears in the
			// open mapping, compared case-sensitively. This path does not write the region back to
			// the server.
			if (userRegion != null && allRegions.Any((RegionInfo p) => p.TwoLetterISORegionName == userRegion.TwoLetterISORegionName) && mapping.Any((RegionCountryMappingItem p) => string.Equals(p.TwoLetterISORegionName, userRegion.TwoLetterISORegionName)))
			{
				_currentRegionInfo = userRegion;
				return success;
			}
			// The Windows location, limited to the supported regions. It is null when the machine
			// is set elsewhere.
			RegionInfo systemRegion = GetSystemRegion();
			if (systemRegion == null)
			{
				_currentRegionInfo = MainRegionInfo;
				// This and the later branches store the chosen region on the server through the
				// main client.
				await SetUserRegionAsync(account, _currentRegionInfo.TwoLetterISORegionName);
				return success;
			}
			// Cleared so that the checks below decide the region from scratch.
			_currentRegionInfo = null;
			if (mapping.Any((RegionCountryMappingItem p) => p.TwoLetterISORegionName == systemRegion.TwoLetterISORegionName))
			{
				// Stays null if the system region is open but is not one of the five regions.
				_currentRegionInfo = allRegions.FirstOrDefault((RegionInfo p) => p.TwoLetterISORegionName == systemRegion.TwoLetterISORegionName);
			}
			if (_currentRegionInfo != null)
			{
				await SetUserRegionAsync(account, _currentRegionInfo.TwoLetterISORegionName);
				return success;
			}
			foreach (RegionCountryMappingItem item in mapping)
			{
				// Example: the system region is IT, which is not itself an open region. If an open
				// DE item lists IT among its country names, the current region becomes DE.
				if (item.TwoLetterISOCountryNames != null && item.TwoLetterISOCountryNames.Any((string p) => p == systemRegion.TwoLetterISORegionName))
				{
					_currentRegionInfo = allRegions.FirstOrDefault((RegionInfo p) => p.TwoLetterISORegionName == item.TwoLetterISORegionName);
					break;
				}
			}
			if (_currentRegionInfo == null)
			{
				_currentRegionInfo = MainRegionInfo;
			}
			await SetUserRegionAsync(account, _currentRegionInfo.TwoLetterISORegionName);
			return success;
		}

		/// <summary>
		/// Returns the state of a region from the filtered mapping. Closed entries were removed, so
		/// a listed region is never reported Close from the list. Unlisted regions give Normal for
		/// the main region and Close otherwise, which is also all this returns before InitRegion.
		/// </summary>
		public ServerStates GetRegionServerState(string twoletterISORegionName)
		{
            if (_regionCountryMapping != null)
            {
                RegionCountryMappingItem mapping = _regionCountryMapping.FirstOrDefault(p => p.TwoLetterISORegionName == twoletterISORegionName);
                if (mapping != null)
                {
                    return mapping.ServerState;
                }
            }
            if (twoletterISORegionName == MainRegionInfo.TwoLetterISORegionName)
            {
                return ServerStates.Normal;
            }
            return ServerStates.Close;
		}

		/// <summary>
		/// Clears only the current account's wishlist tips. The recommended and global tip caches
		/// are untouched, and with no current user this does nothing.
		/// </summary>
		public void ClearWishlistSearchTips()
		{
			string account = GetUserAccount();
			if (string.IsNullOrWhiteSpace(account))
			{
				return;
			}
			ConcurrentDictionary<string, IEnumerable<string>> userWishlistSearchTips;
			if (_wishlistSearchTipsCache.TryGetValue(account, out userWishlistSearchTips))
			{
				userWishlistSearchTips.Clear();
			}
		}

		public Task<IGameStoreResponse<Metacritic>> GetMetascritic(int gameId)
		{
			return _client.GetMetacritic(gameId);
		}

		/// <summary>
		/// Collapses the server response to a bool. A failed login also gives false, with no status
		/// kept.
		/// </summary>
		public async Task<bool> ImportWishlist(string platform, string openid)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return false;
			}
			string account = GetUserAccount();
			return (await _client.ImportWishlist(platform, account, openid)).Status == GameStoreResponseStatuses.Success;
		}

		public async Task<bool> SetGamePlatformSyncConfig(Ixtelin.Evnelia.Model.Settings.ThirdpartWishlistPlatforms platform, GamePlatformSyncOptions syncOption, bool isEnable)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return false;
			}
			// The enum member name is lowercased to form the platform string sent to the server.
			return (await _client.SetGamePlatformSyncConfig(platform.ToString().ToLower(), syncOption, isEnable)).Status == GameStoreResponseStatuses.Success;
		}

		public async Task<IGameStoreResponse<ImportWishlistStatus>> GetImportWishlistStatus(string platform)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				// Only the HTTP status code and status are copied from the login failure into the
				// typed response.
				return new GameStoreResponse<ImportWishlistStatus>
				{
					HttpStatusCode = response.HttpStatusCode,
					Status = response.Status
				};
			}
			string account = GetUserAccount();
			return await _client.GetImportWishlistStatus(platform, account);
		}

		public async Task<IGameStoreResponse<ImportWishlistConnectStatus>> GetImportWishlistConnectStatus()
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
                return new GameStoreResponse<Ixtelin.GameStore.Models.ImportWishlistConnectStatus>
				{
					HttpStatusCode = response.HttpStatusCode,
					Status = response.Status
				};
			}
			string account = GetUserAccount();
			return await _client.GetImportWishlistConnectStatus(account);
		}

		public async Task<IGameStoreResponse<WishlistShareInfo>> GetWishlistShareInfo()
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return new GameStoreResponse<WishlistShareInfo>
				{
					HttpStatusCode = response.HttpStatusCode,
					Status = response.Status
				};
			}
			return await this._client.GetWishlistShareInfo();
		}

		public async Task<IGameStoreResponse> DisableImportWishlist(string distributor)
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return response;
			}
			string account = GetUserAccount();
			return await _client.DisableImportWishlist(distributor, account);
		}

		public async Task<IGameStoreResponse<ImportWishlistResult>> GetImportWishlistResult()
		{
			IGameStoreResponse response = await EnsureLogin();
			if (response.Status != GameStoreResponseStatuses.Success)
			{
				return new GameStoreResponse<ImportWishlistResult>
				{
					HttpStatusCode = response.HttpStatusCode,
					Status = response.Status
				};
			}
			string account = GetUserAccount();
			return await _client.GetImportWishlistResult(account, GamePlatformSyncOptions.Wishlist);
		}

        public Task<IGameStoreResponse<IEnumerable<Coupon>>> GetGameCoupons(int gameID)
		{
			return _client.GetGameCoupons(gameID);
		}

		public Task<IGameStoreResponse<CortexDependency>> GetCortextDependency()
		{
			return _mainClient.GetCortexDependency();
		}

		public async Task<IGameStoreResponse<IEnumerable<Game>>> GetAllPromotionsAsync(PromotionFilters onlyOwned)
		{
            // Does not require a login, but the owned information is still repaired from the local
            // scan.
            IGameStoreResponse<IEnumerable<Game>> res = await _client.GetAllPromotionsAsync(onlyOwned);
            if (res.Data != null && res.Data.Count() > 0)
            {
                RepaireOwnedInformation(res.Data);
            }
            return res;
		}

		public Task<IGameStoreResponse<HumbleBundle>> GetHumbleBundle(int id)
		{
			return _client.GetHumbleBundle(id);
		}

		public async Task<IGameStoreResponse<Game>> GetGame(int id)
		{
			IGameStoreResponse<Game> res = await _client.GetGame(id);
			// Same rule as GetGameDetailAsync(int): a game the server already marks as owned is
			// left as it is.
			if (res.Data != null && !res.Data.IsUserOwned)
			{
				RepaireOwnedInformation(new Game[1] { res.Data });
			}
			return res;
		}

		public async Task<IGameStoreResponse<IEnumerable<Game>>> GetOwnedGames(int pageIndex, int pageSize)
		{
			IGameStoreResponse marshal = await EnsureLogin();
			if (marshal.Status != GameStoreResponseStatuses.Success)
			{
				return marshal.Generic<IEnumerable<Game>>();
			}
			IGameStoreResponse<IEnumerable<Game>> res = await _client.GetOwnedGames(pageIndex, pageSize);
			if (res.Data != null && res.Data.Count() > 0)
			{
				RepaireOwnedInformation(res.Data);
			}
			return res;
		}

		/// <summary>
		/// Logs in first if needed, so a heartbeat can also trigger a login.
		/// </summary>
		public async Task<IGameStoreResponse> Heartbeat()
		{
			IGameStoreResponse marshal = await EnsureLogin();
			if (marshal.Status != GameStoreResponseStatuses.Success)
			{
				return marshal;
			}
			return await _client.Heartbeat();
		}

		public async Task<IGameStoreResponse> PostStreamingUserData(StreamingActions action, string sessionID, string serviceType, string gameName, string externalDevice)
		{
			IGameStoreResponse marshal = await EnsureLogin();
			if (marshal.Status != GameStoreResponseStatuses.Success)
			{
				return marshal;
			}
			return await _client.PostStreamingUserData(action, sessionID, serviceType, gameName, externalDevice);
		}

		public async Task<IGameStoreResponse<BetaVersionInfo>> GetBetaVersionInfo()
		{
			// Goes to the main client with no login check.
			return await _mainClient.GetBetaVersionInfo();
		}

		#endregion

		#region common

		/// <summary>
		/// Marks games as owned when a locally scanned game has the same display name, compared
		/// case-insensitively. It records the platform from the scanner source and, if a deal from
		/// that platform exists, its buy URL. Games already flagged IsAlreadyOwn skip the name
		/// match but still get the URL step. The Game objects are changed in place.
		/// </summary>
		private void RepaireOwnedInformation(IEnumerable<Game> games)
		{
			// The full local scan list is fetched once per call and searched once per game, so the
			// cost grows with games times signatures.
			List<GameSignature> gameSignatureList = Singleton<Ixtelin.Evnelia.Services.Core.IxtelinGameScanner>.Instance.GetAllGames();
			foreach (Game game in games)
			{
				if (!game.IsAlreadyOwn)
				{
					foreach (GameSignature gameSignature in gameSignatureList)
					{
						if (string.Equals(gameSignature.DisplayName, game.Name, StringComparison.InvariantCultureIgnoreCase))
						{
							// Only the first signature with a matching name is used, because the
							// loop breaks after it.
							game.IsUserOwned = (game.IsAlreadyOwn = true);
							GameDistributors distributors;
							// The scanner source is converted by name into GameDistributors,
							// ignoring case. A source name with no counterpart becomes Other.
							if (Enum.TryParse(gameSignature.Source.ToString(), true, out distributors))
							{
								game.UserOwnedGamePlatform = distributors;
							}
							else
							{
								game.UserOwnedGamePlatform = GameDistributors.Other;
							}
							break;
						}
					}
				}
				// The platform must be a defined GameDistributors value and Deals must be present
				// before a buy URL is looked up.
				if (game.IsUserOwned && Enum.IsDefined(typeof(GameDistributors), game.UserOwnedGamePlatform) && game.Deals != null)
				{
                    foreach (Deal deal2 in game.Deals)
					{
						if (deal2.Distributor == game.UserOwnedGamePlatform)
						{
							// Takes the first deal from the owning platform, and OriginalString
							// keeps the URI text as it was given.
							game.UserOwnedGamePlatformUrl = deal2.BuyUri.OriginalString;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Negated whole hours of the standard offset, ignoring daylight saving and minutes.
		/// Example: UTC+8 gives -8, UTC-5 gives 5, and UTC+5:30 gives -5.
		/// </summary>
		private int GetTimezoneOffset()
		{
			return -TimeZoneInfo.Local.BaseUtcOffset.Hours;
		}

		/// <summary>
		/// Returns a plain success when IsLogin already holds. Otherwise it returns LoginAsync's
		/// response, so callers receive the real login failure status.
		/// </summary>
		private async Task<IGameStoreResponse> EnsureLogin()
		{
			if (IsLogin)
			{
				return new GameStoreResponse
				{
					Status = GameStoreResponseStatuses.Success
				};
			}
			IGameStoreResponse response = await LoginAsync();
			return response;
		}

		/// <summary>
		/// Email of the current user, or an empty string when nobody is signed in.
		/// </summary>
		private static string GetUserAccount()
		{
            Ixtelin.Storage.IxtelinUser user = GetCurrentUser();
			if (user == null)
			{
				return string.Empty;
			}
			return user.EMailAddress;
		}

        /// <summary>
        /// Read fresh on every call, so a user switch in MainStorage is seen at once by IsLogin and
        /// GetUserAccount.
        /// </summary>
        private static Ixtelin.Storage.IxtelinUser GetCurrentUser()
		{
            return Ixtelin.Emily.Common.Singleton<Ixtelin.Storage.MainStorage>.Instance.CurrentUser;
		}

		private async Task<string> GetUserNickNameAsync()
		{
			UserProfile userProfile = await _accountService.GetUserInfoAsync();
			// A null profile gives an empty nickname.
			return userProfile != null ? userProfile.Nickname : string.Empty;
		}

		/// <summary>
		/// Received by every live instance through its constructor registration, and each one
		/// rebases its region client.
		/// </summary>
		private static void SendInnerRegionChangedMessage(string url)
		{
			Messenger.Default.Send(url, InnerRegionChangedMessageToken);
		}

		private static void SendRegionChangedMessage()
		{
			Messenger.Default.Send<object>(null, RegionChangedMessageToken);
		}

		private static void SendExchangeRateChangedMessage()
		{
			Messenger.Default.Send<object>(null, ExchangeRateChangedMessageToken);
		}

		/// <summary>
		/// Every call broadcasts the exchange rate change, even if the rate is unchanged.
		/// </summary>
		private static void SetCurrentExchangeRate(double rate)
		{
			_currentExchangeRate = rate;
			SendExchangeRateChangedMessage();
		}

		private static GameStoreClient CreateCurrentRegionClient()
		{
			return CreateClient(GetCurrentRegionInfo());
		}

		/// <summary>
		/// Takes the current user's server ID, email and token as they are at creation, with null
		/// fields mapped to empty. The app version comes from the entry assembly and the API
		/// version from Settings.
		/// </summary>
		private static GameStoreClient CreateClient(RegionInfo regionInfo)
        {
			string version = Assembly.GetEntryAssembly().GetName().Version.ToString();
			Settings settings = Settings.Default;
			string baseUrl = GetServerUrl(regionInfo);
			string serverID = string.Empty;
			string emailAddress = string.Empty;
			string serverToken = string.Empty;
            Ixtelin.Storage.IxtelinUser user = Ixtelin.Emily.Common.Singleton<Ixtelin.Storage.MainStorage>.Instance.CurrentUser;
			if (user != null)
			{
				serverID = user.ServerID ?? string.Empty;
				emailAddress = user.EMailAddress ?? string.Empty;
				serverToken = user.ServerToken ?? string.Empty;
			}
			return new GameStoreClient(baseUrl, settings.GameStoreServerAPIVersion, version, emailAddress, serverToken, serverID);
		}

		/// <summary>
		/// Keeps the scheme of the configured base address and, for any region other than the main
		/// one, adds the lowercased region code and a dot before the rest. Example: region GB and a
		/// base whose host part is H give gb.H after the scheme. The main region and IP hosts stay
		/// unchanged, and a base without an https prefix comes out with http in front.
		/// </summary>
		private static string GetServerUrl(RegionInfo regionInfo)
		{
			string gameStoreServerBaseAddress = Settings.Default.GameStoreServerBaseAddress ?? string.Empty;
			string httpString = "http://";
			if (gameStoreServerBaseAddress.StartsWith("https://"))
			{
				httpString = "https://";
			}
			// Removing the scheme leaves host and path, so the region prefix attaches to the host
			// name.
			string uriString = gameStoreServerBaseAddress.Replace(httpString, string.Empty);
			if (regionInfo.TwoLetterISORegionName != MainRegionInfo.TwoLetterISORegionName && !UtilityHelper.IsIPAddressHost(gameStoreServerBaseAddress))
			{
				uriString = string.Format("{0}.{1}", regionInfo.TwoLetterISORegionName.ToLowerInvariant(), uriString);
			}
			return string.Format("{0}{1}", httpString, uriString);
		}

		/// <summary>
		/// Looks up the rate table for the current server region's currency, then the entry for the
		/// user's currency. Example: region GB gives GBP, and with user currency EUR it returns the
		/// EUR rate inside the GBP table. A missing rate list, table or entry gives 1.0.
		/// </summary>
		private static double CaculateCurrentExchangeRate()
		{
			Dictionary<string, string> mapping = GetRegionCurrencyMapping();
            RegionInfo serverRegionInfo = GetCurrentRegionInfo();
			// The current region always comes from the supported list or is the main region, so
			// this key lookup finds an entry.
			string serverCurrencyName = mapping[serverRegionInfo.TwoLetterISORegionName];
            string currentCurrencyName = GetCurrentCurrencyInfo().ISOCurrencySymbol;
			List<ExchangeRateInfo> rates = _exchangeRateInfos;
			if (rates == null)
			{
				return 1.0;
			}
            ExchangeRateInfo ER = rates.FirstOrDefault((ExchangeRateInfo p) => p.Currency == serverCurrencyName);
            if (ER == null)
            {
                return 1.0;
            }
            ExchangeRateItem item = ER.Rates.FirstOrDefault((ExchangeRateItem p) => p.Currency == currentCurrencyName);
            if (item == null)
			{
				return 1.0;
            }
			return item.Rate;
		}

		/// <summary>
		/// Switches the current region by exact two-letter name and keeps the current region when
		/// the name is unknown. It then recomputes the rate, tells the server, and broadcasts the
		/// new URL and the region change.
		/// </summary>
		public static RegionInfo SetCurrentRegionInfo(string regionName)
		{
			RegionInfo result = null;
			foreach (RegionInfo allRegionInfo in GetAllRegionInfos())
			{
				RegionInfo p = allRegionInfo;
				if (p.TwoLetterISORegionName == regionName)
				{
					result = p;
					break;
				}
			}
			if (result == null)
			{
				result = GetCurrentRegionInfo();
			}
			_currentRegionInfo = result;
            SetCurrentExchangeRate(CaculateCurrentExchangeRate());
			// The server call is not awaited, and any exception thrown while starting it is
			// ignored. The local switch has already happened by then.
			try
			{
				string account = GetUserAccount();
				CreateClient(MainRegionInfo).SetUserRegion(account, regionName);
			}
			catch
			{
			}
			// The inner message rebases every instance's region client before outside listeners
			// hear of the change.
			SendInnerRegionChangedMessage(GetServerUrl(result));
			SendRegionChangedMessage();
			return result;
		}

		public static RegionInfo GetCurrentRegionInfo()
		{
			// Falls back to the main region without storing it, so InitRegion can still decide
			// later.
			return _currentRegionInfo ?? MainRegionInfo;
		}

		/// <summary>
		/// Sets the display currency by exact ISO symbol and keeps the current one if no supported
		/// region matches. It then recomputes the rate and sends the symbol to the current region's
		/// server, with the call not awaited and exceptions ignored. No region message is sent.
		/// </summary>
		public static RegionInfo SetCurrentCurrencyInfo(string isoCurrencySymbol)
		{
			RegionInfo result = null;
			foreach (RegionInfo allRegionInfo in GetAllRegionInfos())
			{
				RegionInfo p = allRegionInfo;
				// For a shared symbol such as EUR, the first euro region in the list is chosen.
				if (p.ISOCurrencySymbol == isoCurrencySymbol)
				{
					result = p;
					break;
				}
			}
			if (result == null)
			{
				result = GetCurrentCurrencyInfo();
			}
			_currentCurrencyInfo = result;
			SetCurrentExchangeRate(CaculateCurrentExchangeRate());
			try
			{
				CreateClient(GetCurrentRegionInfo()).SetUserLastCurrency(isoCurrencySymbol ?? string.Empty);
			}
			catch
			{
			}
			return result;
		}

		public static RegionInfo GetCurrentCurrencyInfo()
		{
			// Computes the default once and caches it in the field.
			return _currentCurrencyInfo ?? (_currentCurrencyInfo = GetDefaultCurrencyInfo());
		}

		public static RegionInfo GetCurrencyInfoFromISOSymbol(string isoSymbol)
		{
			// Case-sensitive match. Returns null for a symbol no supported region uses.
			return GetAllRegionInfos().FirstOrDefault((RegionInfo p) => p.ISOCurrencySymbol == isoSymbol);
		}

		/// <summary>
		/// Reads the non-public static UserDefaultCulture property through reflection and turns its
		/// LCID into a region. It then keeps that region only if it is supported. Example: a de-DE
		/// user culture gives DE, whose currency is EUR. Any exception, or an unsupported region,
		/// falls back to MainCurrencyInfo.
		/// </summary>
		private static RegionInfo GetDefaultCurrencyInfo()
		{
			RegionInfo userCurrencyInfo;
			try
			{
				CultureInfo cultureInfo = (CultureInfo)typeof(CultureInfo).GetProperty("UserDefaultCulture", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				userCurrencyInfo = new RegionInfo(cultureInfo.LCID);
			}
			catch (Exception ex)
			{
                UtilityHelper.PrintLog(string.Format("[GameStoreClientEx] [GetDefaultCurrencyInfo] get userCurrencyInfo failed.\r\n{0}", ex));
				return MainCurrencyInfo;
			}
			return (from p in GetAllRegionInfos()
					where p.TwoLetterISORegionName == userCurrencyInfo.TwoLetterISORegionName
					select p).FirstOrDefault() ?? MainCurrencyInfo;
		}

		public static List<RegionInfo> GetAllRegionInfos()
		{
			// Built on first use and returned by reference afterwards, so all callers share the
			// same list.
			if (_allRegionInfos == null)
			{
				Dictionary<string, string> mapping = GetRegionCurrencyMapping();
				List<RegionInfo> result = new List<RegionInfo>();
				foreach (string key in mapping.Keys)
				{
					result.Add(new RegionInfo(key));
				}
				_allRegionInfos = result;
			}
			return _allRegionInfos;
		}

		/// <summary>
		/// Builds a new dictionary on each call. Its keys define the supported regions, and several
		/// regions share EUR.
		/// </summary>
		public static Dictionary<string, string> GetRegionCurrencyMapping()
		{
			return new Dictionary<string, string>
			{
				{ "US", "USD" },
				{ "CA", "CAD" },
				{ "GB", "GBP" },
				{ "RU", "RUB" },
				{ "FR", "EUR" },
				{ "DE", "EUR" },
				{ "IT", "EUR" },
				{ "NO", "NOK" },
				{ "ES", "EUR" },
				{ "BR", "BRL" },
				{ "AU", "AUD" },
				{ "CN", "CNY" },
				{ "JP", "JPY" }
			};
		}

		/// <summary>
		/// Matches the Windows geo ID against each supported region's GeoId. Returns null when the
		/// machine location is not among them.
		/// </summary>
		private static RegionInfo GetSystemRegion()
		{
			List<RegionInfo> regionInfos = GetAllRegionInfos();
			int geoId = GetUserGeoID();
			return regionInfos.FirstOrDefault((RegionInfo p) => p.GeoId == geoId);
		}

		private static int GetUserGeoID()
		{
			// Passes a fixed geo class to the native call.
			return GetUserGeoID(16);
		}

		#endregion

		/// <summary>
		/// Keyed by user email. Only true is ever stored, by LoginAsync.
		/// </summary>
		private static ConcurrentDictionary<string, bool> _loginStatusesRecorder = new ConcurrentDictionary<string, bool>();

		/// <summary>
		/// LoginResult per email, used as the source of settings, region mapping and exchange
		/// rates. GetUserSettingsAsync updates its Setting.
		/// </summary>
		private static ConcurrentDictionary<string, LoginResult> _userLoginResults = new ConcurrentDictionary<string, LoginResult>();

		/// <summary>
		/// Search key to tips, shared by all users.
		/// </summary>
		private static ConcurrentDictionary<string, IEnumerable<string>> _searchTipsCache = new ConcurrentDictionary<string, IEnumerable<string>>();

		/// <summary>
		/// Account, then search key, then wishlist tips.
		/// </summary>
		private static ConcurrentDictionary<string, ConcurrentDictionary<string, IEnumerable<string>>> _wishlistSearchTipsCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, IEnumerable<string>>>();

		/// <summary>
		/// Account, then search key, then recommended tips, kept apart from the wishlist cache.
		/// </summary>
		private static ConcurrentDictionary<string, ConcurrentDictionary<string, IEnumerable<string>>> _recommendedSearchTipsCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, IEnumerable<string>>>();

		/// <summary>
		/// Backing field for CurrentExchangeRate. It is written only by SetCurrentExchangeRate.
		/// </summary>
		private static double _currentExchangeRate = 1.0;

		/// <summary>
		/// Fallback region, and the only region whose server URL gets no prefix.
		/// </summary>
		private static readonly RegionInfo MainRegionInfo = new RegionInfo("US");

		/// <summary>
		/// Currency fallback when the user default culture cannot be read or is not supported.
		/// </summary>
		private static readonly RegionInfo MainCurrencyInfo = new RegionInfo("US");
    }
}
