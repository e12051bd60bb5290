/*
 * Calendar list cache with the two-minute default lifetime. A refresh queues a GetSyncCalendarWork
 * on the session, and the work's callback ignores its argument and clears the pending-request
 * flag.
 */
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using System;
using System.Collections.Generic;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class SyncCalendarCache : SingleCache<IList<Calendar>>
    {
        public SyncCalendarCache(Session session)
        {
            this.session = session;
        }


        private Session session;
        protected override void SynchronizeCore(Action callback)
        {
            this.session.Enqueue(new GetSyncCalendarWork((e) => {
                callback();
            }, true, true));
        }
    }
}
