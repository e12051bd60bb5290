/*
 * Composite cache key of four typed parts, created through CacheKey.Create when a lookup depends
 * on four values. It hashes by XORing the four part hashes. Two keys are equal only if they have
 * the same closed generic type, pass the base check and match part by part, in position, through
 * DataContractBase.Equals.
 */
using Weldefen.CoolendarCommonApi.DataContracts;
using System;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class CacheKey<TKey, TKey2, TKey3, TKey4> : CacheKey, IEquatable<CacheKey<TKey, TKey2, TKey3, TKey4>>
    {
        public CacheKey(TKey key, TKey2 key2, TKey3 key3, TKey4 key4)
        {
            this.Key = key;
            this.Key2 = key2;
            this.Key3 = key3;
            this.Key4 = key4;
        }


        public TKey Key { get; private set; }
        public TKey2 Key2 { get; private set; }
        public TKey3 Key3 { get; private set; }
        public TKey4 Key4 { get; private set; }


        public override int GetHashCode()
        {
            // XOR ignores position, so int parts (1, 2, x, y) and (2, 1, x, y) get the same hash;
            // Equals still tells them apart.
            return (this.Key.GetHashCode() ^ this.Key2.GetHashCode() ^ this.Key3.GetHashCode() ^ this.Key4.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            return this.Equals((obj as CacheKey<TKey, TKey2, TKey3, TKey4>));
        }

        public bool Equals(CacheKey<TKey, TKey2, TKey3, TKey4> other)
        {
            if (other == null) { return false; }

            return (
                base.Equals(other)
                &&
                DataContractBase.Equals<TKey>(this.Key, other.Key) && DataContractBase.Equals<TKey2>(this.Key2, other.Key2) && DataContractBase.Equals<TKey3>(this.Key3, other.Key3) && DataContractBase.Equals<TKey4>(this.Key4, other.Key4)
            );
        }
    }
}
