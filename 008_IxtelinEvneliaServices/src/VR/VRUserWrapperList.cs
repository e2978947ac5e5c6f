/*
 * Keeps VR user wrappers in one private list behind a single lock, so lookups by account ID, adds,
 * removals and enumeration from different threads never see the list mid-change. Every member
 * locks the same list, so each call is atomic alone, but a Get followed by a Remove is not atomic
 * as a pair. Enumeration hands out a copy taken under the lock.
 */
using Ixtelin.Evnelia.Model.VR;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
namespace Ixtelin.Evnelia.Services.VR
{
	public class VRUserWrapperList : ICollection<VRUserWrapper>, IEnumerable<VRUserWrapper>, IEnumerable
	{
		/// <summary>
		/// The list doubles as the lock object; Monitor.Exit must get the same reference Enter got,
		/// so this field must not be reassigned.
		/// </summary>
		private List<VRUserWrapper> _items = new List<VRUserWrapper>();
		public VRUserWrapper Get(string ixtelinID)
		{
			List<VRUserWrapper> items;
			Monitor.Enter(items = this._items);
			VRUserWrapper result;
			try
			{
				// Returns the first match in insertion order, or null when none matches; Add never
				// checks IDs, so duplicates can exist.
				result = this._items.FirstOrDefault((VRUserWrapper p) => p.Model.IxtelinID == ixtelinID);
			}
			finally
			{
				Monitor.Exit(items);
			}
			return result;
		}
		public VRUserWrapper Add(VRUser content)
		{
			// The wrapper is built before taking the lock, keeping the locked section short.
			VRUserWrapper vRUserWrapper = new VRUserWrapper(content);
			List<VRUserWrapper> items;
			Monitor.Enter(items = this._items);
			VRUserWrapper result;
			try
			{
				this._items.Add(vRUserWrapper);
				result = vRUserWrapper;
			}
			finally
			{
				Monitor.Exit(items);
			}
			return result;
		}
		public void Add(VRUserWrapper item)
		{
			List<VRUserWrapper> items;
			Monitor.Enter(items = this._items);
			try
			{
				this._items.Add(item);
			}
			finally
			{
				Monitor.Exit(items);
			}
		}
		public void Clear()
		{
			List<VRUserWrapper> items;
			Monitor.Enter(items = this._items);
			try
			{
				this._items.Clear();
			}
			finally
			{
				Monitor.Exit(items);
			}
		}
		public bool Contains(VRUserWrapper item)
		{
			List<VRUserWrapper> items;
			Monitor.Enter(items = this._items);
			bool result;
			try
			{
				result = this._items.Contains(item);
			}
			finally
			{
				Monitor.Exit(items);
			}
			return result;
		}
		public void CopyTo(VRUserWrapper[] array, int arrayIndex)
		{
			List<VRUserWrapper> items;
			Monitor.Enter(items = this._items);
			try
			{
				this._items.CopyTo(array, arrayIndex);
			}
			finally
			{
				Monitor.Exit(items);
			}
		}
		public int Count
		{
			get
			{
				List<VRUserWrapper> items;
				Monitor.Enter(items = this._items);
				int count;
				try
				{
					count = this._items.Count;
				}
				finally
				{
					Monitor.Exit(items);
				}
				return count;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
		public bool Remove(string ixtelinID)
		{
			List<VRUserWrapper> items;
			Monitor.Enter(items = this._items);
			bool result;
			try
			{
				// Only the first matching entry goes: with two entries for ID "a", Remove("a")
				// returns true and one stays; no match returns false.
				int num = this._items.FindIndex((VRUserWrapper p) => p.Model.IxtelinID == ixtelinID);
				if (num < 0)
				{
					result = false;
				}
				else
				{
					this._items.RemoveAt(num);
					result = true;
				}
			}
			finally
			{
				Monitor.Exit(items);
			}
			return result;
		}
		public bool Remove(VRUserWrapper item)
		{
			List<VRUserWrapper> items;
			Monitor.Enter(items = this._items);
			bool result;
			try
			{
				result = this._items.Remove(item);
			}
			finally
			{
				Monitor.Exit(items);
			}
			return result;
		}
		public IEnumerator<VRUserWrapper> GetEnumerator()
		{
			List<VRUserWrapper> items;
			Monitor.Enter(items = this._items);
			IEnumerator<VRUserWrapper> result;
			try
			{
				// The copy is made under the lock, so callers iterate without holding it, and
				// later changes neither appear nor break the iteration.
				result = this._items.ToList<VRUserWrapper>().GetEnumerator();
			}
			finally
			{
				Monitor.Exit(items);
			}
			return result;
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			List<VRUserWrapper> items;
			Monitor.Enter(items = this._items);
			IEnumerator result;
			try
			{
				result = this._items.ToList<VRUserWrapper>().GetEnumerator();
			}
			finally
			{
				Monitor.Exit(items);
			}
			return result;
		}
	}
}
