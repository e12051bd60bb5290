/*
 * Holds one initialization configuration for a fixed lifetime; it is filled by assignment and
 * emptied by Sweep or Clear.
 */
using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class InitializationConfigCache : SingleExpiryCache<InitializationConfig>
    {
        public InitializationConfigCache(int expiryMilliseconds) : base(expiryMilliseconds)
		{

		}
    }
}
