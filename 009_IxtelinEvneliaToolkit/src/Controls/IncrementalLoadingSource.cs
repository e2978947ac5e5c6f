/*
 * Keeps a growing list of items that a subclass fetches batch by batch, and reports every change
 * through collection and property change events. Status gates the calls: Reset sets Initializing
 * and empties the list, ReadyToLoading sets Idle, and LoadMoreItemsAsync is accepted only from
 * Idle, moves to LoadingFromStart or LoadingMore, and goes back to Idle when the load ends. A
 * tick-based code is stamped on each Reset and compared after the subclass load completes, so a
 * load overtaken by Reset adds nothing and fails with IncrementalLoadingResetedException. Add and
 * Remove change the list directly with the same notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public abstract class IncrementalLoadingSource<T> : IEnumerable<T>, IIncrementalLoadingSource, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Backing field for Status; a new instance starts at the enum's default value because the
        /// constructor does not set it.
        /// </summary>
        private IncrementalLoadingStatuses _status;
        /// <summary>
        /// Generation stamp taken from the clock; a running load keeps its own copy and treats any
        /// change as a Reset.
        /// </summary>
        private long _code;

        #endregion

        #region Methods

        /// <summary>
        /// Subclass fetch for the next batch of up to count items; the returned list is appended in
        /// order.
        /// </summary>
        protected abstract Task<IList<T>> LoadMoreItemsOverrideAsync(CancellationToken c, int count);
        protected abstract bool HasMoreItemsOverride();

        protected void NotifyOfCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var target = CollectionChanged;
            if (target != null)
                target(this, e);
        }

        protected void NotifyOfPropertyChange(string propertyName)
        {
            var target = PropertyChanged;
            if (target != null)
                target(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Not cached and not raised as a change; each read asks the subclass again.
        /// </summary>
        public bool HasMoreItems { get { return HasMoreItemsOverride(); } }

        /// <summary>
        /// The name of the <see cref="HasMoreItems"></see> property. This field is constant.
        /// </summary>
        public const string HasMoreItemsPropertyName = "HasMoreItems";

        public IncrementalLoadingStatuses Status
        {
            get { return _status; }
            // Private so that only this class moves through the states; setting the same value
            // raises no PropertyChanged.
            private set
            {
                if (_status == value) return;
                _status = value;
                NotifyOfPropertyChange(StatusPropertyName);
            }
        }

        /// <summary>
        /// The name of the <see cref="Status"></see> property. This field is constant.
        /// </summary>
        public const string StatusPropertyName = "Status";

        #region Exception

        public Exception Exception
        {
            get { return _exception; }
            // Assigning the same instance again raises no notification.
            set
            {
                if (_exception == value) return;
                _exception = value;
                NotifyOfPropertyChange("Exception");
            }
        }

        /// <summary>
        /// The name of the <see cref="Exception"></see> property. This field is constant.
        /// </summary>
        public const string ExceptionPropertyName = "Exception";

        private Exception _exception;

        #endregion

        #endregion

        #region Implementation

        /// <summary>
        /// Initializes a new instance of the <see cref="IncrementalLoadingSource{T}"/> class.
        /// </summary>
        public IncrementalLoadingSource()
        {
            // Stamped here so that loads compare against a real value before any Reset.
            _code = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Throws synchronously, before any task exists, unless Status is Idle, so a second load
        /// cannot start while one is running or after Reset until ReadyToLoading is called.
        /// </summary>
        public Task<LoadMoreResult> LoadMoreItemsAsync(CancellationToken c, int count)
        {
            if (_status != IncrementalLoadingStatuses.Idle)
                throw new InvalidOperationException("Operation can only be execute during ide status");

            // An empty list means a first batch: with 0 items the status is LoadingFromStart, with
            // 5 items it is LoadingMore.
            if (_items.Count == 0)
                Status = IncrementalLoadingStatuses.LoadingFromStart;
            else
                Status = IncrementalLoadingStatuses.LoadingMore;
            
            return InnerLoadMoreItemsAsync(c, count);
        }
        
        /// <summary>
        /// Reset source
        /// </summary>
        public void Reset()
        {
            // A new stamp makes any load still awaiting its subclass fail on return instead of
            // appending to the cleared list.
            _code = DateTime.Now.Ticks;
            // After this, LoadMoreItemsAsync throws until ReadyToLoading sets Idle.
            Status = IncrementalLoadingStatuses.Initializing;
            // The Reset event is raised only when something was removed; HasItems is announced in
            // both cases.
            if (_items.Count > 0)
            {
                _items.Clear();
                var notifyargs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                NotifyOfCollectionChanged(notifyargs);
            }
            NotifyOfPropertyChange(HasItemsPropertyName);
            // Subclass hook, run after the list is cleared and the notifications are sent.
            OnReset();
        }

        public void ReadyToLoading()
        {
            Status = IncrementalLoadingStatuses.Idle;
        }

        public void Add(T item)
        {
            // The new item's index equals the old count, e.g. count 3 puts the item at index 3.
            int baseindex = _items.Count;
            _items.Add(item);
            NotifyOfInsertedItems(baseindex, 1);
            NotifyOfPropertyChange(HasItemsPropertyName);
        }

        public bool Remove(T item)
        {
            // IndexOf uses the default equality for T and finds the first match, so with
            // duplicates only that one is removed.
            int index = _items.IndexOf(item);
            if (index >= 0)
            {
                _items.RemoveAt(index);
                NotifyOfRemoveItems(item, index);

                NotifyOfPropertyChange(HasItemsPropertyName);

                // Runs only when an item was actually removed; a miss returns false without
                // events.
                OnRemoved(item);
                return true;
            }
            return false;
        }

        protected virtual void OnReset()
        {
        }

        protected virtual void OnRemoved(T item)
        { }

        #endregion

        #region Members

        /// <summary>
        /// Runs after LoadMoreItemsAsync has set a loading status, and always settles that status
        /// in the finally block below.
        /// </summary>
        private async Task<LoadMoreResult> InnerLoadMoreItemsAsync(CancellationToken c, int count)
        {
            // Captured before the await so that a Reset during the subclass fetch can be detected
            // afterwards.
            var localCode = _code;
            var reseted = false;
            try
            {
                var newitems = await LoadMoreItemsOverrideAsync(c, count);
                // Routed into the catch below, where the changed code turns it into
                // IncrementalLoadingResetedException.
                if (localCode != _code)
                    throw new Exception("Reseted");
                int baseindex = _items.Count;
                _items.AddRange(newitems);
                // Raises one Add event per new item, starting at the old count.
                NotifyOfInsertedItems(baseindex, newitems.Count);
               
                NotifyOfPropertyChange(HasItemsPropertyName);

                // A successful load clears the error left by an earlier failed one.
                Exception = null;
                
                // Count is the batch size just added and may be 0.
                return new LoadMoreResult { Count = newitems.Count};
            }
            catch (Exception ex)
            {
                // A stale code wraps any failure, whether from the subclass or the check above, so
                // callers see the reset rather than the inner error.
                if (localCode != _code)
                {
                    reseted = true;
                    Exception = new IncrementalLoadingResetedException(ex);
                    throw Exception;
                }
                // Kept so that bindings can show the last load error.
                Exception = ex;
                throw ex;
            }
            finally
            {
                // After a reset the status is left as Reset or ReadyToLoading set it; otherwise
                // Idle is restored on success and on failure alike.
                if (!reseted)
                    Status = IncrementalLoadingStatuses.Idle;
            }
        }

        private void NotifyOfInsertedItems(int baseIndex, int count)
        {
            // One event per item, each with its own index, e.g. baseIndex 4 and count 2 give Add
            // events at 4 and 5.
            for (int i = 0; i < count; i++)
            {
                var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this._items[i + baseIndex], i + baseIndex);
                NotifyOfCollectionChanged(args);
            }
        }

        /// <summary>
        /// Carries the removed item and its former index, so the change can be applied without a
        /// Reset.
        /// </summary>
        private void NotifyOfRemoveItems(T item, int index)
        {
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index);
            NotifyOfCollectionChanged(args);
        }
        #endregion

        #region Binding Constants

        #region HasItems
        /// <summary>
        /// The name of the <see cref="HasItems"></see> property. This field is constant.
        /// </summary>
        public const string HasItemsPropertyName = "HasItems";
        #endregion

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        #endregion

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Counts items already loaded, not how many the subclass could still provide.
        /// </summary>
        public int Count { get { return _items.Count; } }

        public bool HasItems { get { return _items.Count > 0; } }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// The loaded items in load order; enumeration, Count and HasItems read from it directly.
        /// </summary>
        List<T> _items = new List<T>();
    }
}
