/*
 * Holds one value with an absolute expiry stamped on each assignment, for caches that are filled
 * from outside rather than by synchronizing. Sweep clears the value once it has expired and
 * reports 1, otherwise 0; Clear assigns null.
 */
using System;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class SingleExpiryCache<T> : ExpiryCache where T : class
    {
        public SingleExpiryCache(int expiryMilliseconds)
        {
            this.ExpiryMilliseconds = expiryMilliseconds;
            this.SyncRoot = new object();
        }

        
        public int ExpiryMilliseconds { get; private set; }
        protected object SyncRoot { get; private set; }


        private CachedItem<T> CachedItem { get; set; }
        public T Value
        {
            get
            {
                // The unlocked null check returns early; the check again under the lock covers a
                // concurrent clear.
                var cachedItem = this.CachedItem; if (cachedItem == null) { return default(T); }

                lock (this.SyncRoot)
                {
                    if (this.CachedItem == null) { return default(T); }
                    return this.CachedItem.Value;
                }
            }
            set
            {
                lock (this.SyncRoot)
                {
                    if (value == null) { this.CachedItem = null; return; }

                    this.CachedItem = new CachedItem<T>(value, DateTime.Now.AddMilliseconds(this.ExpiryMilliseconds));
                }
            }
        }


        public override int Sweep(int sweepCount = int.MaxValue)
        {
            if (this.Value == null) { return 0; }

            lock (this.SyncRoot)
            {
                // Checked again under SyncRoot; the nested Value get and set take the same lock,
                // which Monitor allows on one thread.
                if (this.Value == null) { return 0; }

                if (this.CachedItem.IsExpired) { this.Value = null; return 1; }
                else { return 0; }
            }
        }

        public override void Clear()
        {
            this.Value = null;
        }
    }
}
