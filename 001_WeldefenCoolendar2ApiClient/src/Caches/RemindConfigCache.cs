/*
 * Refreshes the remind configuration by queuing a GetRemindConfigWork on the session. Its callback
 * discards the work's argument and only releases the pending-request flag held by SingleCache.
 */
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using System;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class RemindConfigCache : SingleCache<RemindConfig>
    {
        public RemindConfigCache(Session session, int expiryMilliseconds)
            : base(expiryMilliseconds)
        {
            this.session = session;
        }


        private Session session;
        protected override void SynchronizeCore(Action callback)
        {
            this.session.Enqueue(new GetRemindConfigWork((_) => { callback(); }, true, true));
        }
    }
}
