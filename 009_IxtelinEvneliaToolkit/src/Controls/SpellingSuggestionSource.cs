/*
 * Keeps an observable list of spelling suggestions that a derived class supplies per lookup key
 * through UpdateOverrideAsync. UpdateAsync trims the key and takes the results from a per-key
 * cache, or asks the derived class once and caches them. It then rewrites the item list in place,
 * raising one Replace event for the overlapping positions and one Add or Remove event for the
 * rest. Only the most recent call applies its results: a call that a newer one overtakes while
 * awaiting throws instead of touching the list.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public abstract class SpellingSuggestionSource<T> : IEnumerable<T>, ISpellingSuggestionSource, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Results per trimmed key, kept for the object's lifetime; a key seen before never reaches
        /// UpdateOverrideAsync again.
        /// </summary>
        private ConcurrentDictionary<string, IList<T>> _cache = new ConcurrentDictionary<string, IList<T>>();
        /// <summary>
        /// Stamp of the latest UpdateAsync call; after awaiting, each call compares its own stamp
        /// against it to tell whether a newer call has started.
        /// </summary>
        private long _updateCode;
        private List<T> _items = new List<T>();

        public SpellingSuggestionSource()
        {
            // Because the empty key is stored up front, blank or whitespace-only input (trimmed to
            // empty) yields no suggestions without calling the derived class.
            _cache.TryAdd(string.Empty, new List<T>());
        }

        protected abstract Task<IList<T>> UpdateOverrideAsync(CancellationToken c, string key);

        public int Count
        {
            get
            {
                return _items.Count;
            }
        }

        public Task<IList<object>> UpdateAsync(CancellationToken c, string key)
        {
            return InnerUpdateAsync(c, key);
        }

        public void Add(T item)
        {
            int baseIndex = _items.Count;
            _items.Add(item);
            NotifyOfInsertedItem(item, baseIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        private async Task<IList<object>> InnerUpdateAsync(CancellationToken c, string key)
        {
            key = key.Trim();
            // Example: call A stamps 100 and awaits; call B stamps 200; when A resumes, 100
            // differs from 200, so A throws and only B's results reach the list. A cached key
            // never awaits, so its check happens at once.
            var localCode = _updateCode = DateTime.Now.Ticks;
            IList<T> results;
            if (!_cache.TryGetValue(key, out results))
            {
                results = await UpdateOverrideAsync(c, key);
                if (results == null)
                    throw new Exception("[UpdateOverrideAsync] Result is null");
                // TryAdd leaves in place any entry that a concurrent call stored for the same key;
                // this call still uses its own results.
                _cache.TryAdd(key, results);
            }
            // Is this still the latest request?
            if (localCode == _updateCode)
            {
                // Example: 5 current items and 3 results give baseIndex 3, so items 0 to 2 are
                // replaced in one event at index 0 and items 3 to 4 are removed in one event at
                // index 3. With 2 items and 7 results, 2 are replaced and 5 are added at index 2.
                int baseIndex = Math.Min(_items.Count, results.Count);
                if (baseIndex > 0)
                {
                    var oldItems = _items.Take(baseIndex).ToList();
                    var newItems = results.Take(baseIndex).ToList();
                    _items.RemoveRange(0, baseIndex);
                    _items.InsertRange(0, newItems);
                    NotifyOfReplacedItems(newItems, oldItems, 0);
                }

                if (results.Count > baseIndex)
                {
                    var newItems = results.Skip(baseIndex).ToList();
                    int subBaseIndex = _items.Count;
                    _items.AddRange(newItems);
                    NotifyOfInsertedItems(newItems, subBaseIndex);
                }
                else if (_items.Count > baseIndex)
                {
                    var oldItems = _items.Skip(baseIndex).ToList();
                    int subBaseIndex = baseIndex;
                    _items.RemoveRange(subBaseIndex, oldItems.Count);
                    NotifyOfRemovedItems(oldItems, subBaseIndex);
                }
            }
            else
            {
                // This operation has expired
                throw new Exception("This operation has expired.");
            }
            // Returns the full result list as objects.
            return results.Cast<object>().ToList();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        protected void NotifyOfCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            var eventHandler = CollectionChanged;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyOfPropertyChange(string propertyName)
        {
            var eventHandler = PropertyChanged;
            if (eventHandler != null)
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void NotifyOfInsertedItem(object item, int baseIndex)
        {
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                                                 item, baseIndex);
            NotifyOfCollectionChanged(eventArgs);
        }
        private void NotifyOfInsertedItems(IList items, int baseIndex)
        {
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                                                 items, baseIndex);
            NotifyOfCollectionChanged(eventArgs);
        }
        private void NotifyOfRemovedItems(IList items, int baseIndex)
        {
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                                                                 items, baseIndex);
            NotifyOfCollectionChanged(eventArgs);
        }
        private void NotifyOfReplacedItems(IList newItems, IList oldItems, int baseIndex)
        {
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                                                                 newItems, oldItems, baseIndex);
            NotifyOfCollectionChanged(eventArgs);
        }
    }
}
