/*
 * Holds one schedule editor configuration for a fixed lifetime; it is filled by assignment and
 * emptied by Sweep or Clear.
 */
using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class ScheduleEditorConfigCache : SingleExpiryCache<ScheduleEditorConfig>
    {
        public ScheduleEditorConfigCache(int expiryMilliseconds)
            : base(expiryMilliseconds)
        {

        }
    }
}
