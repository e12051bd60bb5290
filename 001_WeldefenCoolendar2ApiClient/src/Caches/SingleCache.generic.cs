/*
 * Holds one value with its creation time and refreshes it on demand. Synchronize checks staleness,
 * claims a single pending-request flag under SyncRoot, and asks the subclass's SynchronizeCore to
 * start the refresh, passing a callback that releases the flag. Value is read under the lock, and
 * each assignment stamps a fresh creation time. Assigning null empties the cache, which also makes
 * it count as expired.
 */
using System;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal abstract class SingleCache<T> : SingleCache where T : class
    {
        public SingleCache(int expiryMilliseconds)
            : base(expiryMilliseconds)
        {
            this.IsSynchronizeRequested = false;
            this.SyncRoot = new object();
        }
        /// <summary>
        /// Default lifetime is 120 × 1000 = 120000 ms, two minutes; subclasses that pass no expiry
        /// use it.
        /// </summary>
        public SingleCache() : this(120 * 1000) { }


        private bool SetIsSynchronizeRequested(bool isSynchronizeRequested)
        {
            lock (this.SyncRoot)
            {
                // Returns false when the flag already holds the wanted value, so only one of two
                // racing callers wins the claim.
                if (this.IsSynchronizeRequested == isSynchronizeRequested) { return false; }

                this.IsSynchronizeRequested = isSynchronizeRequested;
                return true;
            }
        }


        private bool IsSynchronizeRequested { get; set; }
        protected object SyncRoot { get; private set; }
        protected abstract void SynchronizeCore(Action callback);


        private SingleCacheItem<T> CachedItem { get; set; }
        public T Value
        {
            get
            {
                var cachedItem = this.CachedItem; if (cachedItem == null) { return default(T); }

                lock (this.SyncRoot)
                {
                    if (this.CachedItem == null) { return default(T); }
                    return this.CachedItem.Value;
                }
            }
            set
            {
                if (value == null) { this.CachedItem = null; return; }

                this.CachedItem = new SingleCacheItem<T>(value, DateTime.Now);
            }
        }


        public override bool IsExpired
        {
            get
            {
                var cachedItem = this.CachedItem;
                // With the two-minute default, an item created at t = 0 becomes stale only after t
                // = 120 s, because the comparison is strict.
                if (cachedItem != null) { return ((cachedItem.CreateDate.AddMilliseconds(this.ExpiryMilliseconds)) < DateTime.Now); }
                else { return true; }
            }
        }

        public override bool Synchronize()
        {
            if (this.IsExpired == false) { return false; }

            // Cheap unlocked pre-check; the locked claim below settles races between callers.
            if (this.IsSynchronizeRequested) { return false; }

            if (this.SetIsSynchronizeRequested(true) == false) { return false; }

            this.SynchronizeCore(() =>
            {
                this.SetIsSynchronizeRequested(false);
            });

            return true;
        }


        private class SingleCacheItem<TValue>
        {
            public SingleCacheItem(TValue value, DateTime createDate)
            {
                this.Value = value;
                this.CreateDate = createDate;
            }


            public TValue Value { get; set; }
            public DateTime CreateDate { get; private set; }
        }
    }
}
