/*
 * Base for caches that drop expired entries on demand through Sweep and empty completely through
 * Clear.
 */
namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal abstract class ExpiryCache : Cache
    {
        protected ExpiryCache()
        {
        }


        public abstract int Sweep(int sweepCount = int.MaxValue);
        public abstract void Clear();
    }
}
