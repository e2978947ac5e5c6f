/*
 * Backs the store's latest page. ViewLoaded builds the rows once from the store's categories: the
 * first visible category becomes the deals-of-the-day row, followed by a recommended row. Later
 * calls only refresh ViewState and start the header timer. That thread-pool timer fires every
 * CenterGameCheckIntervalMs and moves the deals-of-the-day header to its next game on the UI
 * dispatcher; ViewUnloaded, Cleanup and a region change stop it. Language messages make each row
 * refresh its texts, and the region-change message clears everything so the next ViewLoaded loads
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// The store's latest-deals page (LatestView): a row per category of the store, the first one the deals of the day
    /// with the featured games and the ads, then the games recommended for the user. The deals of the day show one
    /// game in the centre of the header, which changes every few seconds while the page is shown.
    /// </summary>
    public class VMLatest : SlideBaseViewModel
    {
        public const int CenterGameCheckIntervalMs = 8000;

        private readonly IGameStoreClientEx _client;
        private List<Category> _categories = new List<Category>();
        private ObservableCollection<VMLatestGameGroup> _groups;
        private LatestViewStates _viewState = LatestViewStates.Init;
        private bool _isLoadingCategories;
        private Timer _centerGameTimer;
        /// <summary>
        /// -1 so the first UpdateCenterGame picks index 0.
        /// </summary>
        private int _centerGameIndex = -1;

        public VMLatest(IGameStoreClientEx client)
        {
            _client = client;
            Index = 0;
            Messenger.Default.Register<NotificationMessage<LanguageType>>(this, msg => RefreshLanguage());
            // The region-change message is received under this token and resets the page.
            Messenger.Default.Register<object>(this, "GameStoreClientExRegionChanged", msg => Reset());
        }

        public IEnumerable<Category> Categories
        {
            get { return _categories; }
        }

        public ObservableCollection<VMLatestGameGroup> Groups
        {
            get { return _groups; }
            private set
            {
                _groups = value;
                RaisePropertyChanged("Groups");
                // DealsOfTheDay is derived from the groups, so its change is announced together
                // with theirs.
                RaisePropertyChanged("DealsOfTheDay");
            }
        }

        public DealsOfTheDayGroup DealsOfTheDay
        {
            get { return _groups == null ? null : _groups.OfType<DealsOfTheDayGroup>().FirstOrDefault(); }
        }

        public LatestViewStates ViewState
        {
            get { return _viewState; }
            private set
            {
                // Setting the same value raises nothing.
                if (_viewState == value)
                    return;
                _viewState = value;
                RaisePropertyChanged("ViewState");
            }
        }

        public async void ViewLoaded()
        {
            // Rows are already built: only the state is refreshed and the header rotation
            // restarted.
            if (_groups != null)
            {
                RefreshStatus();
                StartCenterGameCheckTimer();
                return;
            }

            // A second call while the categories are loading does nothing.
            if (_isLoadingCategories)
                return;

            _isLoadingCategories = true;
            ViewState = LatestViewStates.Loading;
            try
            {
                IGameStoreResponse<IEnumerable<Category>> response = await _client.GetCategories();
                // A true result from HandleResponse is treated as a failure.
                if (GameStoreController.HandleResponse(response, "GetCategories failed", false))
                {
                    ViewState = LatestViewStates.InitFailed;
                    return;
                }

                // A null list becomes empty, which gives no rows, and RefreshStatus then reports
                // LoadingCompleted.
                _categories = (response.Data ?? Enumerable.Empty<Category>()).ToList();
                var groups = new ObservableCollection<VMLatestGameGroup>();
                List<Category> visible = _categories.Where(p => p.IsVisible).ToList();
                for (int i = 0; i < visible.Count; i++)
                {
                    // Example: visible categories A, B and C give the rows deals of the day (A),
                    // recommended, B, C. The recommended row uses ID -1 rather than a store
                    // category and takes its title from the resources or an English fallback.
                    groups.Add(i == 0 ? new DealsOfTheDayGroup(this, visible[i]) : new VMLatestGameGroup(this, visible[i]));
                    if (i == 0)
                        groups.Add(new RecommendedForYouGroup(this, new Category
                        {
                            ID = -1,
                            Name = "RecommendedForYou",
                            Title = UtilityHelper.GetStringResources("GameStore_RecommendedForYou") ?? "Recommended for you"
                        }));
                }
                Groups = groups;
                RefreshStatus();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMLatest] load categories failed.\r\n{0}", ex));
                ViewState = LatestViewStates.InitFailed;
            }
            finally
            {
                // In finally so a failed load can be retried by the next ViewLoaded.
                _isLoadingCategories = false;
            }
        }

        public void ViewUnloaded()
        {
            StopCenterGameCheckTimer();
        }

        /// <summary>Loading while any row, the featured games or the ads load; completed when all are in.</summary>
        public void RefreshStatus()
        {
            ObservableCollection<VMLatestGameGroup> groups = _groups;
            if (groups == null)
                return;

            DealsOfTheDayGroup dealsOfTheDay = DealsOfTheDay;
            // Loading while any row's games are initializing or reloading from the start, or while
            // the deals row is fetching ads or featured games.
            bool isLoading = groups.Any(p => p.Games != null
                    && (p.Games.Status == IncrementalLoadingStatuses.Initializing || p.Games.Status == IncrementalLoadingStatuses.LoadingFromStart))
                || (dealsOfTheDay != null && (dealsOfTheDay.IsLoadingAds || dealsOfTheDay.IsLoadingFeatureGames));
            ViewState = isLoading ? LatestViewStates.Loading : LatestViewStates.LoadingCompleted;
        }

        /// <summary>Puts the next game of the deals of the day in the centre of the header; true when it changed.</summary>
        public bool UpdateCenterGame()
        {
            DealsOfTheDayGroup dealsOfTheDay = DealsOfTheDay;
            if (dealsOfTheDay == null || dealsOfTheDay.Games == null || dealsOfTheDay.Games.Count == 0)
                return false;

            int count = dealsOfTheDay.Games.Count;
            // Example: with 3 games and index 2, (2 + 1) % 3 = 0 wraps back to the first game.
            // When the game at the new index is already in the centre, nothing changes and false
            // is returned.
            _centerGameIndex = (_centerGameIndex + 1) % count;
            GameThumbnailViewModel game = dealsOfTheDay.Games.ElementAt(_centerGameIndex);
            if (ReferenceEquals(dealsOfTheDay.Game, game))
                return false;

            dealsOfTheDay.Game = game;
            return true;
        }

        public void StartCenterGameCheckTimer()
        {
            // Only one timer runs at a time.
            if (_centerGameTimer != null)
                return;

            // The first tick comes after one full interval, then one every 8000 ms.
            _centerGameTimer = new Timer(OnCenterGameTimer, null, CenterGameCheckIntervalMs, CenterGameCheckIntervalMs);
        }

        public void StopCenterGameCheckTimer()
        {
            Timer timer = _centerGameTimer;
            // The field is cleared before disposing, so a Start after a Stop creates a new timer.
            _centerGameTimer = null;
            if (timer != null)
                timer.Dispose();
        }

        public override void Cleanup()
        {
            StopCenterGameCheckTimer();
            base.Cleanup();
        }

        private void OnCenterGameTimer(object state)
        {
            // Timer callbacks run on the thread pool, so the bound header game is changed through
            // the UI dispatcher when there is one, and directly otherwise.
            if (DispatcherHelper.UIDispatcher == null)
                UpdateCenterGame();
            else
                DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() => UpdateCenterGame()));
        }

        private void RefreshLanguage()
        {
            ObservableCollection<VMLatestGameGroup> groups = _groups;
            if (groups == null)
                return;
            foreach (VMLatestGameGroup group in groups)
                group.RefreshLanguage();
        }

        /// <summary>Another region has other categories and games: the page loads again when next shown.</summary>
        private void Reset()
        {
            StopCenterGameCheckTimer();
            // Back to -1 so the rotation restarts from the first game.
            _centerGameIndex = -1;
            _categories = new List<Category>();
            // Null groups make the next ViewLoaded load the categories again.
            Groups = null;
            ViewState = LatestViewStates.Init;
        }
    }
}
