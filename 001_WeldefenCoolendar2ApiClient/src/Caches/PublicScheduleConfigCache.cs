/*
 * Refreshes the public schedule configuration by queuing a GetPublicScheduleConfigWork on the
 * session. The lambda given to the work drops its argument and only clears the pending-request
 * flag kept by SingleCache.
 */
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using System;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class PublicScheduleConfigCache : SingleCache<PublicScheduleConfig>
    {
        public PublicScheduleConfigCache(Session session, int expiryMilliseconds) : base(expiryMilliseconds)
        {
            this.session = session;
        }


        private Session session;
        protected override void SynchronizeCore(Action callback)
        {
            this.session.Enqueue(new GetPublicScheduleConfigWork((_) => { callback(); }, true, true));
        }
    }
}
