/*
 * Caches a RealScheduleFilter paired with its schedule list, using the two-minute default
 * lifetime. Refreshing queues a GetSyncRealScheduleWork on the session, whose callback only clears
 * the pending-request flag.
 */
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using System;
using System.Collections.Generic;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class SyncRealScheduleCache : SingleCache<KeyValue<RealScheduleFilter, IList<Schedule>>>
    {
        public SyncRealScheduleCache(Session session)
        {
            this.session = session;
        }


        private Session session;
        protected override void SynchronizeCore(Action callback)
        {
            this.session.Enqueue(new GetSyncRealScheduleWork((e) => {
                callback();
            }, true, true));
        }
    }
}
