/*
 * Calendar user setting list cache using the two-minute default lifetime. Refreshing queues a
 * GetSyncCalendarUserSettingWork on the session, whose callback only releases the pending-request
 * flag.
 */
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using System;
using System.Collections.Generic;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class SyncCalendarUserSettingCache : SingleCache<IList<CalendarUserSetting>>
    {
        public SyncCalendarUserSettingCache(Session session)
        {
            this.session = session;
        }


        private Session session;
        protected override void SynchronizeCore(Action callback)
        {
            this.session.Enqueue(new GetSyncCalendarUserSettingWork((e) => {
                callback();
            }, true, true));
        }
    }
}
