/*
 * Holds the library wrappers in a private list that every member locks, so lookups, ID allocation,
 * path checks, additions and removals from different threads never overlap. Add and Remove change
 * the list under the lock. Once the lock is released, they hand the affected wrapper to a
 * background task that sends an add or delete message under its own token. Setting
 * MessageSuppressed stops these messages, and Clear always changes the list silently. Enumeration
 * works on a copy taken under the lock.
 */
using Ixtelin.Evnelia.Model.VR;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.VR
{
    public class VRLibraryWrapperList:ICollection<VRLibraryWrapper>
    {
        /// <summary>
        /// Every member locks this same list instance, so it serves as both the storage and the
        /// synchronisation object.
        /// </summary>
        private List<VRLibraryWrapper> _items = new List<VRLibraryWrapper>();
        /// <summary>
        /// Read when an add or remove happens, not when the background send runs, so switching it
        /// on afterwards does not stop a message already queued.
        /// </summary>
        public bool MessageSuppressed { get; set; }
        /// <summary>
        /// Returns the first wrapper whose SpaceStatus is still None, or null when the list is
        /// empty or every library has another status.
        /// </summary>
        public VRLibraryWrapper GetSpaceNeedUpdate()
        {
            lock (_items)
            {
                return _items.FirstOrDefault(p => p.SpaceStatus == VRLibrarySpaceStatuses.None);
            }
        }
        public VRLibraryWrapper Get(int id)
        {
            lock (_items)
            {
                return _items.FirstOrDefault(p => p.Model.ID == id);
            }
        }
        /// <summary>
        /// Allocates one above the highest existing ID, so gaps are never reused: IDs 2 and 5 give
        /// 6, and an empty list gives 1. The number is not reserved, so two callers asking before
        /// either adds can get the same value.
        /// </summary>
        public int GetNewID()
        {
            lock (_items)
            {
                return _items.Count == 0 ? 1 : _items.Max(p => p.Model.ID) + 1;
            }
        }
        public VRLibraryWrapper Add(VRLibrary model)
        {
            var item = new VRLibraryWrapper(model);
            lock (_items)
            {
                _items.Add(item);
            }
            // The announcement is queued outside the lock, and Add never waits for message
            // handlers.
            SendLibraryAddMessage(item);
            return item;
        }
        public void Add(VRLibraryWrapper item)
        {
            lock (_items)
            {
                _items.Add(item);
            }
            SendLibraryAddMessage(item);
        }
        /// <summary>
        /// Empties the list without sending any delete messages, whatever MessageSuppressed holds.
        /// </summary>
        public void Clear()
        {
            lock (_items)
            {
                _items.Clear();
            }
        }
        public bool Nested(string path)
        {
            lock (_items)
            {
                return _items.Any(p =>
                {
                    var str = p.Model.Path;
                    // The trailing backslash makes the match fall on a folder boundary: library
                    // D:\VR becomes D:\VR\, so D:\VR\Game matches, while D:\VRX\Game and D:\VR
                    // itself do not.
                    if (!str.EndsWith("\\"))
                    {
                        str += "\\";
                    }
                    return path.StartsWith(str, StringComparison.InvariantCultureIgnoreCase);
                });
            }
        }
        /// <summary>
        /// Requires an exact, case-insensitive match on the whole path, so a trailing backslash on
        /// one side only makes the paths differ.
        /// </summary>
        public bool Contains(string path)
        {
            lock (_items)
            {
                return _items.Any(p => string.Equals(p.Model.Path, path, StringComparison.InvariantCultureIgnoreCase));
            }
        }
        public bool Contains(VRLibraryWrapper item)
        {
            lock (_items)
            {
                return _items.Contains(item);
            }
        }
        public void CopyTo(VRLibraryWrapper[] array, int arrayIndex)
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
            get { return true; }
        }
        /// <summary>
        /// Finds and takes out the first library with this ID while locked, keeping a reference so
        /// the delete message can be sent after the lock is released. An unknown ID returns false
        /// and sends nothing.
        /// </summary>
        public bool Remove(int id)
        {
            VRLibraryWrapper item = null;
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
            SendLibraryDeleteMessage(item);
            return true;
        }
        public bool Remove(VRLibraryWrapper item)
        {
            var ret = false;
            lock (_items)
            {
                ret = _items.Remove(item);
            }
            // Only an item that was actually removed is announced; a wrapper not in the list gives
            // false and no message.
            if (ret)
            {
                SendLibraryDeleteMessage(item);
            }
            return ret;
        }
        /// <summary>
        /// Returns an enumerator over a copy made under the lock, so callers can iterate without
        /// holding it, and later changes neither affect nor break the loop.
        /// </summary>
        public IEnumerator<VRLibraryWrapper> GetEnumerator()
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

        private void SendLibraryAddMessage(VRLibraryWrapper lb)
        {
            if (MessageSuppressed)
            {
                return;
            }
            // Sending runs on the thread pool and any exception is swallowed, so a failing handler
            // never reaches the caller. Two queued messages may arrive in either order.
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<VRLibraryWrapper>(this, lb), "VRService_LibraryAddMessage");
                }
                catch { }
            });
        }
        private void SendLibraryDeleteMessage(VRLibraryWrapper lb)
        {
            if (MessageSuppressed)
            {
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new GenericMessage<VRLibraryWrapper>(this, lb), "VRService_LibraryDeleteMessage");
                }
                catch { }
            });
        }
    }
}
