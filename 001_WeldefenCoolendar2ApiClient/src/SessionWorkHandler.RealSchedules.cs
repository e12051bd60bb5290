/*
 * Fetches real schedules for three kinds of work, each run inside DoWorkAction. The two plain
 * variants freeze a copy of the caller's filter and look it up in a filter-keyed cache unless
 * ForceRefresh is set. On a miss they call the web service, cache the whole list, and freeze and
 * cache each schedule by its Key. They then hand the list to the work's callback. The sync variant
 * first loads calendar user settings through a nested work and builds its own filter from the sync
 * period. It then diffs the fresh list against the previous sync snapshot and raises added,
 * changed and deleted state events.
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
	internal partial class SessionWorkHandler : WorkHandler
	{
		///////////////////////////////////////////////////////////////////
		// Calendar

		public void DoWork( GetRealScheduleExWork work )
		{
			if ( work == null ) throw new ArgumentNullException( "work" );

			this.DoWorkAction( work, delegate
			{
				if ( work.Filter == null ) throw new ArgumentNullException( "GetRealScheduleExWork.Filter" );

				this.SetWorkActionState( work.IsBackground, ActionState.GetRealScheduleEx );

				// The frozen copy, not work.Filter, becomes the cache key, so later changes the
				// caller makes to its filter cannot alter a stored key.
				RealScheduleFilter filter = work.Filter.CopyNNormalizeNValidateNFreeze();
				ScheduleSecurityFilter securityFilter = work.SecurityFilter.CopyNNormalizeNValidateNFreeze();

				IList<Schedule> scheduleList = null;

				CacheKey<RealScheduleFilter, ScheduleSecurityFilter> cacheKey = CacheKey.Create( filter, securityFilter );

				if ( !work.ForceRefresh )
				{
					var cache = this.cacheManager.GetRealScheduleExCache.Find( cacheKey );

					if ( cache != null )
					{
						scheduleList = cache.Value;
						// The cached list is passed with its keys to ReplaceWithCache along with
						// the per-key schedule cache, which the fetch path below keeps filled.
						scheduleList = ReplaceWithCache( scheduleList.Select( p => p.Key ), scheduleList, this.cacheManager.GetScheduleByKeyCache );
					}
				}

				// Still null when ForceRefresh is set or the lookup missed.
				if ( scheduleList == null )
				{
					scheduleList = this.DoWebServiceFunc( () => this.GetCoreClientEx( work ).GetRealScheduleEx( filter, securityFilter ) );

					this.cacheManager.GetRealScheduleExCache.Add( cacheKey, scheduleList );

					foreach ( Schedule p in scheduleList )
					{
						// Each schedule is frozen before it goes into the shared per-key cache.
						p.Freeze();
						this.cacheManager.GetScheduleByKeyCache.Add( p.Key, p );
					}
				}

				// A null error argument marks the result as a success.
				work.InvokeCallback( new AsyncEndedEventArgs<IList<Schedule>>( null, scheduleList ) );
			} );
		}

		public void DoWork( GetRealScheduleWork work )
		{
			if ( work == null ) throw new ArgumentNullException( "work" );

			this.DoWorkAction( work, delegate
			{
				if ( work.Filter == null ) throw new ArgumentNullException( "GetRealScheduleWork.Filter" );

				this.SetWorkActionState( work.IsBackground, ActionState.GetRealSchedule );

				RealScheduleFilter filter = work.Filter.CopyNNormalizeNValidateNFreeze();

				IList<Schedule> scheduleList = null;

				if ( !work.ForceRefresh )
				{
					var cache = this.cacheManager.GetRealScheduleCache.Find( filter );

					if ( cache != null )
					{
						scheduleList = cache.Value;
						scheduleList = ReplaceWithCache( scheduleList.Select( p => p.Key ), scheduleList, this.cacheManager.GetScheduleByKeyCache );
					}
				}

				if ( scheduleList == null )
				{
					scheduleList = this.DoWebServiceFunc( () => this.GetCoreClientEx( work ).GetRealSchedule( filter ) );

					this.cacheManager.GetRealScheduleCache.Add( filter, scheduleList );

					foreach ( Schedule p in scheduleList )
					{
						p.Freeze();
						this.cacheManager.GetScheduleByKeyCache.Add( p.Key, p );
					}
				}

				work.InvokeCallback( new AsyncEndedEventArgs<IList<Schedule>>( null, scheduleList ) );
			} );
		}

		public void DoWork( GetSyncRealScheduleWork work )
		{
			if ( work == null ) throw new ArgumentNullException( "work" );

			this.DoWorkAction( work, delegate
			{
				// The settings callback runs inside the nested DoWork. This code reads its
				// captured values right after that call, so it relies on the callback having run
				// by then. A failure is stored here and rethrown below.
				Exception exception = null;

				IList<Int32> calendarKeys = null;
				IList<Int32> excludedCalendarKeys = null;

				this.DoWork( new GetSyncCalendarUserSettingWork( ( AsyncEndedEventArgs<IList<CalendarUserSetting>> e ) =>
				{
					if ( !e.IsSuccess )
					{
						exception = e.Error;
						return;
					}

					// Settings split by IsInUse, e.g. calendar 3 in use and 7 not gives
					// calendarKeys [3] and excludedCalendarKeys [7].
					calendarKeys = e.Result.Where( p => p.IsInUse ).Select( p => p.CalendarKey ).ToArray();
					excludedCalendarKeys = e.Result.Where( p => !p.IsInUse ).Select( p => p.CalendarKey ).ToArray();
				}, work.IsBackground, false ) );

				if ( exception != null ) throw exception;

				this.SetWorkActionState( work.IsBackground, ActionState.GetRealSchedule );

				PeriodOffset syncPeriod = GetSyncPeriod();

				Period period = new Period( syncPeriod );

				// When no calendar is excluded, IncludedKeys is null. Otherwise it lists only the
				// in-use calendars.
				RealScheduleFilter filter = new RealScheduleFilter( true )
				{
					CalendarFilter = new ScheduleCalendarFilter( true )
										{
											// 사용 O: 사용자가 숨겨놓은 것만 뺸 나머지 모두
											// 사용 X: 사용자의 설정 - 비공개 캘린더 가져오지 않음
											IncludedKeys = excludedCalendarKeys.Any() ? calendarKeys : null,
											ExcludedKeys = excludedCalendarKeys
										},

					StartDate = syncPeriod.StartDate.Value,
					EndDate = syncPeriod.EndDate.Value
				};

				// The filter is frozen before it is compared with and stored as the key of the
				// sync snapshot.
				filter.Freeze();

				IList<Schedule> scheduleList = null;

				if ( !work.ForceRefresh )
				{
					KeyValue<RealScheduleFilter, IList<Schedule>> cache = this.cacheManager.SyncRealScheduleCache.Value;

					// The snapshot is reused only when its filter equals this one. A new sync
					// period or changed calendar settings therefore forces a fetch.
					if ( cache != null && cache.Key.Equals( filter ) )
					{
						scheduleList = cache.Value;

						if ( scheduleList != null )
							scheduleList = ReplaceWithCache( scheduleList.Select( p => p.Key ), scheduleList, this.cacheManager.GetScheduleByKeyCache );
					}
				}

				if ( scheduleList == null )
				{
					// 여기서 [일반 사용자 세션]으로 동기화 혹은 조회 요청시, 반대쪽(공개 혹은 비공개) 일정들까지 반환할 수 있는 여지가 남아 있다.
					// 클라이언트에서 이를 필터링 처리해줘야 한다. (또는 클라이언트의 정책 변경이 수반되어 필터링이 불가하게 되어야 한다.)
					// 한편으로, SessionWorkHandler.DoWork( GetRealScheduleExWork )의 동작 방식과 같이 CalendarFilter 값을 기준으로 안보일 수 있지만,
					// 현재의 일반 사용자 접속에서의 동기화 케이스는 보여줘선 안되는 일정을 반환한다. 즉, 이러한 필터링 방식들을 이용해야 한다.
					scheduleList = this.DoWebServiceFunc( () => this.GetCoreClientEx( work ).GetRealSchedule( filter ) );

					// The list is also stored in GetRealScheduleCache, so a GetRealScheduleWork
					// with an equal filter can hit it.
					this.cacheManager.GetRealScheduleCache.Add( filter, scheduleList );

					foreach ( Schedule p in scheduleList )
					{
						p.Freeze();
						this.cacheManager.GetScheduleByKeyCache.Add( p.Key, p );
					}

					// The previous snapshot is read before being replaced, because the diff below
					// compares against it.
					var lastCache = this.cacheManager.SyncRealScheduleCache.Value;

					this.cacheManager.SyncRealScheduleCache.Value = new KeyValue<RealScheduleFilter, IList<Schedule>>( filter, scheduleList );

					// Schedules are paired by Key and compared with Equals. The three callbacks
					// raise added, changed and deleted events, and a deletion carries only the
					// key. With no earlier snapshot, null is passed as the old list.
					FindDifference( scheduleList, lastCache != null ? lastCache.Value : null,
						( x, y ) => x.Key.CompareTo( y.Key ) == 0,
						( x, y ) => x.Equals( y ),
						item => this.session.Raise( new StateChangedEventArgs( StateType.Schedule, TagType.ScheduleAdded, new ScheduleAddedTag( item, true ) ) ),
						item => this.session.Raise( new StateChangedEventArgs( StateType.Schedule, TagType.ScheduleChanged, new ScheduleChangedTag( item, true ) ) ),
						item => this.session.Raise( new StateChangedEventArgs( StateType.Schedule, TagType.ScheduleDeleted, new ScheduleDeletedTag( item.Key, true ) ) )
						);
				}

				work.InvokeCallback( new AsyncEndedEventArgs<IList<Schedule>>( null, scheduleList ) );
			} );
		}
	}
}
