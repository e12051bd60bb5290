/*
 * Maps keys to values that share one lifetime and stores them in a CachedItemCollection, locking
 * the collection itself. Every entry gets the same ExpiryMilliseconds duration, so insertion order
 * matches expiry order, which the collection's tail sweep relies on.
 */
using Weldefen.CoolendarCommonApi.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldefen.Coolendar2Api.Client.Caches
{

    internal class KeyedCache<TKey, TValue> : ExpiryCache {

        public KeyedCache(int expiryMilliseconds) {

			this.ExpiryMilliseconds = expiryMilliseconds;
			this.Items = new CachedItemCollection<KeyValue<TKey, TValue>>();
        }


		public int ExpiryMilliseconds { get; private set; }
		private CachedItemCollection<KeyValue<TKey, TValue>> Items { get; set; }


		public void Add(TKey key, TValue value) {

			lock (this.Items) {

                this.Items.Add(new KeyValue<TKey, TValue>(key, value), DateTime.Now.AddMilliseconds(ExpiryMilliseconds));
			}
		}

		public KeyValue<TKey, TValue> Find(TKey key) {

			lock (this.Items) {

                // Searches newest first, so the latest value added for a key wins; expired entries
                // that have not been swept can still match.
                return this.Items.FirstOrDefault(p => p.Key.Equals(key));
            }
		}
        public IList<KeyValue<TKey, TValue>> Find(IEnumerable<TKey> keys) {

            if (keys == null) { throw new ArgumentNullException("keys"); }

            var keyArray = keys.Distinct().ToArray();
            // Empty or all-duplicate-free empty input returns the shared empty array without
            // taking the lock.
            if (keyArray.Length == 0) { return EmptyArray<KeyValue<TKey, TValue>>.Value; }

            var list = new List<TKey>();
            var resultList = new List<KeyValue<TKey, TValue>>();

			lock (this.Items) {

                // Walks newest to oldest, keeps the first hit per key and stops once every
                // distinct key is found. Keys A, B, A give two targets, so entries A2, C, A1, B
                // yield A2 then B. Keys that are not cached are simply absent from the result.
                foreach (var item in this.Items)
                {
                    if (keys.Contains(item.Key) && (list.Contains(item.Key) == false))
                    {
                        list.Add(item.Key);
                        resultList.Add(item);
                        if (keyArray.Length <= list.Count) { break; }
                    }
                }
			}

            return resultList;
        }

        public override int Sweep(int sweepCount = int.MaxValue) {
            lock (this.Items) {
                return this.Items.Sweep(sweepCount);
            }
        }

        public override void Clear() {
            lock (this.Items) {
                this.Items.Clear();
            }
        }
    }
}
