using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
	/// <summary>
	/// Provides access to the authority confirmation.
	/// </summary>
	public static class Authorizer
	{
		/// <summary>
		/// Returns true only if every calendar in the list is owned by userKey. An empty list
		/// yields true, although the public callers return before reaching this for empty input.
		/// </summary>
		static bool IsOwnerOf(int userKey, IList<Calendar> calendars)
		{
			foreach (var cln in calendars)
			{
				if (cln.OwnerKey != userKey) return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only if every schedule is owned by userKey. An empty list yields true.
		/// </summary>
		static bool IsOwnerOf(int userKey, IList<Schedule> schedules)
		{
			foreach (var sch in schedules)
			{
				if (sch.OwnerKey != userKey) return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only if every task is owned by userKey. An empty list yields true.
		/// </summary>
		static bool IsOwnerOf(int userKey, IList<Task> tasks)
		{
			foreach (var tsk in tasks)
			{
				if (tsk.OwnerKey != userKey) return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only if every folder is owned by userKey. An empty list yields true.
		/// </summary>
		static bool IsOwnerOf(int userKey, IList<Folder> folders)
		{
			foreach (var fld in folders)
			{
				if (fld.OwnerKey != userKey) return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only if every file link is owned by userKey. An empty list yields true.
		/// Callers rely on the all-or-nothing result and fall back to a per-link check when it is
		/// false.
		/// </summary>
		static bool IsOwnerOf(int userKey, IList<FileLink> fileLinks)
		{
			foreach (var fil in fileLinks)
			{
				if (fil.OwnerKey != userKey) return false;
			}
			return true;
		}

		/// <summary>
		/// True when any group on any standing's GroupPath appears in the calendar's SharedGroups
		/// with the Write flag set. An authority that combines Write with other flags also
		/// qualifies, because HasFlag tests only the Write bits.
		/// </summary>
		static bool HasAuthorityToWriteSchedule(IList<ExpandedStanding> standings, Calendar calendar)
		{
			foreach (var standing in standings)
			{
				// Every group along the path is tried, so a share granted to any group in the path
				// grants write.
				foreach (var grp in standing.GroupPath)
				{
					if (calendar.SharedGroups.Any(p => (p.GroupKey == grp.Key) && p.Authority.HasFlag(CalendarAuthority.Write)))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Gets whether the specified user has authority to change the calendars schedule collection.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static bool CanBeScheduleCalendar(int userKey, bool isAdmin, IList<ExpandedStanding> standings, IList<Calendar> calendars)
		{
			if (calendars == null) throw new ArgumentNullException("calendars");

			// An empty list is permitted before the admin and sharing checks, so even a non-admin
			// gets true for no calendars.
			if (!calendars.Any()) return true;

			// Admins return before any calendar element is read.
			if (isAdmin) return true;

			// Every calendar must pass on its own. One failing calendar makes the whole call
			// false.
			foreach (var calendar in calendars)
			{
				// A calendar may be granted by ownership, by a direct user share with Write, or by
				// a group share. The checks run cheapest first.
				if (userKey != calendar.OwnerKey)
				{
					if (!calendar.SharedUsers.Any(p => (p.UserKey == userKey) && p.Authority.HasFlag(CalendarAuthority.Write)))
					{
						// A null standings argument disables the group route, so a non-owner
						// without a direct Write share is refused.
						if (standings == null || !HasAuthorityToWriteSchedule(standings, calendar)) return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Gets whether the specified user has authority to change the calendars schedule collection.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static bool CanBeScheduleCalendar(Identity identity, IList<ExpandedStanding> standings, IList<Calendar> calendars)
		{
			// Without an identity the answer is false, even for an empty list, because this check
			// runs before the empty-list check in the overload it calls.
			if (identity == null) return false;
			return CanBeScheduleCalendar(identity.Key, identity.IsAdmin, standings, calendars);
		}
		/// <summary>
		/// Gets whether the specified user has authority to change the calendars schedule collection.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static bool CanBeScheduleCalendar(int userKey, bool isAdmin, IList<ExpandedStanding> standings, Calendar calendar)
		{
			// The single-calendar form wraps the calendar in a one-element array and follows the
			// list rules.
			return CanBeScheduleCalendar(userKey, isAdmin, standings, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to change the calendars schedule collection.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static bool CanBeScheduleCalendar(Identity identity, IList<ExpandedStanding> standings, Calendar calendar)
		{
			return CanBeScheduleCalendar(identity, standings, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to change the calendars schedule collection.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static void ValidateBeScheduleCalendar(int userKey, bool isAdmin, IList<ExpandedStanding> standings, IList<Calendar> calendars)
		{
			if (!CanBeScheduleCalendar(userKey, isAdmin, standings, calendars))
			{
				// A count above 1 selects the plural message. An empty list never reaches here,
				// since it always passes. A null list throws ArgumentNullException inside the Can
				// call before Count is read.
				throw new Exception(calendars.Count > 1
					? Properties.Resources.Authorizer_S_SomeCalendarCanNotBeScheduleCalendar
					: Properties.Resources.Authorizer_S_CalendarCanNotBeScheduleCalendar
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to change the calendars schedule collection.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static void ValidateBeScheduleCalendar(Identity identity, IList<ExpandedStanding> standings, IList<Calendar> calendars)
		{
			// A missing identity raises the sign-in message rather than the authority message.
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateBeScheduleCalendar(identity.Key, identity.IsAdmin, standings, calendars);
		}

		/// <summary>
		/// Gets whether the specified user has authority to change the calendars schedule collection.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static void ValidateBeScheduleCalendar(int userKey, bool isAdmin, IList<ExpandedStanding> standings, Calendar calendar)
		{
			ValidateBeScheduleCalendar(userKey, isAdmin, standings, new[] { calendar });
		}
		/// <summary>
		/// Gets whether the specified user has authority to change the calendars schedule collection.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static void ValidateBeScheduleCalendar(Identity identity, IList<ExpandedStanding> standings, Calendar calendar)
		{
			ValidateBeScheduleCalendar(identity, standings, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the calendars.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static bool CanEditCalendar(int userKey, bool isAdmin, IList<Calendar> calendars)
		{
			// Editing a calendar requires ownership or admin rights only. Sharing with Write does
			// not grant it, unlike CanBeScheduleCalendar.
			if (calendars == null) throw new ArgumentNullException("calendars");

			// An empty list is always allowed, even for a non-admin.
			if (!calendars.Any()) return true;

			if (isAdmin) return true;

			if (!IsOwnerOf(userKey, calendars)) return false;

			return true;
		}
		/// <summary>
		/// Gets whether the specified user has authority to edit the calendars.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static bool CanEditCalendar(Identity identity, IList<Calendar> calendars)
		{
			// A null identity yields false rather than throwing.
			if (identity == null) return false;
			return CanEditCalendar(identity.Key, identity.IsAdmin, calendars);
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the calendars.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static bool CanEditCalendar(int userKey, bool isAdmin, Calendar calendar)
		{
			return CanEditCalendar(userKey, isAdmin, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the calendars.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static bool CanEditCalendar(Identity identity, Calendar calendar)
		{
			return CanEditCalendar(identity, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the calendars.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static void ValidateEditCalendar(int userKey, bool isAdmin, IList<Calendar> calendars)
		{
			if (!CanEditCalendar(userKey, isAdmin, calendars))
			{
				// A count above 1 selects the plural message. Null or empty lists never reach this
				// line.
				throw new Exception(calendars.Count > 1
					? Properties.Resources.Authorizer_S_NoAuthorityToEditSomeCalendar
					: Properties.Resources.Authorizer_S_NoAuthorityToEditCalendar
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the calendars.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static void ValidateEditCalendar(Identity identity, IList<Calendar> calendars)
		{
			// A missing identity raises the sign-in message rather than the authority message.
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateEditCalendar(identity.Key, identity.IsAdmin, calendars);
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the calendars.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static void ValidateEditCalendar(int userKey, bool isAdmin, Calendar calendar)
		{
			ValidateEditCalendar(userKey, isAdmin, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the calendars.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static void ValidateEditCalendar(Identity identity, Calendar calendar)
		{
			ValidateEditCalendar(identity, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the calendars.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static bool CanDeleteCalendar(int userKey, bool isAdmin, IList<Calendar> calendars)
		{
			// Deleting calendars follows the same rule as editing them: admin, or owner of every
			// calendar.
			if (calendars == null) throw new ArgumentNullException("calendars");

			if (!calendars.Any()) return true;

			if (isAdmin) return true;

			if (!IsOwnerOf(userKey, calendars)) return false;

			return true;
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the calendars.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static bool CanDeleteCalendar(Identity identity, IList<Calendar> calendars)
		{
			// A null identity yields false rather than throwing.
			if (identity == null) return false;
			return CanDeleteCalendar(identity.Key, identity.IsAdmin, calendars);
		}
		/// <summary>
		/// Gets whether the specified user has authority to delete the calendars.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static bool CanDeleteCalendar(int userKey, bool isAdmin, Calendar calendar)
		{
			return CanDeleteCalendar(userKey, isAdmin, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the calendars.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static bool CanDeleteCalendar(Identity identity, Calendar calendar)
		{
			return CanDeleteCalendar(identity, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the calendars.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static void ValidateDeleteCalendar(int userKey, bool isAdmin, IList<Calendar> calendars)
		{
			if (!CanDeleteCalendar(userKey, isAdmin, calendars))
			{
				// A count above 1 selects the plural message.
				throw new Exception(calendars.Count > 1
					? Properties.Resources.Authorizer_S_NoAuthorityToDeleteSomeCalendar
					: Properties.Resources.Authorizer_S_NoAuthorityToDeleteCalendar
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the calendars.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="calendars">The calendars to confirm.</param>
		public static void ValidateDeleteCalendar(Identity identity, IList<Calendar> calendars)
		{
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateDeleteCalendar(identity.Key, identity.IsAdmin, calendars);
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the calendars.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static void ValidateDeleteCalendar(int userKey, bool isAdmin, Calendar calendar)
		{
			ValidateDeleteCalendar(userKey, isAdmin, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the calendars.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="calendar">The calendar to confirm.</param>
		public static void ValidateDeleteCalendar(Identity identity, Calendar calendar)
		{
			ValidateDeleteCalendar(identity, new[] { calendar });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the schedules.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="schedules">The schedules to confirm.</param>
		public static bool CanEditSchedule(int userKey, bool isAdmin, IList<Schedule> schedules)
		{
			// Editing schedules requires admin rights or ownership of every schedule. Calendar
			// shares are not consulted.
			if (schedules == null) throw new ArgumentNullException("schedules");

			if (!schedules.Any()) return true;

			if (isAdmin) return true;

			if (!IsOwnerOf(userKey, schedules)) return false;

			return true;
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the schedules.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="schedules">The schedules to confirm.</param>
		public static bool CanEditSchedule(Identity identity, IList<Schedule> schedules)
		{
			// A null identity yields false rather than throwing.
			if (identity == null) return false;
			return CanEditSchedule(identity.Key, identity.IsAdmin, schedules);
		}
		/// <summary>
		/// Gets whether the specified user has authority to edit the schedules.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="schedule">The schedule to confirm.</param>
		public static bool CanEditSchedule(int userKey, bool isAdmin, Schedule schedule)
		{
			return CanEditSchedule(userKey, isAdmin, new[] { schedule });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the schedules.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="schedule">The schedule to confirm.</param>
		public static bool CanEditSchedule(Identity identity, Schedule schedule)
		{
			return CanEditSchedule(identity, new[] { schedule });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the schedules.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="schedules">The schedules to confirm.</param>
		public static void ValidateEditSchedule(int userKey, bool isAdmin, IList<Schedule> schedules)
		{
			if (!CanEditSchedule(userKey, isAdmin, schedules))
			{
				// A count above 1 selects the plural message.
				throw new Exception(schedules.Count > 1
					? Properties.Resources.Authorizer_S_NoAuthorityToEditSomeSchedule
					: Properties.Resources.Authorizer_S_NoAuthorityToEditSchedule
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the schedules.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="schedules">The schedules to confirm.</param>
		public static void ValidateEditSchedule(Identity identity, IList<Schedule> schedules)
		{
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateEditSchedule(identity.Key, identity.IsAdmin, schedules);
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the schedules.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="schedule">The schedule to confirm.</param>
		public static void ValidateEditSchedule(int userKey, bool isAdmin, Schedule schedule)
		{
			ValidateEditSchedule(userKey, isAdmin, new[] { schedule });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the schedules.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="schedule">The schedule to confirm.</param>
		public static void ValidateEditSchedule(Identity identity, Schedule schedule)
		{
			ValidateEditSchedule(identity, new[] { schedule });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the schedules.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="schedules">The schedules to confirm.</param>
		public static bool CanDeleteSchedule(int userKey, bool isAdmin, IList<Schedule> schedules)
		{
			// Deleting schedules uses the same rule as editing them.
			if (schedules == null) throw new ArgumentNullException("schedules");

			if (!schedules.Any()) return true;

			if (isAdmin) return true;

			if (!IsOwnerOf(userKey, schedules)) return false;

			return true;
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the schedules.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="schedules">The schedules to confirm.</param>
		public static bool CanDeleteSchedule(Identity identity, IList<Schedule> schedules)
		{
			if (identity == null) return false;
			return CanDeleteSchedule(identity.Key, identity.IsAdmin, schedules);
		}
		/// <summary>
		/// Gets whether the specified user has authority to delete the schedules.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="schedule">The schedule to confirm.</param>
		public static bool CanDeleteSchedule(int userKey, bool isAdmin, Schedule schedule)
		{
			return CanDeleteSchedule(userKey, isAdmin, new[] { schedule });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the schedules.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="schedule">The schedule to confirm.</param>
		public static bool CanDeleteSchedule(Identity identity, Schedule schedule)
		{
			return CanDeleteSchedule(identity, new[] { schedule });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the schedules.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="schedules">The schedules to confirm.</param>
		public static void ValidateDeleteSchedule(int userKey, bool isAdmin, IList<Schedule> schedules)
		{
			if (!CanDeleteSchedule(userKey, isAdmin, schedules))
			{
				// A count above 1 selects the plural message.
				throw new Exception(schedules.Count > 1
					? Properties.Resources.Authorizer_S_NoAuthorityToDeleteSomeSchedule
					: Properties.Resources.Authorizer_S_NoAuthorityToDeleteSchedule
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the schedules.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="schedules">The schedules to confirm.</param>
		public static void ValidateDeleteSchedule(Identity identity, IList<Schedule> schedules)
		{
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateDeleteSchedule(identity.Key, identity.IsAdmin, schedules);
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the schedules.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="schedule">The schedule to confirm.</param>
		public static void ValidateDeleteSchedule(int userKey, bool isAdmin, Schedule schedule)
		{
			ValidateDeleteSchedule(userKey, isAdmin, new[] { schedule });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the schedules.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="schedule">The schedule to confirm.</param>
		public static void ValidateDeleteSchedule(Identity identity, Schedule schedule)
		{
			ValidateDeleteSchedule(identity, new[] { schedule });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the tasks.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="tasks">The tasks to confirm.</param>
		public static bool CanEditTask(int userKey, bool isAdmin, IList<Task> tasks)
		{
			// Editing tasks requires admin rights or ownership of every task.
			if (tasks == null) throw new ArgumentNullException("tasks");

			if (!tasks.Any()) return true;

			if (isAdmin) return true;

			if (!IsOwnerOf(userKey, tasks)) return false;

			return true;
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the tasks.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="tasks">The tasks to confirm.</param>
		public static bool CanEditTask(Identity identity, IList<Task> tasks)
		{
			// A null identity yields false rather than throwing.
			if (identity == null) return false;
			return CanEditTask(identity.Key, identity.IsAdmin, tasks);
		}
		/// <summary>
		/// Gets whether the specified user has authority to edit the tasks.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="task">The task to confirm.</param>
		public static bool CanEditTask(int userKey, bool isAdmin, Task task)
		{
			return CanEditTask(userKey, isAdmin, new[] { task });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the tasks.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="task">The task to confirm.</param>
		public static bool CanEditTask(Identity identity, Task task)
		{
			return CanEditTask(identity, new[] { task });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the tasks.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="tasks">The tasks to confirm.</param>
		public static void ValidateEditTask(int userKey, bool isAdmin, IList<Task> tasks)
		{
			if (!CanEditTask(userKey, isAdmin, tasks))
			{
				// A count above 1 selects the plural message.
				throw new Exception(tasks.Count > 1
					? Properties.Resources.Authorizer_S_NoAuthorityToEditSomeTask
					: Properties.Resources.Authorizer_S_NoAuthorityToEditTask
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the tasks.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="tasks">The tasks to confirm.</param>
		public static void ValidateEditTask(Identity identity, IList<Task> tasks)
		{
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateEditTask(identity.Key, identity.IsAdmin, tasks);
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the tasks.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="task">The task to confirm.</param>
		public static void ValidateEditTask(int userKey, bool isAdmin, Task task)
		{
			ValidateEditTask(userKey, isAdmin, new[] { task });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the tasks.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="task">The task to confirm.</param>
		public static void ValidateEditTask(Identity identity, Task task)
		{
			ValidateEditTask(identity, new[] { task });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the tasks.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="tasks">The tasks to confirm.</param>
		public static bool CanDeleteTask(int userKey, bool isAdmin, IList<Task> tasks)
		{
			// Deleting tasks uses the same rule as editing them.
			if (tasks == null) throw new ArgumentNullException("tasks");

			if (!tasks.Any()) return true;

			if (isAdmin) return true;

			if (!IsOwnerOf(userKey, tasks)) return false;

			return true;
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the tasks.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="tasks">The tasks to confirm.</param>
		public static bool CanDeleteTask(Identity identity, IList<Task> tasks)
		{
			if (identity == null) return false;
			return CanDeleteTask(identity.Key, identity.IsAdmin, tasks);
		}
		/// <summary>
		/// Gets whether the specified user has authority to delete the tasks.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="task">The task to confirm.</param>
		public static bool CanDeleteTask(int userKey, bool isAdmin, Task task)
		{
			return CanDeleteTask(userKey, isAdmin, new[] { task });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the tasks.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="task">The task to confirm.</param>
		public static bool CanDeleteTask(Identity identity, Task task)
		{
			return CanDeleteTask(identity, new[] { task });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the tasks.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="tasks">The tasks to confirm.</param>
		public static void ValidateDeleteTask(int userKey, bool isAdmin, IList<Task> tasks)
		{
			if (!CanDeleteTask(userKey, isAdmin, tasks))
			{
				// A count above 1 selects the plural message.
				throw new Exception(tasks.Count > 1
					? Properties.Resources.Authorizer_S_NoAuthorityToDeleteSomeTask
					: Properties.Resources.Authorizer_S_NoAuthorityToDeleteTask
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the tasks.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="tasks">The tasks to confirm.</param>
		public static void ValidateDeleteTask(Identity identity, IList<Task> tasks)
		{
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateDeleteTask(identity.Key, identity.IsAdmin, tasks);
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the tasks.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="task">The task to confirm.</param>
		public static void ValidateDeleteTask(int userKey, bool isAdmin, Task task)
		{
			ValidateDeleteTask(userKey, isAdmin, new[] { task });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the tasks.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="task">The task to confirm.</param>
		public static void ValidateDeleteTask(Identity identity, Task task)
		{
			ValidateDeleteTask(identity, new[] { task });
		}

		/// <summary>
		/// True when any group on any standing's GroupPath appears in the folder's SharedGroups
		/// with the Write flag set.
		/// </summary>
		static bool HasAuthorityToWriteInFolder(IList<ExpandedStanding> standings, Folder folder)
		{
			foreach (var standing in standings)
			{
				foreach (var grp in standing.GroupPath)
				{
					if (folder.SharedGroups.Any(p => (p.GroupKey == grp.Key) && p.Authority.HasFlag(FolderAuthority.Write)))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Gets whether the specified user has authority to change the folders parent.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="folders">The folders to confirm.</param>
		public static bool CanBeParentFolder(int userKey, bool isAdmin, IList<ExpandedStanding> standings, IList<Folder> folders)
		{
			// Each folder must be owned by the user, shared with the user with Write, or shared
			// with a group on one of the standings' paths.
			if (folders == null) throw new ArgumentNullException("folders");

			// An empty list is permitted before the admin check.
			if (!folders.Any()) return true;

			if (isAdmin) return true;

			foreach (var folder in folders)
			{
				if (userKey != folder.OwnerKey)
				{
					if (!folder.SharedUsers.Any(p => (p.UserKey == userKey) && p.Authority.HasFlag(FolderAuthority.Write)))
					{
						// A null standings argument disables the group route for non-owners who
						// lack a direct Write share.
						if (standings == null || !HasAuthorityToWriteInFolder(standings, folder)) return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Gets whether the specified user has authority to change the folders parent.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="folders">The folders to confirm.</param>
		public static bool CanBeParentFolder(Identity identity, IList<ExpandedStanding> standings, IList<Folder> folders)
		{
			// Without an identity the answer is false, even for an empty folder list.
			if (identity == null) return false;
			return CanBeParentFolder(identity.Key, identity.IsAdmin, standings, folders);
		}
		/// <summary>
		/// Gets whether the specified user has authority to change the folders parent.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="folder">The folder to confirm.</param>
		public static bool CanBeParentFolder(int userKey, bool isAdmin, IList<ExpandedStanding> standings, Folder folder)
		{
			return CanBeParentFolder(userKey, isAdmin, standings, new[] { folder });
		}

		/// <summary>
		/// Gets whether the specified user has authority to change the folders parent.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="folder">The folder to confirm.</param>
		public static bool CanBeParentFolder(Identity identity, IList<ExpandedStanding> standings, Folder folder)
		{
			return CanBeParentFolder(identity, standings, new[] { folder });

		}

		/// <summary>
		/// Gets whether the specified user has authority to change the folders parent.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="folders">The folders to confirm.</param>
		public static void ValidateBeParentFolder(int userKey, bool isAdmin, IList<ExpandedStanding> standings, IList<Folder> folders)
		{
			if (!CanBeParentFolder(userKey, isAdmin, standings, folders))
			{
				// A count above 1 selects the plural message.
				throw new Exception(folders.Count > 1
					? Properties.Resources.Authorizer_S_SomeFolderCanNotBeParentFolder
					: Properties.Resources.Authorizer_S_FolderCanNotBeParentFolder
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to change the folders parent.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="folders">The folders to confirm.</param>
		public static void ValidateBeParentFolder(Identity identity, IList<ExpandedStanding> standings, IList<Folder> folders)
		{
			// A missing identity raises the sign-in message rather than the authority message.
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateBeParentFolder(identity.Key, identity.IsAdmin, standings, folders);
		}

		/// <summary>
		/// Gets whether the specified user has authority to change the folders parent.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="folder">The folder to confirm.</param>
		public static void ValidateBeParentFolder(int userKey, bool isAdmin, IList<ExpandedStanding> standings, Folder folder)
		{
			ValidateBeParentFolder(userKey, isAdmin, standings, new[] { folder });
		}

		/// <summary>
		/// Gets whether the specified user has authority to change the folders parent.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="standings">A target references key collections of the specified user.</param>
		/// <param name="folder">The folder to confirm.</param>
		public static void ValidateBeParentFolder(Identity identity, IList<ExpandedStanding> standings, Folder folder)
		{
			ValidateBeParentFolder(identity, standings, new[] { folder });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the folders.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="folders">The folders to confirm.</param>
		public static bool CanEditFolder(int userKey, bool isAdmin, IList<Folder> folders)
		{
			// Editing folders requires admin rights or ownership of every folder. Folder shares do
			// not grant it.
			if (folders == null) throw new ArgumentNullException("folders");

			if (!folders.Any()) return true;

			if (isAdmin) return true;

			if (!IsOwnerOf(userKey, folders)) return false;

			return true;
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the folders.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="folders">The folders to confirm.</param>
		public static bool CanEditFolder(Identity identity, IList<Folder> folders)
		{
			if (identity == null) return false;
			return CanEditFolder(identity.Key, identity.IsAdmin, folders);
		}
		/// <summary>
		/// Gets whether the specified user has authority to edit the folders.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="folder">The folder to confirm.</param>
		public static bool CanEditFolder(int userKey, bool isAdmin, Folder folder)
		{
			return CanEditFolder(userKey, isAdmin, new[] { folder });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the folders.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="folder">The folder to confirm.</param>
		public static bool CanEditFolder(Identity identity, Folder folder)
		{
			return CanEditFolder(identity, new[] { folder });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the folders.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="folders">The folders to confirm.</param>
		public static void ValidateEditFolder(int userKey, bool isAdmin, IList<Folder> folders)
		{
			if (!CanEditFolder(userKey, isAdmin, folders))
			{
				// A count above 1 selects the plural message.
				throw new Exception(folders.Count > 1
					? Properties.Resources.Authorizer_S_NoAuthorityToEditSomeFolder
					: Properties.Resources.Authorizer_S_NoAuthorityToEditFolder
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the folders.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="folders">The folders to confirm.</param>
		public static void ValidateEditFolder(Identity identity, IList<Folder> folders)
		{
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateEditFolder(identity.Key, identity.IsAdmin, folders);
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the folders.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="folder">The folder to confirm.</param>
		public static void ValidateEditFolder(int userKey, bool isAdmin, Folder folder)
		{
			ValidateEditFolder(userKey, isAdmin, new[] { folder });
		}

		/// <summary>
		/// Gets whether the specified user has authority to edit the folders.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="folder">The folder to confirm.</param>
		public static void ValidateEditFolder(Identity identity, Folder folder)
		{
			ValidateEditFolder(identity, new[] { folder });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the folders.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="folders">The folders to confirm.</param>
		/// <param name="knownChildItemCounts">
		/// The child item count of the specified folders.
		/// </param>
		public static bool CanDeleteFolder(int userKey, bool isAdmin, IList<Folder> folders, IList<int> knownChildItemCounts = null)
		{
			if (folders == null) throw new ArgumentNullException("folders");

			// The counts list must run parallel to folders by index. A mismatch throws even when
			// folders is empty, because this check comes before the empty check.
			if ((knownChildItemCounts != null) && (folders.Count != knownChildItemCounts.Count))
			{
				throw new ArgumentException(string.Format(Properties.Resources.S_ParameterCountNotMatchOfTheParameters, "folders, knownChildItemCounts"));
			}

			if (!folders.Any()) return true;

			// Ownership is checked before the child counts, but a failure on either returns false.
			// Admins skip only the ownership part.
			if (!isAdmin && !IsOwnerOf(userKey, folders)) return false;

			// Admins are also refused when any folder is known to have children. With counts {0,
			// 3}, the second folder blocks the whole call. A null list means the counts are
			// unknown, so they are not checked. Zero and negative values both pass, since only
			// values above zero refuse.
			if (knownChildItemCounts != null)
			{
				if (knownChildItemCounts.Any(p => p > 0)) return false;
			}
			return true;
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the folders.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="folders">The folders to confirm.</param>
		/// <param name="knownChildItemCounts">
		/// The child item count of the specified folders.
		/// </param>
		public static bool CanDeleteFolder(Identity identity, IList<Folder> folders, IList<int> knownChildItemCounts = null)
		{
			// A null identity yields false rather than throwing.
			if (identity == null) return false;
			return CanDeleteFolder(identity.Key, identity.IsAdmin, folders, knownChildItemCounts);
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the folders.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="folder">The folder to confirm.</param>
		/// <param name="knownChildItemCount">
		/// The child item count of the specified folder.
		/// </param>
		public static bool CanDeleteFolder(int userKey, bool isAdmin, Folder folder, int knownChildItemCount = 0)
		{
			// The single-folder form always passes a one-element counts array, so the child count
			// is always checked here. The default of 0 passes that check.
			return CanDeleteFolder(userKey, isAdmin, new[] { folder }, new[] { knownChildItemCount });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the folders.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="folder">The folder to confirm.</param>
		/// <param name="knownChildItemCount">
		/// The child item count of the specified folder.
		/// </param>
		public static bool CanDeleteFolder(Identity identity, Folder folder, int knownChildItemCount = 0)
		{
			// As with the userKey form, the default count of 0 never blocks deletion.
			return CanDeleteFolder(identity, new[] { folder }, new[] { knownChildItemCount });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the folders.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="folders">The folders to confirm.</param>
		/// <param name="knownChildItemCounts">
		/// The child item count of the specified folders.
		/// </param>
		public static void ValidateDeleteFolder(int userKey, bool isAdmin, IList<Folder> folders, IList<int> knownChildItemCounts = null)
		{
			if (!CanDeleteFolder(userKey, isAdmin, folders, knownChildItemCounts))
			{
				// The same messages cover both a missing ownership and a folder that still has
				// children, because the Can method returns a plain false for either.
				throw new Exception(folders.Count > 1
					? Properties.Resources.Authorizer_S_CanNotDeleteSomeFolder
					: Properties.Resources.Authorizer_S_CanNotDeleteFolder
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the folders.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="folders">The folders to confirm.</param>
		/// <param name="knownChildItemCounts">
		/// The child item count of the specified folders.
		/// </param>
		public static void ValidateDeleteFolder(Identity identity, IList<Folder> folders, IList<int> knownChildItemCounts = null)
		{
			// A missing identity raises the sign-in message rather than the authority message.
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateDeleteFolder(identity.Key, identity.IsAdmin, folders, knownChildItemCounts);
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the folders.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="folder">The folder to confirm.</param>
		/// <param name="knownChildItemCount">
		/// The child item count of the specified folders.
		/// </param>
		public static void ValidateDeleteFolder(int userKey, bool isAdmin, Folder folder, int knownChildItemCount = 0)
		{
			ValidateDeleteFolder(userKey, isAdmin, new[] { folder }, new[] { knownChildItemCount });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the folders.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="folder">The folder to confirm.</param>
		/// <param name="knownChildItemCount">
		/// The child item count of the specified folders.
		/// </param>
		public static void ValidateDeleteFolder(Identity identity, Folder folder, int knownChildItemCount = 0)
		{
			ValidateDeleteFolder(identity, new[] { folder }, new[] { knownChildItemCount });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the file links.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="containers">The source containers of the file links. It must be List&lt;null, Calendar, Schedule, Task, Folder&gt;.</param>
		/// <param name="fileLinks">The file links to confirm.</param>
		public static bool CanDeleteFileLink(int userKey, bool isAdmin, IList<object> containers, IList<FileLink> fileLinks)
		{
			if (fileLinks == null) throw new ArgumentNullException("fileLinks");

			// The length check comes before the empty and admin checks, so mismatched lists throw
			// even for admins. The exception is when containers is null, which means "no container
			// information".
			if ((containers != null) && (containers.Count != fileLinks.Count))
			{
				throw new ArgumentException(string.Format(Properties.Resources.S_ParameterCountNotMatchOfTheParameters, "containers, fileLinks"));
			}

			// An empty list is allowed for anyone, including admins, before any ownership or
			// container test runs.
			if (!fileLinks.Any()) return true;

			if (isAdmin) return true;

			// When the user owns every link, containers are not consulted at all, even if they are
			// null or contain unknown types.
			if (IsOwnerOf(userKey, fileLinks))
			{
				return true;
			}

			// Past this point at least one link belongs to someone else, and without containers
			// there is no other route to permission.
			if (containers == null) return false;

			// Containers and file links are matched by index, so containers[i] must be the source
			// of fileLinks[i]. The loop stops at the first link that fails. For example, user 5
			// with links owned by {5, 9} and containers {null, a Calendar owned by 5}: link 0 is
			// skipped because it is the user's own, and link 1 passes through the calendar's edit
			// rule, so the result is true.
			for (var i = 0; i < containers.Count; i++)
			{
				// A link the user owns needs no container check, so its container may be anything,
				// including null.
				if (fileLinks[i].OwnerKey != userKey)
				{
					var container = containers[i];
					// A link the user does not own is only permitted through its container. With
					// no container to confirm, the link is refused.
					if (container == null)
					{
						return false;
					}
					else if (container is Calendar)
					{
						// isAdmin is always false here because admins returned earlier, so this
						// reduces to the calendar owner check in CanEditCalendar.
						if (!CanEditCalendar(userKey, isAdmin, (Calendar)container))
						{
							return false;
						}
					}
					else if (container is Schedule)
					{
						if (!CanEditSchedule(userKey, isAdmin, (Schedule)container))
						{
							return false;
						}
					}
					else if (container is Task)
					{
						if (!CanEditTask(userKey, isAdmin, (Task)container))
						{
							return false;
						}
					}
					else if (container is Folder)
					{
						// A Folder container never grants deletion of another user's link. Only a
						// Calendar, Schedule or Task container can grant it.
						return false;
					}
					else throw new ArgumentException(string.Format("Unknown container has found. {0}", container.GetType()));
				}
			}
			return true;
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the file links.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="containers">The source containers of the file links. It must be List&lt;null, Calendar, Schedule, Task, Folder&gt;.</param>
		/// <param name="fileLinks">The file links to confirm.</param>
		public static bool CanDeleteFileLink(Identity identity, IList<object> containers, IList<FileLink> fileLinks)
		{
			// A null identity yields false rather than throwing.
			if (identity == null) return false;
			return CanDeleteFileLink(identity.Key, identity.IsAdmin, containers, fileLinks);
		}
		/// <summary>
		/// Gets whether the specified user has authority to delete the file links.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="container">The source container of the file link. It must be null, Calendar, Schedule, Task or Folder.</param>
		/// <param name="fileLink">The file link to confirm.</param>
		public static bool CanDeleteFileLink(int userKey, bool isAdmin, object container, FileLink fileLink)
		{
			// The single-link form passes a one-element containers array, never null, so a null
			// container reaches the per-link check and refuses any link the user does not own.
			return CanDeleteFileLink(userKey, isAdmin, new[] { container }, new[] { fileLink });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the file links.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="container">The source container of the file link. It must be null, Calendar, Schedule, Task or Folder.</param>
		/// <param name="fileLink">The file link to confirm.</param>
		public static bool CanDeleteFileLink(Identity identity, object container, FileLink fileLink)
		{
			return CanDeleteFileLink(identity, new[] { container }, new[] { fileLink });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the file links.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="containers">The source containers of the file links. It must be List&lt;null, Calendar, Schedule, Task, Folder&gt;.</param>
		/// <param name="fileLinks">The file links to confirm.</param>
		public static void ValidateDeleteFileLink(int userKey, bool isAdmin, IList<object> containers, IList<FileLink> fileLinks)
		{
			if (!CanDeleteFileLink(userKey, isAdmin, containers, fileLinks))
			{
				// A count above 1 selects the plural message. A null fileLinks argument throws
				// inside the Can call before this line is reached.
				throw new Exception(fileLinks.Count > 1
					? Properties.Resources.Authorizer_S_NoAuthorityToDeleteSomeFileLink
					: Properties.Resources.Authorizer_S_NoAuthorityToDeleteFileLink
				);
			}
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the file links.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="containers">The source containers of the file links. It must be List&lt;null, Calendar, Schedule, Task, Folder&gt;.</param>
		/// <param name="fileLinks">The file links to confirm.</param>
		public static void ValidateDeleteFileLink(Identity identity, IList<object> containers, IList<FileLink> fileLinks)
		{
			// A missing identity raises the sign-in message rather than the authority message.
			if (identity == null) throw new Exception(Properties.Resources.S_SignInRequired);
			ValidateDeleteFileLink(identity.Key, identity.IsAdmin, containers, fileLinks);
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the file links.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="userKey">The user key to confirm.</param>
		/// <param name="isAdmin">Whether the user is administrator.</param>
		/// <param name="container">The source container of the file link. It must be null, Calendar, Schedule, Task or Folder.</param>
		/// <param name="fileLink">The file link to confirm.</param>
		public static void ValidateDeleteFileLink(int userKey, bool isAdmin, object container, FileLink fileLink)
		{
			ValidateDeleteFileLink(userKey, isAdmin, new[] { container }, new[] { fileLink });
		}

		/// <summary>
		/// Gets whether the specified user has authority to delete the file links.
		/// If not so, the current thread will be thrown a corresponding exception.
		/// </summary>
		/// <param name="identity">The user to confirm.</param>
		/// <param name="container">The source container of the file link. It must be null, Calendar, Schedule, Task or Folder.</param>
		/// <param name="fileLink">The file link to confirm.</param>
		public static void ValidateDeleteFileLink(Identity identity, object container, FileLink fileLink)
		{
			ValidateDeleteFileLink(identity, new[] { container }, new[] { fileLink });
		}
	}
}
