/*
 * Keeps the product wrappers in a private list, locked on itself for every read and change. It
 * offers lookups by ID, by library ID, by launcher path, and for the next product waiting to
 * install or update. Adding or removing a product changes the list inside the lock. Then, outside
 * it, a background task sends a product add or delete message under its own token, unless
 * MessageSuppressed is set. Clear drops everything with no messages, and enumeration and
 * GetByLibraryID return copies taken under the lock.
 */
using Ixtelin.Evnelia.Model.VR;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.VR
{
    public class VRProductWrapperList:ICollection<VRProductWrapper>
    {
        private List<VRProductWrapper> _items = new List<VRProductWrapper>();
        public bool MessageSuppressed { get; set; }
        /// <summary>
        /// Returns the first product in list order that waits for either an install or an update,
        /// or null when none waits.
        /// </summary>
        public VRProductWrapper GetWaitForProcess()
        {
            lock (_items)
            {
                return _items.FirstOrDefault(p => p.IsInstallWaiting || p.IsUpdateWaiting);
            }
        }
        /// <summary>
        /// ToArray runs inside the lock, so the caller gets a fixed array rather than a deferred
        /// query that would read the list later without locking.
        /// </summary>
        public IEnumerable<VRProductWrapper> GetByLibraryID(int id)
        {
            lock (_items)
            {
                return _items.Where(p => p.Library.Model.ID == id).ToArray();
            }
        }
        /// <summary>
        /// A null or empty path returns null at once, so it never matches products whose launcher
        /// path is empty. Otherwise the first case-insensitive match wins.
        /// </summary>
        public VRProductWrapper GetByLauncherPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            lock (_items)
            {
                return _items.FirstOrDefault(p => string.Equals(path, p.LauncherPath, StringComparison.InvariantCultureIgnoreCase));
            }
        }
        public VRProductWrapper Get(int id)
        {
            lock (_items)
            {
                return _items.FirstOrDefault(p => p.Model.ID == id);
            }
        }
        /// <summary>
        /// Wraps the product, appends it and announces it, returning the very instance that was
        /// stored and sent in the message.
        /// </summary>
        public VRProductWrapper Add(VRProduct content)
        {
            var item = new VRProductWrapper(content);
            lock (_items)
            {
                _items.Add(item);
            }
            SendProductAddMessage(item);
            return item;
        }
        public void Add(VRProductWrapper item)
        {
            lock (_items)
            {
                _items.Add(item);
            }
            SendProductAddMessage(item);
        }
        /// <summary>
        /// Clears the list without announcing any removals.
        /// </summary>
        public void Clear()
        {
            lock (_items)
            {
                _items.Clear();
            }
        }
        public bool Contains(VRProductWrapper item)
        {
            lock (_items)
            {
                return _items.Contains(item);
            }
        }
        public void CopyTo(VRProductWrapper[] array, int arrayIndex)
        {
            lock (_items)
            {
                _items.CopyTo(array, arrayIndex);
            }
        }
        public int Count
        {
            get
            {
                lock (_items)
                {
                    return _items.Count;
                }
            }
        }
        public bool IsReadOnly
        {
            get { return false; }
        }
        /// <summary>
        /// Removes the first product with this ID, if any. The wrapper is captured inside the lock
        /// so the delete message can be sent once the lock is released.
        /// </summary>
        public bool Remove(int id)
        {
            VRProductWrapper item = null;
            lock (_items)
            {
                var index = _items.FindIndex(p => p.Model.ID == id);
                if (index < 0)
                {
                    return false;
                }
                item = _items[index];
                _items.RemoveAt(index);
            }
            SendProductDeleteMessage(item);
            return true;
        }
        public bool Remove(VRProductWrapper item)
        {
            var ret = false;
            lock (_items)
            {
                ret = _items.Remove(item);
            }
            // No message goes out when the item was not in the list.
            if (ret)
            {
                SendProductDeleteMessage(item);
            }
            return ret;
        }
        /// <summary>
        /// Copies the list under the lock and enumerates the copy, so iteration neither holds the
        /// lock nor fails when other threads add or remove products meanwhile.
        /// </summary>
        public IEnumerator<VRProductWrapper> GetEnumerator()
        {
            lock (_items)
            {
                return _items.ToList().GetEnumerator();
            }
        }
        global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
        {
            lock (_items)
            {
                return _items.ToList().GetEnumerator();
            }
        }

        /// <summary>
        /// The suppression check happens immediately on the caller's thread. The send itself runs
        /// on a pool thread with exceptions discarded, so callers never wait for handlers or see
        /// their failures.
        /// </summary>
        private void SendProductAddMessage(VRProductWrapper item)
        {
            if (MessageSuppressed)
            {
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<VRProductWrapper>(this, item), "VRService_ProductAddMessage");
                }
                catch { }
            });
        }
        private void SendProductDeleteMessage(VRProductWrapper item)
        {
            if (MessageSuppressed)
            {
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<VRProductWrapper>(this, item), "VRService_ProductDeleteMessage");
                }
                catch { }
            });
        }
    }
}
