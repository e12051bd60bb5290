/*
 * Pairs a cached value with an absolute local-time expiry; the item counts as expired only once
 * the current time is strictly later than that moment.
 */
using System;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class CachedItem<TValue>
    {
        public CachedItem(TValue value, DateTime expiryDate)
        {
            this.Value = value;
            this.ExpiryDate = expiryDate;
        }


        public TValue Value { get; set; }
        public DateTime ExpiryDate { get; private set; }


        public bool IsExpired
        {
            get { return DateTime.Now > this.ExpiryDate; }
        }
    }
}
