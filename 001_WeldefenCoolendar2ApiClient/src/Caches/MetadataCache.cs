/*
 * Refreshes the core metadata by queuing a GetMetadataWork on the session. The work's callback
 * ignores its argument and only clears SingleCache's pending-request flag.
 */
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using System;

namespace Weldefen.Coolendar2Api.Client.Caches
{
    internal class MetadataCache : SingleCache<CoreMetadata>
    {
        public MetadataCache(Session session, int expiryMilliseconds)
            : base(expiryMilliseconds)
        {
            this.session = session;
        }


        private Session session;
        protected override void SynchronizeCore(Action callback)
        {
            this.session.Enqueue(new GetMetadataWork((_) => { callback(); }, true, true));
        }
    }
}
