/*
 * An items control whose ClickListItem containers report clicks back to it; it then runs
 * ItemCommand with the clicked data item. When ItemsSource implements IIncrementalLoadingSource,
 * the list also pages in more items. Three things can trigger loading: a call to
 * NotifyLoadMoreItems, a change of ItemsSource, and the source's Status returning to Idle. Each
 * trigger queues LoadMoreItemsBase on the dispatcher, which fetches FetchSize items only if more
 * items are needed, no fetch is already running and the source still has items. The phase of
 * loading is published through the read-only LoadingStatus. The busy flag, the need flag and
 * LoadingStatus are the shared state that keeps fetches from overlapping.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Represents a control that displays a list of <see cref="ClickListItem"/> controls, and has incremental loading capability.
    /// </summary>
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(ClickListItem))]
    public class ClickList : ItemsControl, IIncrementalLoadingCaller
    {
        /// <summary>
        /// Identifies the ItemCommand dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemCommandProperty = DependencyProperty.Register("ItemCommand", typeof(ICommand), typeof(ClickList), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the LoadingThreshold dependency property.
        /// </summary>
        public static readonly DependencyProperty LoadingThresholdProperty = DependencyProperty.Register("LoadingThreshold", typeof(int), typeof(ClickList), new PropertyMetadata(3));

        /// <summary>
        /// Identifies the FetchSize dependency property.
        /// </summary>
        public static readonly DependencyProperty FetchSizeProperty = DependencyProperty.Register("FetchSize", typeof(int), typeof(ClickList), new PropertyMetadata(10));

        /// <summary>
        /// Private key, so only this control can change LoadingStatus; it starts out as Idle.
        /// </summary>
        private static readonly DependencyPropertyKey LoadingStatusPropertyKey = DependencyProperty.RegisterReadOnly("LoadingStatus", typeof(LoadingItemsStatuses), typeof(ClickList), new PropertyMetadata(LoadingItemsStatuses.Idle));

        /// <summary>
        /// Identifies the LoadingStatus dependency property.
        /// </summary>
        public static readonly DependencyProperty LoadingStatusProperty = LoadingStatusPropertyKey.DependencyProperty;

        /// <summary>
        /// Non-null only when ItemsSource implements IIncrementalLoadingSource; while it is null,
        /// no loading ever starts.
        /// </summary>
        private IIncrementalLoadingSource _incrementalLoadingSource;

        /// <summary>
        /// Holds the last value passed to NotifyLoadMoreItems and starts out false. Until someone
        /// reports true, changing ItemsSource or a source going Idle loads nothing.
        /// </summary>
        private bool _needMoreItems;
        /// <summary>
        /// True from the start of a fetch until it completes. If the fetch ends in a reset, it
        /// stays true until the source reports Reseted.
        /// </summary>
        private bool _loadMoreItemsBusy;

        /// <summary>
        /// Gets or sets the command used to item clicked.
        /// </summary>
        /// <value>The command used to property clicked.</value>
        public ICommand ItemCommand
        {
            get { return (ICommand)GetValue(ItemCommandProperty); }
            set { SetValue(ItemCommandProperty, value); }
        }

        private void NotifyItemCommand(object item)
        {
            ICommand command = ItemCommand;
            // The same item is passed to CanExecute and Execute; if there is no command, or
            // CanExecute returns false, the click does nothing.
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }

        /// <summary>
        /// Gets or sets the number of items before load more items.
        /// </summary>
        /// <value>The number of items before load more items.</value>
        public int LoadingThreshold
        {
            get { return (int)GetValue(LoadingThresholdProperty); }
            set { SetValue(LoadingThresholdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of items to fetch each time.
        /// </summary>
        /// <value>The number of items to fetch each time.</value>
        public int FetchSize
        {
            get { return (int)GetValue(FetchSizeProperty); }
            set { SetValue(FetchSizeProperty, value); }
        }

        /// <summary>
        /// Gets the loading status.
        /// </summary>
        /// <value>The loading status.</value>
        public LoadingItemsStatuses LoadingStatus
        {
            get { return (LoadingItemsStatuses)GetValue(LoadingStatusProperty); }
            private set { SetValue(LoadingStatusPropertyKey, value); }
        }

        static ClickList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ClickList), new FrameworkPropertyMetadata(typeof(ClickList)));
        }

        /// <summary>
        /// Notifies that a <see cref="ClickListItem"/> is clicked.
        /// </summary>
        /// <param name="container">The container.</param>
        public void NotifyItemClick(ClickListItem container)
        {
            // Turns the container back into its data item, so the command receives the model
            // rather than the ClickListItem.
            object item = ItemContainerGenerator.ItemFromContainer(container);
            NotifyItemCommand(item);
        }

        /// <summary>
        /// Notifies that whether need load more items.
        /// </summary>
        /// <param name="needMoreItems">If set to <c>true</c> need load more items.</param>
        public void NotifyLoadMoreItems(bool needMoreItems)
        {
            // The flag is kept after this call, so while it stays true, each later Idle status
            // from the source queues a further fetch without another notification.
            _needMoreItems = needMoreItems;

            LoadMoreItems();
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            if (oldValue is INotifyPropertyChanged)
            {
                // The weak event manager keeps the list from holding a strong reference to a
                // source it no longer shows. The empty property name matches every property
                // change, the same way the handler was added.
                PropertyChangedEventManager.RemoveHandler((INotifyPropertyChanged)oldValue, ItemsSource_PropertyChanged, String.Empty);
            }

            // A source that does not implement the interface sets this to null, which stops
            // loading for it.
            _incrementalLoadingSource = newValue as IIncrementalLoadingSource;

            if (newValue is INotifyPropertyChanged)
            {
                PropertyChangedEventManager.AddHandler((INotifyPropertyChanged)newValue, ItemsSource_PropertyChanged, String.Empty);
            }

            if (LoadingStatus == LoadingItemsStatuses.NoItems || LoadingStatus == LoadingItemsStatuses.FailedFromStart)
            {
                LoadingStatus = LoadingItemsStatuses.Idle;
            }

            LoadMoreItems();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ClickListItem(this);
        }

        private void ItemsSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_incrementalLoadingSource == null)
            {
                return;
            }

            // The expression yields the name "Status", so only changes to the source's Status
            // property are acted on.
            if (e.PropertyName == GetPropertyName(() => _incrementalLoadingSource.Status))
            {
                if (_incrementalLoadingSource.Status == IncrementalLoadingStatuses.Idle)
                {
                    // Idle means the source has finished a fetch; another fetch is queued in case
                    // the list still needs more items.
                    LoadMoreItems();
                }
                else if (_incrementalLoadingSource.Status == IncrementalLoadingStatuses.Initializing)
                {
                    // A fetch that ended in a reset skips its own cleanup, so the busy flag and
                    // LoadingStatus are restored here. This path, like a change of ItemsSource,
                    // also moves the status away from NoItems or FailedFromStart.
                    _loadMoreItemsBusy = false;
                    LoadingStatus = LoadingItemsStatuses.Idle;
                }
            }
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">The expression cannot be null.</exception>
        /// <exception cref="System.ArgumentException">
        /// Invalid argument
        /// or
        /// Argument is not a property
        /// </exception>
        protected string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            // For () => _incrementalLoadingSource.Status, the body is a MemberExpression whose
            // Member is the Status PropertyInfo, so the result is "Status". A field access passes
            // this check but fails the PropertyInfo check, and a method call fails here.
            MemberExpression body = propertyExpression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("Invalid argument", "propertyExpression");
            }

            PropertyInfo property = body.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("Argument is not a property", "propertyExpression");
            }

            return property.Name;
        }

        private void LoadMoreItems()
        {
            // Each trigger queues one call on the UI dispatcher, so all the loading state is
            // touched only on that thread. When several triggers arrive together, the busy flag
            // lets only the first of them start a fetch.
            Dispatcher.BeginInvoke(new Action(LoadMoreItemsBase));
        }

        /// <summary>
        /// Runs from the dispatcher queue, and the await resumes on the UI thread. Every exception
        /// from the fetch is caught below, so none escapes this async void method.
        /// </summary>
        private async void LoadMoreItemsBase()
        {
            // NoItems and FailedFromStart stop loading until the source reports Reseted or
            // ItemsSource changes; both return the status to Idle.
            if (_loadMoreItemsBusy || // another reason is loading items
                !_needMoreItems || // no need to load
                LoadingStatus == LoadingItemsStatuses.NoItems || // all items has be loaded
                LoadingStatus == LoadingItemsStatuses.FailedFromStart || // the start load failed, show the fail button to retry
                _incrementalLoadingSource == null || // no source
                _incrementalLoadingSource.Status == IncrementalLoadingStatuses.Initializing ||
                !_incrementalLoadingSource.HasMoreItems)
            {
                return;
            }

            _loadMoreItemsBusy = true;

            // An empty list means this fetch is the first page; otherwise more items are being
            // appended.
            if (Items.Count == 0) // the start load
            {
                LoadingStatus = LoadingItemsStatuses.LoadingFromStart;
            }
            else // load more
            {
                LoadingStatus = LoadingItemsStatuses.LoadingMore;
            }

            bool hasEx = false;
            bool reseted = false;
            try
            {
                // CancellationToken.None means this control never cancels a fetch once it has
                // started.
                await _incrementalLoadingSource.LoadMoreItemsAsync(CancellationToken.None, FetchSize);
            }
            catch (IncrementalLoadingResetedException)
            {
                // A reset is handed to the Reseted status handler, so the finally block below
                // leaves the busy flag and the status untouched.
                hasEx = true;
                reseted = true;
            }
            catch (Exception)
            {
                hasEx = true;
            }
            finally
            {
                if (!reseted)
                {
                    _loadMoreItemsBusy = false;
                    // Worked cases: if the first fetch throws while Items is empty, the status
                    // becomes FailedFromStart. If the first fetch succeeds but adds nothing, it
                    // becomes NoItems. If a later fetch fails while 20 items are shown, it becomes
                    // Idle, so the next trigger tries again.
                    if (hasEx && Items.Count == 0) // when start load failed
                    {
                        LoadingStatus = LoadingItemsStatuses.FailedFromStart; // show the fail button to retry
                    }
                    else if (!hasEx && Items.Count == 0) // no items or all items has be loaded
                    {
                        LoadingStatus = LoadingItemsStatuses.NoItems;
                    }
                    else
                    {
                        LoadingStatus = LoadingItemsStatuses.Idle;
                    }
                }
            }
        }
    }
}
