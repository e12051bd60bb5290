/*
 * Hands out reusable 10 KB byte arrays: Get takes back a buffer returned through Free, and Free
 * stores one in a shared three-slot array that grows by three when full. The lock serializes both
 * calls because PoolHelper changes that array in place.
 */
namespace Weldefen.Coolendar2Api.Client
{
    internal static class DownloadBufferPool
    {
        private const int BufferSize = 10 * 1024; // 10K
        private const int SlotAllocationSize = 3;
        private static byte[][] Pool = new byte[SlotAllocationSize][];
        private static object PoolLock = new object();

        public static byte[] Get()
        {
            lock (PoolLock)
            {
                var data = PoolHelper<byte[]>.Get(Pool);
                if (data != null)
                    return data;
            }

            // When the pool is empty, a fresh buffer is allocated outside the lock.
            return new byte[BufferSize];
        }

        public static void Free(byte[] value)
        {
            lock (PoolLock)
            {
                PoolHelper<byte[]>.Free(ref Pool, value, SlotAllocationSize);
            }
        }
    }
}
