/*
 * Answers GetRealScheduleExWork with the real schedules that match an extended filter, which must
 * ask for repeats. The filter is copied, normalized, validated and frozen, and it keys
 * GetRealScheduleExCache. On a miss or ForceRefresh, the service is queried, and the results are
 * cast to Schedule, frozen and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
	/// <summary>
	/// Session 클래스의 Request 메소드들을 처리하기 위한 클래스.
	/// Thread-Safe하지 않고 Session 클래스를 구현하기 위한 부수적인 역할만을 수행하기 때문에
	/// Session 클래스의 내부 멤버로 인식하면 됨.
	/// </summary>
	internal partial class SessionWorkHandler : WorkHandler
	{
		#region GetRealScheduleExWork

		public void DoWork(GetRealScheduleExWork work)
		{
			if ((object)work == null) throw new ArgumentNullException("work");

			DoWorkAction(work, delegate()
			{
				if ((object)work.Filter == null) throw new ArgumentNullException("GetRealScheduleExWork.Filter");
				// A null RetrieveRepeat counts as false, so callers must set it to true
				// explicitly.
				if (work.Filter.RetrieveRepeat.GetValueOrDefault() == false) throw new ArgumentException("GetRealScheduleExWork.Filter.RetrieveRepeat == false");

				SetWorkActionState(work.IsBackground, ActionState.GetRealSchedule);

				var filter = WorkHandler.CopyNNormalizeNValidateNFreeze(work.Filter);

				IList<Schedule> realSchedules = null;

				if (work.ForceRefresh == false)
				{
					var kv = this.cacheManager.GetRealScheduleExCache.Find(filter);

					if (kv != null)
						realSchedules = kv.Value;
				}

				if (realSchedules == null)
				{
					// The request pairs the frozen copy, cast to ScheduleFilter, with the Query
					// taken from the caller's original filter, and uses the Timeout.ShortFive
					// limit.
					var rawRealSchedules = DoWebServiceFunc(() => this.GetCoreClientEx(work).GetRealSchedule(
						new RealScheduleFilter(true) { SchFilter = (ScheduleFilter)filter, Query = work.Filter.Query }), Timeout.ShortFive);

					realSchedules = rawRealSchedules.Cast<Schedule>().ToArray();

					foreach (var item in realSchedules) item.Freeze();

					// Cached under the frozen copy, so later edits to the caller's filter cannot
					// change the key.
					this.cacheManager.GetRealScheduleExCache.Add(filter, realSchedules);
				}

				work.InvokeCallback(new AsyncEndedEventArgs<IList<Schedule>>(Result: realSchedules));
			});
		}

		#endregion
	}
}
