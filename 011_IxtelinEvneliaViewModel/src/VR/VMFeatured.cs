/*
 * Backs a featured-products page with four product groups, a search box and a tip shown when the
 * user has no devices. The constructor creates the four ProductGroupSource instances, subscribes
 * to their property changes and starts each one loading; every Status change re-raises
 * LoadingStatus, which folds the four sources into one page-level state. Commands navigate through
 * NavigationCommands.GoToPage with the view handed in by ViewLoad as the target, so navigation
 * only happens between ViewLoad and ViewUnload. The detail and search commands also report the
 * action to a detect module, and any failure there is logged without affecting navigation.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.VR;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class VMFeatured : BaseViewModel
    {
        /// <summary>
        /// Target element for GoToPage; set by ViewLoad and cleared by ViewUnload, and every
        /// navigating command skips navigation while it is null.
        /// </summary>
        private FrameworkElement _view;

        #region SpellingSuggestionSource

        public const string SpellingSuggestionSourcePropertyName = "SpellingSuggestionSource";
        private ProductSpellingSuggestionSource _spellingSuggestionSource;

        /// <summary>
        /// Created once in the constructor; the setter only replaces it and raises change
        /// notification.
        /// </summary>
        public ProductSpellingSuggestionSource SpellingSuggestionSource
        {
            get
            {
                return _spellingSuggestionSource;
            }
            set
            {
                // The same pattern guards every setter below: an equal value returns before
                // PropertyChanged is raised, so bindings get no redundant notifications.
                if (_spellingSuggestionSource == value)
                    return;
                _spellingSuggestionSource = value;
                RaisePropertyChanged(SpellingSuggestionSourcePropertyName);
            }
        }

        #endregion // SpellingSuggestionSource

        #region SearchKey
        public const string SearchKeyPropertyName = "SearchKey";
        private string _searchKey;

        /// <summary>
        /// Bound text of the search box; Search passes it to navigation unchanged, so a null or
        /// empty key still navigates.
        /// </summary>
        public string SearchKey
        {
            get
            {
                return _searchKey;
            }
            set
            {
                if (_searchKey == value)
                    return;
                _searchKey = value;
                RaisePropertyChanged(SearchKeyPropertyName);
            }
        }
        #endregion // SearchKey

        #region EditorPicks
        public const string EditorPicksPropertyName = "EditorPicks";
        private ProductGroupSource _editorPicks;

        /// <summary>
        /// The four group sources are built in the constructor, which hooks only those instances
        /// for Status changes; a source assigned later through one of these setters does not feed
        /// LoadingStatus.
        /// </summary>
        public ProductGroupSource EditorPicks
        {
            get
            {
                return _editorPicks;
            }
            set
            {
                if (_editorPicks == value)
                    return;
                _editorPicks = value;
                RaisePropertyChanged(EditorPicksPropertyName);
            }
        }
        #endregion // EditorPicks

        #region NewAndNoteworthy
        public const string NewAndNoteworthyPropertyName = "NewAndNoteworthy";
        private ProductGroupSource _newAndNoteworthy;

        public ProductGroupSource NewAndNoteworthy
        {
            get
            {
                return _newAndNoteworthy;
            }
            set
            {
                if (_newAndNoteworthy == value)
                    return;
                _newAndNoteworthy = value;
                RaisePropertyChanged(NewAndNoteworthyPropertyName);
            }
        }
        #endregion // NewAndNoteworthy

        #region Popular
        public const string PopularPropertyName = "Popular";
        private ProductGroupSource _popular;

        public ProductGroupSource Popular
        {
            get
            {
                return _popular;
            }
            set
            {
                if (_popular == value)
                    return;
                _popular = value;
                RaisePropertyChanged(PopularPropertyName);
            }
        }
        #endregion // Popular

        #region Upcoming
        public const string UpcomingPropertyName = "Upcoming";
        private ProductGroupSource _upcoming;

        public ProductGroupSource Upcoming
        {
            get
            {
                return _upcoming;
            }
            set
            {
                if (_upcoming == value)
                    return;
                _upcoming = value;
                RaisePropertyChanged(UpcomingPropertyName);
            }
        }
        #endregion // Upcoming

        #region IsNoDevices
        public const string IsNoDevicesPropertyName = "IsNoDevices";
        private bool _isNoDevices;

        /// <summary>
        /// True shows the no-devices tip; InitNoDevicesTip sets it after the config loads, and
        /// CloseNoDevicesTip clears it.
        /// </summary>
        public bool IsNoDevices
        {
            get
            {
                return _isNoDevices;
            }
            set
            {
                if (_isNoDevices == value)
                    return;
                _isNoDevices = value;
                RaisePropertyChanged(IsNoDevicesPropertyName);
            }
        }
        #endregion // IsNoDevices

        #region LoadingStatus
        public const string LoadingStatusPropertyName = "LoadingStatus";

        /// <summary>
        /// Has no backing field or setter: it is recomputed on every read, and its change is
        /// announced by the four *_PropertyChanged handlers whenever a source's Status changes. It
        /// dereferences all four sources, so they must be non-null when it is read.
        /// </summary>
        public LoadingItemsStatuses LoadingStatus
        {
            get
            {
                // No group has items yet, so the page is either still in its first load or has
                // finished with nothing to show.
                if (!_editorPicks.HasItems && !_newAndNoteworthy.HasItems && !_popular.HasItems && !_upcoming.HasItems)
                {
                    // Any busy source means the first load is still running; for example, three
                    // sources Idle and Upcoming still loading gives LoadingFromStart.
                    if (_editorPicks.Status != IncrementalLoadingStatuses.Idle ||
                        _newAndNoteworthy.Status != IncrementalLoadingStatuses.Idle ||
                        _popular.Status != IncrementalLoadingStatuses.Idle ||
                        _upcoming.Status != IncrementalLoadingStatuses.Idle)
                        return LoadingItemsStatuses.LoadingFromStart;
                    // All four are idle and empty: if none loaded successfully, the whole first
                    // load failed, while a single success makes the result NoItems instead.
                    if (!_editorPicks.IsLoadSuccess && !_newAndNoteworthy.IsLoadSuccess && !_popular.IsLoadSuccess &&
                        !_upcoming.IsLoadSuccess)
                        return LoadingItemsStatuses.FailedFromStart;
                    return LoadingItemsStatuses.NoItems;
                }
                else
                {
                    // At least one group has items, so any busy source means more items are being
                    // fetched on top of visible content.
                    if (_editorPicks.Status != IncrementalLoadingStatuses.Idle ||
                        _newAndNoteworthy.Status != IncrementalLoadingStatuses.Idle ||
                        _popular.Status != IncrementalLoadingStatuses.Idle ||
                        _upcoming.Status != IncrementalLoadingStatuses.Idle)
                        return LoadingItemsStatuses.LoadingMore;
                    // Content is shown and every source is Idle.
                    return LoadingItemsStatuses.Idle;
                }
            }
        }
        #endregion // LoadingStatus

        #region Commands

        #region ShowProductDetailPageCommand

        private RelayCommand<Product> _showProductDetailPageCommand;

        /// <summary>
        /// Gets the ShowProductDetailPageCommand.
        /// </summary>
        public ICommand ShowProductDetailPageCommand
        {
            get
            {
                // Created on first read and then reused, so bindings always get the same command;
                // CanShowProductDetailPage keeps it disabled for a null product.
                return _showProductDetailPageCommand
                    ?? (_showProductDetailPageCommand = new RelayCommand<Product>(
                                          ShowProductDetailPage, CanShowProductDetailPage));
            }
        }

        /// <summary>
        /// Method to invoke when the ShowProductDetailPageCommand command is executed.
        /// </summary>
        public void ShowProductDetailPage(Product product)
        {
            // When ShowOfflineMessage returns true, the command stops before navigating or
            // reporting anything.
            if (VRViewModelHelper.ShowOfflineMessage())
                return;

            // Navigation happens before the report below, so a failure while reporting never
            // blocks opening the details page.
            if (_view != null)
                NavigationCommands.GoToPage.Execute(new VMProductDetails(product), _view);

            try
            {
                // Reporting is best effort: a missing module or a null product skips it, and any
                // exception is only logged.
                var detectModule = DCSService.GetDetectModule<IVRDetectModule>();
                if (detectModule != null && product != null)
                    detectModule.VRGoToDetail(product);

            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] VMFeatured ShowProductDetailPage collect bigdata failed.\r\n{0}", ex));
            }
        }

        /// <summary>
        /// Method to check whether the ShowProductDetailPageCommand command can be executed.
        /// </summary>
        public bool CanShowProductDetailPage(Product product)
        {
            return product != null;
        }

        #endregion // ShowProductDetailPageCommand

        #region ShowMoreCommand

        private RelayCommand<ProductGroups> _showMoreCommand;

        /// <summary>
        /// Gets the ShowMoreCommand.
        /// </summary>
        public ICommand ShowMoreCommand
        {
            get
            {
                return _showMoreCommand
                    ?? (_showMoreCommand = new RelayCommand<ProductGroups>(
                                          ShowMore));
            }
        }

        /// <summary>
        /// ShowMoreCommand has no CanExecute, so it is always enabled; the group parameter goes
        /// straight to the new VMFeaturedMore.
        /// </summary>
        private void ShowMore(ProductGroups group)
        {
            if (VRViewModelHelper.ShowOfflineMessage())
                return;

            if (_view != null)
                NavigationCommands.GoToPage.Execute(new VMFeaturedMore(group), _view);
        }

        #endregion // ShowMoreCommand

        #region SearchCommand
        private RelayCommand _searchCommand;

        /// <summary>
        /// Gets the SearchCommand.
        /// </summary>
        public RelayCommand SearchCommand
        {
            get
            {
                return _searchCommand
                    ?? (_searchCommand = new RelayCommand(
                                          Search, CanSearch));
            }
        }

        /// <summary>
        /// Method to invoke when the SearchCommand command is executed.
        /// </summary>
        private void Search()
        {
            if (VRViewModelHelper.ShowOfflineMessage())
                return;

            // The navigation argument carries the AllVR navigation type together with the current
            // key, so the target page receives both.
            var navigationArgs = new VMFFrameNavigationArgs(VRNavigationType.AllVR, _searchKey);
            if(_view != null)
                NavigationCommands.GoToPage.Execute(navigationArgs, _view);

            try
            {
                var detectModule = DCSService.GetDetectModule<IVRDetectModule>();
                // Only a non-empty key is reported, while the navigation above still happens for
                // an empty one.
                if (detectModule != null && !string.IsNullOrEmpty(_searchKey))
                    detectModule.Search(_searchKey);

            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VR] VMFeatured Search collect bigdata failed.\r\n{0}", ex));
            }
        }

        /// <summary>
        /// Method to check whether the SearchCommand is executed.
        /// </summary>
        private bool CanSearch()
        {
            // Always true, so SearchCommand never disables itself.
            return true;
        }
        #endregion // SearchCommand

        #region GoToMyDevicesPageCommand
        private RelayCommand _goToMyDevicesPageCommand;

        /// <summary>
        /// Gets the GoToMyDevicesPageCommand.
        /// </summary>
        public ICommand GoToMyDevicesPageCommand
        {
            get
            {
                return _goToMyDevicesPageCommand
                    ?? (_goToMyDevicesPageCommand = new RelayCommand(
                                          GoToMyDevicesPage));
            }
        }

        /// <summary>
        /// Method to invoke when the GoToMyDevicesPageCommand command is executed.
        /// </summary>
        private void GoToMyDevicesPage()
        {
            if (VRViewModelHelper.ShowOfflineMessage())
                return;

            // Unlike the other commands, this passes the VRNavigationType value itself instead of
            // a view model or navigation args.
            if (_view != null)
                NavigationCommands.GoToPage.Execute(VRNavigationType.MyDevices, _view);
        }
        #endregion // GoToMyDevicesPageCommand
        
        #region CloseNoDevicesTipCommand
        private RelayCommand _closeNoDevicesTipCommand;

        /// <summary>
        /// Gets the CloseNoDevicesTipCommand.
        /// </summary>
        public ICommand CloseNoDevicesTipCommand
        {
            get
            {
                return _closeNoDevicesTipCommand
                    ?? (_closeNoDevicesTipCommand = new RelayCommand(
                                          CloseNoDevicesTip));
            }
        }

        /// <summary>
        /// Method to invoke when the CloseNoDevicesTipCommand command is executed.
        /// </summary>
        private async void CloseNoDevicesTip()
        {
            // Hidden first so the tip disappears at once, even if saving the preference below
            // fails.
            IsNoDevices = false;

            // Persists the opt-out so InitNoDevicesTip keeps the tip hidden for later instances;
            // any error while reading or writing the config is swallowed, and the tip is then
            // hidden only for this instance.
            try
            {
                var config = await VRConfig.GetConfigAsync();
                config.IsOmitNoDevicesTip = true;
                await VRConfig.UpdateConfigAsync(config);
            }
            catch
            {}
        }
        #endregion // CloseNoDevicesTipCommand
        #endregion // Commands

        #region Constructors
        /// <summary>
        /// Each source follows the same order (create, subscribe, then ReadyToLoading), so any
        /// Status change raised once loading starts already reaches the handler.
        /// </summary>
        public VMFeatured()
        {
            _spellingSuggestionSource = new ProductSpellingSuggestionSource();

            _editorPicks = new ProductGroupSource(ProductGroups.EditorPicks);
            // PropertyChangedEventManager subscribes weakly, so the sources do not keep this view
            // model alive; string.Empty asks for every property change, which the handler filters
            // down to Status.
            PropertyChangedEventManager.AddHandler(_editorPicks, EditorPicks_PropertyChanged, string.Empty);
            _editorPicks.ReadyToLoading();

            _newAndNoteworthy = new ProductGroupSource(ProductGroups.NewAndNoteworthy);
            PropertyChangedEventManager.AddHandler(_newAndNoteworthy, NewAndNoteworthy_PropertyChanged, string.Empty);
            _newAndNoteworthy.ReadyToLoading();

            _popular = new ProductGroupSource(ProductGroups.Popular);
            PropertyChangedEventManager.AddHandler(_popular, Popular_PropertyChanged, string.Empty);
            _popular.ReadyToLoading();

            _upcoming = new ProductGroupSource(ProductGroups.Upcoming);
            PropertyChangedEventManager.AddHandler(_upcoming, Upcoming_PropertyChanged, string.Empty);
            _upcoming.ReadyToLoading();

            // Runs asynchronously and is not awaited, so IsNoDevices may still be false when the
            // constructor returns and change later.
            InitNoDevicesTip();
        }

        /// <summary>
        /// All four handlers do the same thing: only a Status change re-raises LoadingStatus, and a
        /// change to HasItems or IsLoadSuccess alone does not.
        /// </summary>
        private void Upcoming_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Status")
                RaisePropertyChanged(LoadingStatusPropertyName);
        }

        private void Popular_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Status")
                RaisePropertyChanged(LoadingStatusPropertyName);
        }

        private void NewAndNoteworthy_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Status")
                RaisePropertyChanged(LoadingStatusPropertyName);
        }

        private void EditorPicks_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Status")
                RaisePropertyChanged(LoadingStatusPropertyName);
        }
        #endregion // Constructors

        #region view event
        /// <summary>
        /// Called by the view once loaded, which enables navigation through it.
        /// </summary>
        public void ViewLoad(FrameworkElement view)
        {
            _view = view;
        }

        /// <summary>
        /// Dropping the reference stops the commands from navigating through a view that is no
        /// longer shown.
        /// </summary>
        public void ViewUnload()
        {
            _view = null;
        }
        #endregion

        #region Private
        /// <summary>
        /// The tip shows only when the saved config has not opted out and VRService reports no user
        /// devices; for example, an opted-out config with zero devices still gives false.
        /// </summary>
        private async void InitNoDevicesTip()
        {
            var config = await VRConfig.GetConfigAsync();
            if (config.IsOmitNoDevicesTip)
                IsNoDevices = false;
            else
                IsNoDevices = !VRService.Default.UserDevices.Any();
        }
        #endregion // Private
    }
}
