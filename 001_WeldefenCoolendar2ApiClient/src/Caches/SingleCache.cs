/*
 * Adds a validated expiry length, in milliseconds, to the self-refreshing cache base; the
 * constructor goes through the setter, so a negative value throws at construction.
 */
using System;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal abstract class SingleCache : SyncCache
    {
        public SingleCache(int expiryMilliseconds)
        {
            this.ExpiryMilliseconds = expiryMilliseconds;
        }


        private int expiryMilliseconds;
        public int ExpiryMilliseconds
        {
            get
            {
                return this.expiryMilliseconds;
            }
            set
            {
                // Zero is accepted and makes a stored value stale as soon as any time has passed
                // after it was stored.
                if (value < 0) { throw new ArgumentOutOfRangeException("ExpiryMilliseconds", "The value can not be less than zero."); }
                this.expiryMilliseconds = value;
            }
        }
    }
}
