/*
 * File link list cache with the two-minute default lifetime. A refresh queues a
 * GetSyncFileLinkWork on the session, and its callback ignores the argument and releases the
 * pending-request flag.
 */
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using System;
using System.Collections.Generic;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class SyncFileLinkCache : SingleCache<IList<FileLink>>
    {
        public SyncFileLinkCache(Session session)
        {
            this.session = session;
        }


        private Session session;
        protected override void SynchronizeCore(Action callback)
        {
            this.session.Enqueue(new GetSyncFileLinkWork((e) => {
                callback();
            }, true, true));
        }
    }
}
