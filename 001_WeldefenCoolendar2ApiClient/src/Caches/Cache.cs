/*
 * Abstract root shared by the sweep-based caches and the self-refreshing caches.
 */
namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal abstract class Cache
    {
        protected Cache()
        {
        }
    }
}
