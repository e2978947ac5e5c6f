/*
 * Wraps another enumerator and stops it after a set number of items. MoveNext counts each
 * successful advance of the inner enumerator and returns false once a non-negative limit is
 * reached. A negative limit, such as -1, leaves the sequence unbounded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class CollectionViewEnumeratorProxy<T> : IEnumerator<T>
    {
        private IEnumerator<T> _it;

        public T Current { get { return _it.Current; } }

        private int _limit = -1;

        public int Limit { get { return _limit; } set { _limit = value; } }

        private int _currentReadedCount = 0;

        public CollectionViewEnumeratorProxy(IEnumerator<T> it, int limit)
        {
            if (it == null)
                throw new ArgumentNullException("it");
            _it = it;

            Limit = limit;
        }

        public void Dispose()
        {
            _it.Dispose();
        }

        object IEnumerator.Current
        {
            get { return _it.Current; }
        }

        public bool MoveNext()
        {
            var Limit = this.Limit;
            // Example: with limit 3 the fourth call finds 3 <= 3 and returns false without
            // advancing the inner enumerator; limit 0 yields nothing.
            if (Limit >= 0 && Limit <= _currentReadedCount)
            {
                return false;
            }
            if (_it.MoveNext())
            {
                _currentReadedCount++;
                return true;
            }
            return false;
        }

        public void Reset()
        {
            _it.Reset();
            // Clearing the count lets a reset enumerator yield up to Limit items again.
            _currentReadedCount = 0;
        }
    }
}
