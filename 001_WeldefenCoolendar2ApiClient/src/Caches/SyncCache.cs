/*
 * Base for caches that report their own staleness and start their own refresh through Synchronize.
 */
namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal abstract class SyncCache : Cache
    {
        protected SyncCache()
        {
        }


        public abstract bool IsExpired { get; }


        public abstract bool Synchronize();
    }
}
