/*
 * Keeps pooled objects in a plain array where null marks an empty slot. Get removes and returns
 * the first non-null entry, or null if there is none. Free fills the first null slot or grows the
 * array. Neither method takes a lock, so callers must hold one around each call.
 */
using System;
using System.Runtime.CompilerServices;

namespace Weldefen.Coolendar2Api.Client
{
    internal static class PoolHelper<T> where T : class
    {
        public static T Get(T[] pool)
        {
            if (pool == null)
                throw new ArgumentNullException(nameof(pool));

            for (var i = 0; i < pool.Length; i++)
            {
                if (pool[i] != null)
                {
                    var value = pool[i];
                    // Clearing the slot keeps the same object from being handed out twice.
                    pool[i] = null;
                    return value;
                }
            }

            // There is no available object in the pool.
            return null;
        }

        public static void Free(ref T[] pool, T value, int slotAllocationSize)
        {
            if (pool == null)
                throw new ArgumentNullException(nameof(pool));

            if (value == null)
                throw new ArgumentNullException(nameof(value));

            for (var i = 0; i < pool.Length; i++)
            {
                if (pool[i] == null)
                {
                    pool[i] = value;
                    return;
                }
            }

            // There is no available slot.
            // The pool will be expanded to accommodate a new object.
            var newPool = new T[pool.Length + slotAllocationSize];
            // Example: a full three-slot pool with slotAllocationSize 3 becomes six slots, with
            // the value at index 3 and indices 4 and 5 left empty. The ref parameter hands the new
            // array back to the caller.
            Array.Copy(pool, newPool, pool.Length);
            newPool[pool.Length] = value;
            pool = newPool;
        }
    }
}
