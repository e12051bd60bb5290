/*
 * Keeps cached values newest-first in a linked list, so lookups see the latest entry first and
 * Sweep trims expired entries from the oldest end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class CachedItemCollection<TValue> : IEnumerable<TValue>
    {
        public CachedItemCollection()
        {
            this.Items = new LinkedList<CachedItem<TValue>>();
        }


        private LinkedList<CachedItem<TValue>> Items { get; set; }


        public void Add(TValue value, DateTime expiryDate)
        {
            this.Items.AddFirst(new CachedItem<TValue>(value, expiryDate));
        }

        public TValue FirstOrDefault(Func<TValue, bool> predicate)
        {
            if (predicate == null) { throw new ArgumentNullException("predicate"); }

            // Expiry is not checked here, so an expired entry that has not been swept can still be
            // returned; among duplicates, the most recently added one wins.
            var cachedItem = this.Items.FirstOrDefault(p => predicate(p.Value));

            if (cachedItem != null) { return cachedItem.Value; }
            else { return default(TValue); }
        }

        public int Sweep(int sweepCount = int.MaxValue)
        {
            var count = 0;

            // Stops at the first unexpired tail item, which relies on expiry growing with
            // insertion order. With a 5 s lifetime and adds at 0, 1 and 2 s, a sweep at 6.5 s
            // removes two items and keeps the third. A sweepCount of zero or less removes nothing.
            while ((this.Items.Count > 0) && (sweepCount > 0))
            {
                if (this.Items.Last.Value.IsExpired == false) { break; }
                else { count++; sweepCount--; this.Items.RemoveLast(); }
            }

            return count;
        }

        public void Clear()
        {
            this.Items.Clear();
        }


        public IEnumerator<TValue> GetEnumerator()
        {
            foreach (var item in this.Items) { yield return item.Value; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (var item in this.Items) { yield return item.Value; }
        }
    }
}
