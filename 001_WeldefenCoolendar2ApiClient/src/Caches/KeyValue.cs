/*
 * Cache entry pairing a key, fixed at construction, with a value that can be replaced in place.
 */
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class KeyValue<TKey, TValue>
    {
        public KeyValue(TKey key, TValue value)
        {
            this.Key = key;
            this.Value = value;
        }


        public TKey Key { get; private set; }
        public TValue Value { get; set; }
    }
}
