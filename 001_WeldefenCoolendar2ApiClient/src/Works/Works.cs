/*
 * Parameter holders for requests on tasks, schedules, calendars, users, ranks and groups. Each
 * class only records its constructor inputs in properties that are set once, and passes the
 * callback and flags to its base. Read works derive from CoreAuthenticationRequiredGetWork<T> and
 * also accept forceRefresh. Delete and edit works derive from CoreAuthenticationRequiredWork<T>
 * and do not. The type argument is the result type given to the callback through
 * AsyncEndedEventArgs<T>: int for counts and deletes, IList<int> for edits, and an IList of
 * entities for lookups and lists.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Count form of GetTaskExWork: it takes the same filter and security filter but no range or
	/// sort, and yields an int.
	/// </summary>
	internal class GetTaskCountExWork : CoreAuthenticationRequiredGetWork<int>
	{
		/// <summary>
		/// The callback defaults to null and both flags default to false, so a caller may pass only
		/// the filters. The three optional values go straight to the base constructor unchanged.
		/// </summary>
		public GetTaskCountExWork(TaskFilter filter, TaskSecurityFilter securityFilter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// Both filters are stored as given, with no null check, and the private setters keep
			// them fixed after construction.
			Filter = filter;
			SecurityFilter = securityFilter;
		}

		public TaskFilter Filter { get; private set; }
		public TaskSecurityFilter SecurityFilter { get; private set; }
	}

	/// <summary>
	/// The same as GetTaskCountExWork without the security filter.
	/// </summary>
	internal class GetTaskCountWork : CoreAuthenticationRequiredGetWork<int>
	{
		public GetTaskCountWork(TaskFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			Filter = filter;
		}

		public TaskFilter Filter { get; private set; }
	}

	/// <summary>
	/// Paged and sorted task list. Range and Sort default to null when omitted and are kept as
	/// null, because nothing in this class substitutes a default.
	/// </summary>
	internal class GetTaskExWork : CoreAuthenticationRequiredGetWork<IList<Task>>
	{
		public GetTaskExWork(TaskFilter filter, TaskSecurityFilter securityFilter, Range range = null,
							Sort<TaskSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Task>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			Filter = filter;
			SecurityFilter = securityFilter;
			Range = range;
			Sort = sort;
		}
		public TaskFilter Filter { get; private set; }
		public TaskSecurityFilter SecurityFilter { get; private set; }
		public Weldefen.CoolendarCommonApi.DataContracts.Range Range { get; private set; }
		public Sort<TaskSortTarget> Sort { get; private set; }
	}

	/// <summary>
	/// Task list without the security filter, otherwise mirroring GetTaskExWork.
	/// </summary>
	internal class GetTaskWork : CoreAuthenticationRequiredGetWork<IList<Task>>
	{
		public GetTaskWork(TaskFilter filter, Range range = null,
							Sort<TaskSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Task>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			Filter = filter;
			Range = range;
			Sort = sort;
		}
		public TaskFilter Filter { get; private set; }
		public Weldefen.CoolendarCommonApi.DataContracts.Range Range { get; private set; }
		public Sort<TaskSortTarget> Sort { get; private set; }
	}

	/// <summary>
	/// User lookup by integer keys. The caller's list is stored by reference, so later changes to
	/// it are visible through UserKeys.
	/// </summary>
	internal class GetUserByKeyWork : CoreAuthenticationRequiredGetWork<IList<User>>
	{
		public GetUserByKeyWork(IList<int> userKeys, Action<AsyncEndedEventArgs<IList<User>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			UserKeys = userKeys;
		}

		public IList<int> UserKeys { get; private set; }
	}

	/// <summary>
	/// Delete by keys. The result is a single int, whereas the edit works return an
	/// IList&lt;int&gt;.
	/// </summary>
	internal class DeleteTaskWork : CoreAuthenticationRequiredWork<int>
	{
		/// <summary>
		/// Only the callback and isBackground reach the base, because the write works have no
		/// forceRefresh parameter.
		/// </summary>
		public DeleteTaskWork(IList<int> taskKeys, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			TaskKeys = taskKeys;
		}

		public IList<int> TaskKeys { get; private set; }
	}
	/// <summary>
	/// Edit takes whole Task objects rather than keys and completes with an IList&lt;int&gt;.
	/// </summary>
	internal class EditTaskWork : CoreAuthenticationRequiredWork<IList<int>>
	{
		public EditTaskWork(IList<Task> tasks, Action<AsyncEndedEventArgs<IList<int>>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			Tasks = tasks;
		}

		public IList<Task> Tasks { get; private set; }
	}

	/// <summary>
	/// Task lookup by keys. It has the same result type as GetTaskWork but selects by key instead
	/// of by filter.
	/// </summary>
	internal class GetTaskByKeyWork : CoreAuthenticationRequiredGetWork<IList<Task>>
	{
		public GetTaskByKeyWork(IList<int> taskKeys, Action<AsyncEndedEventArgs<IList<Task>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			TaskKeys = taskKeys;
		}

		public IList<int> TaskKeys { get; private set; }
	}

	/// <summary>
	/// Schedule counterpart of DeleteTaskWork, with the same base and the same int result.
	/// </summary>
	internal class DeleteScheduleWork : CoreAuthenticationRequiredWork<int>
	{
		public DeleteScheduleWork(IList<int> scheduleKeys, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			ScheduleKeys = scheduleKeys;
		}

		public IList<int> ScheduleKeys { get; private set; }
	}
	/// <summary>
	/// Schedule counterpart of EditTaskWork, taking Schedule objects and yielding IList&lt;int&gt;.
	/// </summary>
	internal class EditScheduleWork : CoreAuthenticationRequiredWork<IList<int>>
	{
		public EditScheduleWork(IList<Schedule> schedules, Action<AsyncEndedEventArgs<IList<int>>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			Schedules = schedules;
		}

		public IList<Schedule> Schedules { get; private set; }
	}

	/// <summary>
	/// Schedule lookup by keys, and a read work, so it also accepts forceRefresh.
	/// </summary>
	internal class GetScheduleByKeyWork : CoreAuthenticationRequiredGetWork<IList<Schedule>>
	{
		public GetScheduleByKeyWork(IList<int> scheduleKeys, Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			ScheduleKeys = scheduleKeys;
		}

		public IList<int> ScheduleKeys { get; private set; }
	}

	/// <summary>
	/// Calendar counterpart of DeleteTaskWork.
	/// </summary>
	internal class DeleteCalendarWork : CoreAuthenticationRequiredWork<int>
	{
		public DeleteCalendarWork(IList<int> calendarKeys, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			CalendarKeys = calendarKeys;
		}

		public IList<int> CalendarKeys { get; private set; }
	}
	/// <summary>
	/// Calendar counterpart of EditTaskWork, taking Calendar objects.
	/// </summary>
	internal class EditCalendarWork : CoreAuthenticationRequiredWork<IList<int>>
	{
		public EditCalendarWork(IList<Calendar> calendars, Action<AsyncEndedEventArgs<IList<int>>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			Calendars = calendars;
		}

		public IList<Calendar> Calendars { get; private set; }
	}

	/// <summary>
	/// Calendar lookup by keys, with forceRefresh passed to the read base.
	/// </summary>
	internal class GetCalendarByKeyWork : CoreAuthenticationRequiredGetWork<IList<Calendar>>
	{
		public GetCalendarByKeyWork(IList<int> calendarKeys, Action<AsyncEndedEventArgs<IList<Calendar>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			CalendarKeys = calendarKeys;
		}

		public IList<int> CalendarKeys { get; private set; }
	}

	/// <summary>
	/// Count of users for a UserFilter. It pairs with GetUserWork, which takes the same filter plus
	/// range and sort.
	/// </summary>
	internal class GetUserCountWork : CoreAuthenticationRequiredGetWork<int>
	{
		public GetUserCountWork(UserFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			Filter = filter;
		}

		public UserFilter Filter { get; private set; }
	}

	/// <summary>
	/// User list by filter. Sort is typed by UserSortTarget, so only user sort targets can be given
	/// here.
	/// </summary>
	internal class GetUserWork : CoreAuthenticationRequiredGetWork<IList<User>>
	{
		public GetUserWork(UserFilter filter, Range range = null,
							Sort<UserSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<User>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			Filter = filter;
			Range = range;
			Sort = sort;
		}
		public UserFilter Filter { get; private set; }
		public Weldefen.CoolendarCommonApi.DataContracts.Range Range { get; private set; }
		public Sort<UserSortTarget> Sort { get; private set; }
	}

	/// <summary>
	/// Rank lookup by keys, yielding Rank objects.
	/// </summary>
	internal class GetRankByKeyWork : CoreAuthenticationRequiredGetWork<IList<Rank>>
	{
		public GetRankByKeyWork(IList<int> rankKeys, Action<AsyncEndedEventArgs<IList<Rank>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			RankKeys = rankKeys;
		}

		public IList<int> RankKeys { get; private set; }
	}

	/// <summary>
	/// Count of ranks for a RankFilter. It pairs with GetRankWork.
	/// </summary>
	internal class GetRankCountWork : CoreAuthenticationRequiredGetWork<int>
	{
		public GetRankCountWork(RankFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			Filter = filter;
		}

		public RankFilter Filter { get; private set; }
	}

	/// <summary>
	/// Takes rank keys like GetRankByKeyWork but yields RankPath items instead of Rank.
	/// </summary>
	internal class GetRankPathWork : CoreAuthenticationRequiredGetWork<IList<RankPath>>
	{
		public GetRankPathWork(IList<int> rankKeys, Action<AsyncEndedEventArgs<IList<RankPath>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			RankKeys = rankKeys;
		}

		public IList<int> RankKeys { get; private set; }
	}

	/// <summary>
	/// Rank list by filter, with optional range and a sort typed by RankSortTarget.
	/// </summary>
	internal class GetRankWork : CoreAuthenticationRequiredGetWork<IList<Rank>>
	{
		public GetRankWork(RankFilter filter, Range range = null,
							Sort<RankSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Rank>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			Filter = filter;
			Range = range;
			Sort = sort;
		}

		public RankFilter Filter { get; private set; }
		public Weldefen.CoolendarCommonApi.DataContracts.Range Range { get; private set; }
		public Weldefen.CoolendarCommonApi.DataContracts.Sort<RankSortTarget> Sort { get; private set; }
	}

	/// <summary>
	/// Takes group keys and yields GroupPath items, parallel to GetRankPathWork.
	/// </summary>
	internal class GetGroupPathWork : CoreAuthenticationRequiredGetWork<IList<GroupPath>>
	{
		public GetGroupPathWork(IList<int> groupKeys, Action<AsyncEndedEventArgs<IList<GroupPath>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			GroupKeys = groupKeys;
		}

		public IList<int> GroupKeys { get; private set; }
	}

	/// <summary>
	/// Group lookup by keys, yielding Group objects.
	/// </summary>
	internal class GetGroupByKeyWork : CoreAuthenticationRequiredGetWork<IList<Group>>
	{
		public GetGroupByKeyWork(IList<int> groupKeys, Action<AsyncEndedEventArgs<IList<Group>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			GroupKeys = groupKeys;
		}

		public IList<int> GroupKeys { get; private set; }
	}

	/// <summary>
	/// Group list by filter, with optional range and a sort typed by GroupSortTarget.
	/// </summary>
	internal class GetGroupWork : CoreAuthenticationRequiredGetWork<IList<Group>>
	{
		public GetGroupWork(GroupFilter filter, Range range = null,
							Sort<GroupSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Group>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			Filter = filter;
			Range = range;
			Sort = sort;
		}

		public GroupFilter Filter { get; private set; }
		public Range Range { get; private set; }
		public Sort<GroupSortTarget> Sort { get; private set; }
	}

	/// <summary>
	/// Count of groups for a GroupFilter. It pairs with GetGroupWork and takes the same filter
	/// without paging.
	/// </summary>
	internal class GetGroupCountWork : CoreAuthenticationRequiredGetWork<int>
	{
		public GetGroupCountWork(GroupFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			Filter = filter;
		}

		public GroupFilter Filter { get; private set; }
	}
}
