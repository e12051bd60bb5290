/*
 * Caches a RealScheduleFilter paired with its schedule user setting list, under the two-minute
 * default lifetime. A refresh queues a GetSyncRealScheduleUserSettingWork on the session, and its
 * callback only releases the pending-request flag.
 */
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using System;
using System.Collections.Generic;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class SyncRealScheduleUserSettingCache : SingleCache<KeyValue<RealScheduleFilter, IList<ScheduleUserSetting>>>
    {
        public SyncRealScheduleUserSettingCache(Session session)
        {
            this.session = session;
        }


        private Session session;
        protected override void SynchronizeCore(Action callback)
        {
            this.session.Enqueue(new GetSyncRealScheduleUserSettingWork((e) => {
                callback();
            }, true, true));
        }
    }
}
