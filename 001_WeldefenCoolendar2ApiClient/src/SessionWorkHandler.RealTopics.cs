/*
 * Serves topic reads. GetRealTopic fetches the topics for a caller's filter and caches them per
 * filter. GetSyncRealTopic fetches the topics for the session's sync period and keeps the last
 * list so it can raise added and deleted events. Both consult a cache unless ForceRefresh is set,
 * freeze every fetched topic, and store the result in GetRealTopicCache under a frozen filter.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Client.Tags;

namespace Weldefen.Coolendar2Api.Client
{
	/// <summary>
	/// Session 클래스의 Request 메소드들을 처리하기 위한 클래스.
	/// Thread-Safe하지 않고 Session 클래스를 구현하기 위한 부수적인 역할만을 수행하기 때문에
	/// Session 클래스의 내부 멤버로 인식하면 됨.
	/// </summary>
	internal partial class SessionWorkHandler : WorkHandler
	{
		#region RealTopic Topic

		#region GetRealTopic

		public void DoWork(GetRealTopicWork work)
		{
			if ((object)work == null) throw new ArgumentNullException("work");

			DoWorkAction(work, delegate()
			{
				if ((object)work.Filter == null) throw new ArgumentNullException("GetRealTopicWork.Filter");

				SetWorkActionState(work.IsBackground, ActionState.GetRealTopic);

				// The frozen copy is used both for the request and as the cache key.
				var filter = CopyNNormalizeNValidateNFreeze(work.Filter);

				IList<Topic> result = null;

				if (work.ForceRefresh == false)
				{
					var kv = this.cacheManager.GetRealTopicCache.Find(filter);

					if (kv != null)
						result = kv.Value;
				}

				if (result == null)
				{
					result = DoWebServiceFunc(() => this.GetCoreClientEx(work).GetRealTopic(filter), -1);
					foreach (var item in result) item.Freeze();

					this.cacheManager.GetRealTopicCache.Add(filter, result);
				}

				work.InvokeCallback(new AsyncEndedEventArgs<IList<Topic>>(null, result));
			});
		}

		#endregion

		#region GetSyncRealTopic

		public void DoWork(GetSyncRealTopicWork work)
		{
			if ((object)work == null) throw new ArgumentNullException("work");

			DoWorkAction(work, delegate()
			{
				SetWorkActionState(work.IsBackground, ActionState.GetRealTopic);

				IList<Topic> syncRealTopics = null;

				if (work.ForceRefresh == false)
				{
					syncRealTopics = this.cacheManager.SyncRealTopicCache.Value;
				}

				if (syncRealTopics == null)
				{
					var period = GetSyncPeriod();

					// A missing start or end date in the sync period becomes the default DateTime
					// through GetValueOrDefault.
					var start = period.StartDate.GetValueOrDefault();
					var end = period.EndDate.GetValueOrDefault();

					syncRealTopics = DoWebServiceFunc(() => this.GetCoreClientEx(work).GetRealTopic(
						new RealTopicFilter(true) { StartDate = start, EndDate = end }), -1);
					foreach (var item in syncRealTopics) item.Freeze();

					// An equal, frozen filter is built for the cache key, so a later GetRealTopic
					// with the same dates can be answered from the cache.
					var filter = new RealTopicFilter(true) { StartDate = start, EndDate = end };
					filter.Freeze();

					this.cacheManager.GetRealTopicCache.Add(filter, syncRealTopics);
				}

				// Unlike the file-link sync, the swap and the diff also run on a cache hit, and in
				// that case the old and new lists are the same list.
				var prevCache = this.cacheManager.SyncRealTopicCache.Value;
				{
					this.cacheManager.SyncRealTopicCache.Value = syncRealTopics;
				}

				// With no change comparer and no change handler, only additions and deletions are
				// reported. Matching uses the topic's own Equals, so an edited topic does not pair
				// with its old version.
				FindDifference
				(
					syncRealTopics,
					prevCache,
					(x, y) => x.Equals(y),
					null,
					item => this.session.Raise(new StateChangedEventArgs(StateType.Topic, TagType.TopicAdded, new TopicAddedTag(item, true))),
					null,
					item => this.session.Raise(new StateChangedEventArgs(StateType.Topic, TagType.TopicDeleted, new TopicDeletedTag(item, true)))
				);

				work.InvokeCallback(new AsyncEndedEventArgs<IList<Topic>>(null, syncRealTopics));
			});
		}

		#endregion

		#endregion
	}
}
