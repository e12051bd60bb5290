/*
 * Decides whether a user, given by key and an admin flag, may view, add, edit or delete calendars,
 * schedules, tasks, folders, file infos and file links. Most kinds have a Can method that returns
 * a bool and a Validate method that turns false into a FaultException carrying a resource message;
 * view checks also have GetViewable methods that split a list into allowed and unallowed items.
 * Overloads taking a DbManager load related groups, stored records or linked calendars, then hand
 * over to overloads that take those lists directly. Once argument null checks pass, an empty list
 * or an admin flag succeeds; otherwise ownership, group shares and user shares decide.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ServiceModel;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Data;

namespace Weldefen.Coolendar2Api.WcfServices {
	/// <summary>
	/// Holds no state: every member is static and reads only its arguments and the DbManager it is
	/// given, so calls need no particular order.
	/// </summary>
	public static class Authorizer {

		/// <summary>
		/// Every Validate method reports failure through here. FaultException is the WCF type that
		/// reaches the client as a SOAP fault rather than as an unhandled server error.
		/// </summary>
		private static void ThrowValidationFailedException(string message) {
			throw new FaultException(message);
		}

        /// <summary>
        /// Returns true only when every item carries the given owner key, stopping at the first
        /// mismatch; an empty sequence yields true. The overloads below apply the same rule to
        /// schedules, tasks, folders, file infos and file links.
        /// </summary>
        private static bool IsOwnerOf(int userKey, IEnumerable<Calendar> calendars) {
            foreach (Calendar calendar in calendars) {
                if (calendar.OwnerKey != userKey) {
                    return false;
                }
            }
            return true;
        }

        private static bool IsOwnerOf(int userKey, IEnumerable<Schedule> schedules) {
            foreach (Schedule schedule in schedules) {
                if (schedule.OwnerKey != userKey) {
                    return false;
                }
            }
            return true;
        }

        private static bool IsOwnerOf(int userKey, IEnumerable<Task> tasks) {
            foreach (Task task in tasks) {
                if (task.OwnerKey != userKey) {
                    return false;
                }
            }
            return true;
        }

        private static bool IsOwnerOf(int userKey, IEnumerable<Folder> folders) {
            foreach (Folder folder in folders) {
                if (folder.OwnerKey != userKey) {
                    return false;
                }
            }
            return true;
        }

        private static bool IsOwnerOf(int userKey, IEnumerable<FileInfo> fileInfos) {
            foreach (FileInfo fileInfo in fileInfos) {
                if (fileInfo.OwnerKey != userKey) {
                    return false;
                }
            }
            return true;
        }

        private static bool IsOwnerOf(int userKey, IEnumerable<FileLink> fileLinks) {
            foreach (FileLink fileLink in fileLinks) {
                if (fileLink.OwnerKey != userKey) {
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Gathers the distinct calendar keys referenced by the schedules, in first-seen order;
		/// schedules whose CalendarKeys is null or empty add nothing. Example: schedules with keys
		/// {3,5} and {5,7} give [3,5,7]. When no schedule adds a key, the shared empty array is
		/// returned instead of a new list, and callers pass that straight to GetCalendar.
		/// </summary>
		private static IList<int> CollectScheduleCalendarKey(IEnumerable<Schedule> schedules) {
			IList<int> scheduleCalendarKeys = Weldefen.CoolendarCommonApi.Collections.EmptyArray<int>.Value;
			foreach(Schedule schedule in schedules) {
				if (schedule.CalendarKeys != null && schedule.CalendarKeys.Any()) {
					// A reference comparison against the empty value shows whether a real List has
					// been created yet; Add is called only after that replacement.
					if (scheduleCalendarKeys == Weldefen.CoolendarCommonApi.Collections.EmptyArray<int>.Value) {
						scheduleCalendarKeys = new List<int>();
					}
					foreach (int calendarKey in schedule.CalendarKeys) {
						// Contains keeps each key once, so a calendar shared by several schedules
						// is requested from the database only once.
						if (!scheduleCalendarKeys.Contains(calendarKey)) {
							scheduleCalendarKeys.Add(calendarKey);
						}
					}
				}
			}
			return scheduleCalendarKeys;
		}

        /// <summary>
        /// Grants access when the user owns the calendar, when any related group has a share whose
        /// authority covers every requested bit, or when the user has such a direct share. The mask
        /// test means a Read-only share fails a Read|Write request: Read &amp; (Read|Write) gives
        /// Read, which is not Read|Write. SharedGroups and SharedUsers must be non-null.
        /// </summary>
        private static bool CanViewCalendar(int userKey, IList<Group> relatedGroups, Calendar calendar, CalendarAuthority authority) {
            if (calendar.OwnerKey == userKey) {
                return true;
            }
            foreach (Group relatedGroup in relatedGroups) {
				// FirstOrDefault consults only the first share entry for a group, so a later entry
				// for the same group key is never looked at.
				CalendarSharedGroup sharedGroup = calendar.SharedGroups.FirstOrDefault(p => p.GroupKey == relatedGroup.Key);
                if (sharedGroup != null && (sharedGroup.Authority & authority) == authority) {
                    return true;
                }
            }
            CalendarSharedUser sharedUser = calendar.SharedUsers.FirstOrDefault(p => p.UserKey == userKey);
            if (sharedUser != null && (sharedUser.Authority & authority) == authority) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks a whole list against a caller-supplied group list: true for an empty list or an
        /// admin, otherwise only when every calendar passes the single-calendar rule. Ownership is
        /// tested per calendar inside that rule, so no separate all-owned shortcut is needed.
        /// </summary>
        public static bool CanViewCalendar(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Calendar> calendars, CalendarAuthority authority) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
            if (calendars == null) {
                throw new ArgumentNullException("calendars");
            }
            // The empty check comes before the admin check, so an empty list passes whatever
            // isAdmin is.
            if (!calendars.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            foreach (Calendar calendar in calendars) {
                if (!CanViewCalendar(userKey, relatedGroups, calendar, authority)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same decision as the overload above, but the related groups are fetched only when they
        /// are needed. The empty, admin and all-owned cases return before dbManager is touched, so
        /// they succeed even when dbManager is null.
        /// </summary>
        public static bool CanViewCalendar(DbManager dbManager, int userKey, bool isAdmin, IList<Calendar> calendars, CalendarAuthority authority) {
            if (calendars == null) {
                throw new ArgumentNullException("calendars");
            }
            if (!calendars.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (IsOwnerOf(userKey, calendars)) {
                return true;
            }
            // isAdmin is always false at this point; the delegated overload repeats the empty and
            // admin checks, which then fall through to the per-calendar loop.
            return CanViewCalendar(userKey, isAdmin, dbManager.GetRelatedGroup(userKey), calendars, authority);
        }

        /// <summary>
        /// Throws a FaultException with the unreadable-or-unwritable calendar message when the
        /// check fails and returns normally otherwise; the same message serves any authority
        /// combination requested.
        /// </summary>
        public static void ValidateViewCalendar(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Calendar> calendars, CalendarAuthority authority) {
            if (!CanViewCalendar(userKey, isAdmin, relatedGroups, calendars, authority)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UnreadableOrUnwritableCalendarFound);
            }
        }
        /// <summary>
        /// Like the overload above, but CanViewCalendar loads the related groups itself when the
        /// shortcuts fail.
        /// </summary>
        public static void ValidateViewCalendar(DbManager dbManager, int userKey, bool isAdmin, IList<Calendar> calendars, CalendarAuthority authority) {
            if (!CanViewCalendar(dbManager, userKey, isAdmin, calendars, authority)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UnreadableOrUnwritableCalendarFound);
            }
        }

        /// <summary>
        /// Splits calendars into those the user may access with the requested authority, which are
        /// returned, and the rest, which go to unallowedCalendars, keeping input order. Example:
        /// user 7 asking for Read on A (owner 7), B (owner 2, no shares) and C (owner 2, shared
        /// with user 7 at Read) gets [A, C] back and [B] as unallowed. For empty, admin or
        /// all-owned input the input list instance itself comes back.
        /// </summary>
        public static IList<Calendar> GetViewableCalendar(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Calendar> calendars, CalendarAuthority authority, out IList<Calendar> unallowedCalendars) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
            if (calendars == null) {
                throw new ArgumentNullException("calendars");
            }
            // The out value is set before any early return, because C# requires it on every path;
            // callers then receive an empty list rather than null whenever nothing is unallowed.
            unallowedCalendars = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Calendar>.Value;
            if (!calendars.Any()) {
                return calendars;
            }
            if (isAdmin) {
                return calendars;
            }
            if (IsOwnerOf(userKey, calendars)) {
                return calendars;
            }
            // Both result lists start as the shared empty value and become a new List only on the
            // first Add, so a side that stays empty allocates nothing. A caller must not add to a
            // returned list that may still be that shared value.
            IList<Calendar> viewableCalendars = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Calendar>.Value;
            foreach (Calendar calendar in calendars) {
                if (CanViewCalendar(userKey, relatedGroups, calendar, authority)) {
                    if (viewableCalendars == Weldefen.CoolendarCommonApi.Collections.EmptyArray<Calendar>.Value) {
                        viewableCalendars = new List<Calendar>();
                    }
                    viewableCalendars.Add(calendar);
                }
                else {
                    if (unallowedCalendars == Weldefen.CoolendarCommonApi.Collections.EmptyArray<Calendar>.Value) {
                        unallowedCalendars = new List<Calendar>();
                    }
                    unallowedCalendars.Add(calendar);
                }
            }
            return viewableCalendars;
        }
        /// <summary>
        /// Convenience overload for callers that need only the viewable calendars; the unallowed
        /// list is discarded.
        /// </summary>
        public static IList<Calendar> GetViewableCalendar(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Calendar> calendars, CalendarAuthority authority) {
            IList<Calendar> unallowedCalendars;
            return GetViewableCalendar(userKey, isAdmin, relatedGroups, calendars, authority, out unallowedCalendars);
        }
        /// <summary>
        /// Here the admin check precedes the empty check; both return the input unchanged, so the
        /// order does not change the result. Groups are loaded only when the list is non-empty, the
        /// user is not an admin and some calendar has another owner.
        /// </summary>
        public static IList<Calendar> GetViewableCalendar(DbManager dbManager, int userKey, bool isAdmin, IList<Calendar> calendars, CalendarAuthority authority, out IList<Calendar> unallowedCalendars) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (calendars == null) {
                throw new ArgumentNullException("calendars");
            }
            unallowedCalendars = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Calendar>.Value;
            if (isAdmin) {
                return calendars;
            }
            if (!calendars.Any()) {
                return calendars;
            }
            if (IsOwnerOf(userKey, calendars)) {
                return calendars;
            }
            return GetViewableCalendar(userKey, isAdmin, dbManager.GetRelatedGroup(userKey), calendars, authority, out unallowedCalendars);
        }
        /// <summary>
        /// Convenience overload over the DbManager variant that discards the unallowed list.
        /// </summary>
        public static IList<Calendar> GetViewableCalendar(DbManager dbManager, int userKey, bool isAdmin, IList<Calendar> calendars, CalendarAuthority authority) {
            IList<Calendar> unallowedCalendars;
            return GetViewableCalendar(dbManager, userKey, isAdmin, calendars, authority, out unallowedCalendars);
        }

        /// <summary>
        /// A non-admin may add calendars only when every new calendar carries the user's key as
        /// OwnerKey; the shares on the new calendars are not examined.
        /// </summary>
        public static bool CanAddCalendar(int userKey, bool isAdmin, IList<Calendar> calendars) {
            if (calendars == null) {
                throw new ArgumentNullException("calendars");
            }
            if (!calendars.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, calendars)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Throws with the invalid-added-calendars message when any new calendar names another
        /// owner.
        /// </summary>
        public static void ValidateAddCalendar(int userKey, bool isAdmin, IList<Calendar> calendars) {
            if (!CanAddCalendar(userKey, isAdmin, calendars)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_InvalidAddedCalendars);
            }
        }

		/// <summary>
		/// Single-calendar edit rule used by the file-link checks: admins pass, everyone else only
		/// as the owner. A null calendar throws ArgumentNullException before the admin flag is
		/// looked at.
		/// </summary>
		private static bool IsEditableCalendar(int userKey, bool isAdmin, Calendar calendar) {
			if (calendar == null) {
				throw new ArgumentNullException("calendar");
			}
			if (isAdmin) {
				return true;
			}
			return calendar.OwnerKey == userKey;
		}
        /// <summary>
        /// Ownership is judged on the stored calendars loaded by key, not on the OwnerKey of the
        /// submitted copies, so an OwnerKey changed in the edit does not affect the decision.
        /// Shares do not grant edit rights here.
        /// </summary>
        public static bool CanEditCalendar(DbManager dbManager, int userKey, bool isAdmin, IList<Calendar> editedCalendars) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (editedCalendars == null) {
                throw new ArgumentNullException("editedCalendars");
            }
            if (!editedCalendars.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
			// Only the keys of the edited calendars are used; all other submitted fields are
			// ignored by this check.
			IList<Calendar> calendars = dbManager.GetCalendar(editedCalendars.Select(p => p.Key).ToArray());
			if (!IsOwnerOf(userKey, calendars)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Throws with the uneditable-calendar message when any stored calendar belongs to someone
        /// else.
        /// </summary>
        public static void ValidateEditCalendar(DbManager dbManager, int userKey, bool isAdmin, IList<Calendar> editedCalendars) {
            if (!CanEditCalendar(dbManager, userKey, isAdmin, editedCalendars)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UneditableCalendarFound);
            }
        }

        /// <summary>
        /// Same ownership rule as for adding, applied to the calendars as passed in; unlike
        /// CanEditCalendar nothing is reloaded from the database.
        /// </summary>
        public static bool CanDeleteCalendar(int userKey, bool isAdmin, IList<Calendar> calendars) {
            if (calendars == null) {
                throw new ArgumentNullException("calendars");
            }
            if (!calendars.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, calendars)) {
                return false;
            }
            return true;
        }
        public static void ValidateDeleteCalendar(int userKey, bool isAdmin, IList<Calendar> calendars) {
            if (!CanDeleteCalendar(userKey, isAdmin, calendars)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UndeletableCalendarFound);
            }
        }

        /// <summary>
        /// A schedule is visible to its owner, to members of any group in SharedGroupKeys, to users
        /// in SharedUserKeys, and to anyone holding a group or user share on one of the calendars
        /// in its CalendarKeys. Calendar shares count here whatever their authority bits. Example:
        /// a schedule owned by 2 with CalendarKeys [4], where calendar 4 is shared with user 7 at
        /// any authority, is visible to user 7.
        /// </summary>
        private static bool CanViewSchedule(int userKey, IList<Group> relatedGroups, Schedule schedule, IList<Calendar> scheduleCalendars) {

            if (schedule.OwnerKey == userKey) {
                return true;
            }
            foreach (Group relatedGroup in relatedGroups) {
                // Null SharedGroupKeys and SharedUserKeys are treated as no shares rather than as
                // an error.
                if (schedule.SharedGroupKeys != null && schedule.SharedGroupKeys.Contains(relatedGroup.Key)) {
                    return true;
                }
            }
            if (schedule.SharedUserKeys != null && schedule.SharedUserKeys.Contains(userKey)) {
                return true;
            }
            // Calendar keys with no match in scheduleCalendars are skipped, so that route grants
            // access only for calendars the caller has supplied.
            if (schedule.CalendarKeys != null) {
                foreach (int calendarKey in schedule.CalendarKeys) {
					Calendar relatedCalendar = scheduleCalendars.FirstOrDefault(p => p.Key == calendarKey);
                    if (relatedCalendar != null) {
	                    foreach (Group relatedGroup in relatedGroups) {
							if (relatedCalendar.SharedGroups.FirstOrDefault(p => p.GroupKey == relatedGroup.Key) != null) {
			                    return true;
		                    }
	                    }

	                    if (relatedCalendar.SharedUsers.FirstOrDefault(p => p.UserKey == userKey) != null) {
		                    return true;
	                    }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// List form with caller-supplied groups and calendars: true for an empty list or an admin,
        /// otherwise only when every schedule passes the single-schedule rule. All three lists must
        /// be non-null even when the schedules turn out to be empty.
        /// </summary>
        public static bool CanViewSchedule(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Schedule> schedules, IList<Calendar> scheduleCalendars) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
            if (schedules == null) {
                throw new ArgumentNullException("schedules");
            }
            if (scheduleCalendars == null) {
                throw new ArgumentNullException("scheduleCalendars");
            }
            if (!schedules.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            foreach (Schedule schedule in schedules) {
                if (!CanViewSchedule(userKey, relatedGroups, schedule, scheduleCalendars)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Loads the related groups and every calendar the schedules reference only after the
        /// empty, admin and all-owned shortcuts have failed.
        /// </summary>
        public static bool CanViewSchedule(DbManager dbManager, int userKey, bool isAdmin, IList<Schedule> schedules) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (schedules == null) {
                throw new ArgumentNullException("schedules");
            }
            if (!schedules.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (IsOwnerOf(userKey, schedules)) {
                return true;
            }
            // When no schedule references a calendar, GetCalendar receives the shared empty key
            // list, and only the owner and direct-share routes remain.
            return CanViewSchedule(userKey, isAdmin, dbManager.GetRelatedGroup(userKey), schedules, dbManager.GetCalendar(CollectScheduleCalendarKey(schedules)));
        }

        /// <summary>
        /// Throws with the unreadable-schedule message when any schedule fails the view rule.
        /// </summary>
        public static void ValidateViewSchedule(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Schedule> schedules, IList<Calendar> scheduleCalendars) {
            if (!CanViewSchedule(userKey, isAdmin, relatedGroups, schedules, scheduleCalendars)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UnreadableScheduleFound);
            }
        }
        /// <summary>
        /// Same as the overload above, with groups and calendars loaded through the DbManager.
        /// </summary>
        public static void ValidateViewSchedule(DbManager dbManager, int userKey, bool isAdmin, IList<Schedule> schedules) {
            if (!CanViewSchedule(dbManager, userKey, isAdmin, schedules)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UnreadableScheduleFound);
            }
        }

        /// <summary>
        /// Splits schedules into viewable and unallowed lists in input order, using the same lazy
        /// allocation as the calendar version. Empty, admin or all-owned input returns the input
        /// list itself with an empty unallowed list.
        /// </summary>
        public static IList<Schedule> GetViewableSchedule(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Schedule> schedules, IList<Calendar> scheduleCalendars, out IList<Schedule> unallowedSchedules) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
            if (schedules == null) {
                throw new ArgumentNullException("schedules");
            }
			if (scheduleCalendars == null) {
				throw new ArgumentNullException("scheduleCalendars");
			}
            unallowedSchedules = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Schedule>.Value;
            if (!schedules.Any()) {
                return schedules;
            }
            if (isAdmin) {
                return schedules;
            }
            if (IsOwnerOf(userKey, schedules)) {
                return schedules;
            }
            IList<Schedule> viewableSchedules = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Schedule>.Value;
            foreach (Schedule schedule in schedules) {
                if (CanViewSchedule(userKey, relatedGroups, schedule, scheduleCalendars)) {
                    if (viewableSchedules == Weldefen.CoolendarCommonApi.Collections.EmptyArray<Schedule>.Value) {
                        viewableSchedules = new List<Schedule>();
                    }
                    viewableSchedules.Add(schedule);
                }
                else {
                    if (unallowedSchedules == Weldefen.CoolendarCommonApi.Collections.EmptyArray<Schedule>.Value) {
                        unallowedSchedules = new List<Schedule>();
                    }
                    unallowedSchedules.Add(schedule);
                }
            }
            return viewableSchedules;
        }
        /// <summary>
        /// Convenience overload that discards the unallowed schedules.
        /// </summary>
        public static IList<Schedule> GetViewableSchedule(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Schedule> schedules, IList<Calendar> scheduleCalendars) {
            IList<Schedule> unallowedSchedules;
            return GetViewableSchedule(userKey, isAdmin, relatedGroups, schedules, scheduleCalendars, out unallowedSchedules);
        }
        /// <summary>
        /// Loads groups and referenced calendars only when the shortcuts fail; the delegated call
        /// then re-checks them before splitting.
        /// </summary>
        public static IList<Schedule> GetViewableSchedule(DbManager dbManager, int userKey, bool isAdmin, IList<Schedule> schedules, out IList<Schedule> unallowedSchedules) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (schedules == null) {
				throw new ArgumentNullException("schedules");
			}
			unallowedSchedules = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Schedule>.Value;
			if (!schedules.Any()) {
                return schedules;
            }
            if (isAdmin) {
                return schedules;
            }
            if (IsOwnerOf(userKey, schedules)) {
                return schedules;
            }
            return GetViewableSchedule(userKey, isAdmin, dbManager.GetRelatedGroup(userKey), schedules, dbManager.GetCalendar(CollectScheduleCalendarKey(schedules)), out unallowedSchedules);
        }
        /// <summary>
        /// Convenience overload over the DbManager variant that discards the unallowed schedules.
        /// </summary>
        public static IList<Schedule> GetViewableSchedule(DbManager dbManager, int userKey, bool isAdmin, IList<Schedule> schedules) {
            IList<Schedule> unallowedSchedules;
            return GetViewableSchedule(dbManager, userKey, isAdmin, schedules , out unallowedSchedules);
        }

        /// <summary>
        /// A non-admin must own every new schedule and hold both Read and Write on every calendar
        /// they reference. Schedules that reference no calendars produce an empty calendar list,
        /// which the calendar check accepts.
        /// </summary>
        public static bool CanAddSchedule(DbManager dbManager, int userKey, bool isAdmin, IList<Schedule> schedules) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (schedules == null) {
                throw new ArgumentNullException("schedules");
            }
            if (!schedules.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, schedules)) {
                return false;
            }
			IList<Calendar> scheduleCalendars = dbManager.GetCalendar(CollectScheduleCalendarKey(schedules));
            // Goes through the DbManager overload, so calendars the user owns pass without a group
            // lookup. A group share granting only Read fails here, because the mask must contain
            // both bits.
            if (!CanViewCalendar(dbManager, userKey, isAdmin, scheduleCalendars, CalendarAuthority.Read | CalendarAuthority.Write)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Throws with the invalid-added-schedules message when either the ownership or the
        /// calendar condition fails.
        /// </summary>
        public static void ValidateAddSchedule(DbManager dbManager, int userKey, bool isAdmin, IList<Schedule> schedules) {
            if (!CanAddSchedule(dbManager, userKey, isAdmin, schedules)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_InvalidAddedSchedules);
            }
        }

		/// <summary>
		/// Single-schedule edit rule used by the file-link checks: admins pass, otherwise only the
		/// owner; a null schedule throws.
		/// </summary>
		private static bool IsEditableSchedule(int userKey, bool isAdmin, Schedule schedule) {
			if (schedule == null) {
				throw new ArgumentNullException("schedule");
			}
			if (isAdmin) {
				return true;
			}
			return schedule.OwnerKey == userKey;
		}
        /// <summary>
        /// Ownership is checked on the stored schedules loaded by key, while the calendar keys come
        /// from the submitted copies. That means the calendars named in the edit must grant Read
        /// and Write, whatever the stored schedule referenced before.
        /// </summary>
        public static bool CanEditSchedule(DbManager dbManager, int userKey, bool isAdmin, IList<Schedule> editedSchedules) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (editedSchedules == null) {
                throw new ArgumentNullException("editedSchedules");
            }
            if (!editedSchedules.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            IList<Schedule> schedules = dbManager.GetSchedule(editedSchedules.Select(p => p.Key).ToArray());
            if (!IsOwnerOf(userKey, schedules)) {
                return false;
            }
            IList<Calendar> scheduleCalendars = dbManager.GetCalendar(CollectScheduleCalendarKey(editedSchedules));
            if (!CanViewCalendar(dbManager, userKey, isAdmin, scheduleCalendars, CalendarAuthority.Read | CalendarAuthority.Write)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Throws with the uneditable-schedule message when either condition of CanEditSchedule
        /// fails.
        /// </summary>
        public static void ValidateEditSchedule(DbManager dbManager, int userKey, bool isAdmin, IList<Schedule> editedSchedules) {
            if (!CanEditSchedule(dbManager, userKey, isAdmin, editedSchedules)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UneditableScheduleFound);
            }
        }

        /// <summary>
        /// Deletion requires ownership of every schedule as passed in; shares on the schedule or
        /// its calendars do not count.
        /// </summary>
        public static bool CanDeleteSchedule(int userKey, bool isAdmin, IList<Schedule> schedules) {
            if (schedules == null) {
                throw new ArgumentNullException("schedules");
            }
            if (!schedules.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, schedules)) {
                return false;
            }
            return true;
        }
        public static void ValidateDeleteSchedule(int userKey, bool isAdmin, IList<Schedule> schedules) {
            if (!CanDeleteSchedule(userKey, isAdmin, schedules)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UndeletableScheduleFound);
            }
        }

        /// <summary>
        /// Tasks carry no shares, so only the owner passes; admin handling lives in the list-level
        /// callers.
        /// </summary>
        private static bool CanViewTask(int userKey, Task task) {
            return task.OwnerKey == userKey;
        }

        /// <summary>
        /// True for an empty list or an admin, otherwise only when the user owns every task.
        /// </summary>
        public static bool CanViewTask(int userKey, bool isAdmin, IList<Task> tasks) {
            if (tasks == null) {
                throw new ArgumentNullException("tasks");
            }
            if (!tasks.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            foreach (Task task in tasks) {
                if (!CanViewTask(userKey, task)) {
                    return false;
                }
            }
            return true;
        }
        public static void ValidateViewTask(int userKey, bool isAdmin, IList<Task> tasks) {
            if (!CanViewTask(userKey, isAdmin, tasks)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UnreadableTaskFound);
            }
        }

        /// <summary>
        /// Splits tasks by owner into viewable and unallowed lists in input order. There is no
        /// all-owned shortcut, so a fully owned list comes back as a new List rather than as the
        /// input instance.
        /// </summary>
        public static IList<Task> GetViewableTask(int userKey, bool isAdmin, IList<Task> tasks, out IList<Task> unallowedTasks) {
            if (tasks == null) {
                throw new ArgumentNullException("tasks");
            }
            unallowedTasks = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Task>.Value;
            if (!tasks.Any()) {
                return tasks;
            }
            if (isAdmin) {
                return tasks;
            }
            IList<Task> viewableTasks = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Task>.Value;
            foreach (Task task in tasks) {
                if (CanViewTask(userKey, task)) {
                    if (viewableTasks == Weldefen.CoolendarCommonApi.Collections.EmptyArray<Task>.Value) {
                        viewableTasks = new List<Task>();
                    }
                    viewableTasks.Add(task);
                }
                else {
                    if (unallowedTasks == Weldefen.CoolendarCommonApi.Collections.EmptyArray<Task>.Value) {
                        unallowedTasks = new List<Task>();
                    }
                    unallowedTasks.Add(task);
                }
            }
            return viewableTasks;
        }
        /// <summary>
        /// Convenience overload that discards the unallowed tasks.
        /// </summary>
        public static IList<Task> GetViewableTask(int userKey, bool isAdmin, IList<Task> tasks) {
            IList<Task> unallowedTasks;
            return GetViewableTask(userKey, isAdmin, tasks, out unallowedTasks);
        }

        /// <summary>
        /// A non-admin may add tasks only when every task carries the user's key as OwnerKey.
        /// </summary>
        public static bool CanAddTask(DbManager dbManager, int userKey, bool isAdmin, IList<Task> tasks) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (tasks == null) {
                throw new ArgumentNullException("tasks");
            }
            if (!tasks.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, tasks)) {
                return false;
            }
            return true;
        }
        public static void ValidateAddTask(DbManager dbManager, int userKey, bool isAdmin, IList<Task> tasks) {
            if (!CanAddTask(dbManager, userKey, isAdmin, tasks)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_InvalidAddedTasks);
            }
        }

		/// <summary>
		/// Single-task edit rule used by the file-link checks: admins pass, otherwise only the
		/// owner; a null task throws.
		/// </summary>
		private static bool IsEditableTask(int userKey, bool isAdmin, Task task) {
	        if (task == null) {
		        throw new ArgumentNullException("task");
	        }
	        if (isAdmin) {
		        return true;
	        }
			return task.OwnerKey == userKey;
		}
        /// <summary>
        /// Ownership is read from the stored tasks loaded by the edited keys, not from the
        /// submitted copies.
        /// </summary>
        public static bool CanEditTask(DbManager dbManager, int userKey, bool isAdmin, IList<Task> editedTasks) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (editedTasks == null) {
                throw new ArgumentNullException("editedTasks");
            }
            if (!editedTasks.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
	        IList<Task> tasks = dbManager.GetTask(editedTasks.Select(p => p.Key).ToArray());
	        if (!IsOwnerOf(userKey, tasks)) {
		        return false;
	        }
            return true;
        }
		public static void ValidateEditTask(DbManager dbManager, int userKey, bool isAdmin, IList<Task> editedTasks) {
			if (!CanEditTask(dbManager, userKey, isAdmin, editedTasks)) {
				ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UneditableTaskFound);
			}
		}

        /// <summary>
        /// Deletion requires ownership of every task as passed in.
        /// </summary>
        public static bool CanDeleteTask(int userKey, bool isAdmin, IList<Task> tasks) {
            if (tasks == null) {
                throw new ArgumentNullException("tasks");
            }
            if (!tasks.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, tasks)) {
                return false;
            }
            return true;
        }
        public static void ValidateDeleteTask(int userKey, bool isAdmin, IList<Task> tasks) {
            if (!CanDeleteTask(userKey, isAdmin, tasks)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UndeletableTaskFound);
            }
        }

        /// <summary>
        /// Same rule as the single-calendar check, using FolderAuthority: the owner passes, as does
        /// any group or user share whose authority includes every requested bit. SharedGroups and
        /// SharedUsers must be non-null.
        /// </summary>
        private static bool CanViewFolder(int userKey, IList<Group> relatedGroups, Folder folder, FolderAuthority authority) {
            if (folder.OwnerKey == userKey) {
                return true;
            }
            foreach (Group relatedGroup in relatedGroups) {
            	FolderSharedGroup sharedGroup = folder.SharedGroups.FirstOrDefault(p => p.GroupKey == relatedGroup.Key);
            	if (sharedGroup != null && (sharedGroup.Authority & authority) == authority) {
                    return true;
                }
            }
            FolderSharedUser sharedUser = folder.SharedUsers.FirstOrDefault(p => p.UserKey == userKey);
            if (sharedUser != null && (sharedUser.Authority & authority) == authority) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// List form with caller-supplied groups: true for an empty list or an admin, otherwise
        /// only when every folder passes the single-folder rule.
        /// </summary>
        public static bool CanViewFolder(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Folder> folders, FolderAuthority authority) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
            if (folders == null) {
                throw new ArgumentNullException("folders");
            }
            if (!folders.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            foreach (Folder folder in folders) {
                if (!CanViewFolder(userKey, relatedGroups, folder, authority)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Fetches related groups only after the empty, admin and all-owned shortcuts fail; before
        /// that, dbManager is not touched.
        /// </summary>
        public static bool CanViewFolder(DbManager dbManager, int userKey, bool isAdmin, IList<Folder> folders, FolderAuthority authority) {
            if (folders == null) {
                throw new ArgumentNullException("folders");
            }
            if (!folders.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (IsOwnerOf(userKey, folders)) {
                return true;
            }
            return CanViewFolder(userKey, isAdmin, dbManager.GetRelatedGroup(userKey), folders, authority);
        }

        /// <summary>
        /// Throws with the unreadable-or-unwritable folder message when the check fails.
        /// </summary>
        public static void ValidateViewFolder(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Folder> folders, FolderAuthority authority) {
            if (!CanViewFolder(userKey, isAdmin, relatedGroups, folders, authority)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UnreadableOrUnwritableFolderFound);
            }
        }
        public static void ValidateViewFolder(DbManager dbManager, int userKey, bool isAdmin, IList<Folder> folders, FolderAuthority authority) {
            if (!CanViewFolder(dbManager, userKey, isAdmin, folders, authority)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UnreadableOrUnwritableFolderFound);
            }
        }

        /// <summary>
        /// Splits folders into viewable and unallowed lists in input order; empty, admin or
        /// all-owned input returns the input list itself with an empty unallowed list.
        /// </summary>
        public static IList<Folder> GetViewableFolder(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Folder> folders, FolderAuthority authority, out IList<Folder> unallowedFolders) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
	        if (folders == null) {
				throw new ArgumentNullException("folders");
			}
            unallowedFolders = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Folder>.Value;
            if (!folders.Any()) {
                return folders;
            }
            if (isAdmin) {
                return folders;
            }
            if (IsOwnerOf(userKey, folders)) {
                return folders;
            }
            IList<Folder> viewableFolders = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Folder>.Value;
            foreach (Folder folder in folders) {
                if (CanViewFolder(userKey, relatedGroups, folder, authority)) {
                    if (viewableFolders == Weldefen.CoolendarCommonApi.Collections.EmptyArray<Folder>.Value) {
                        viewableFolders = new List<Folder>();
                    }
                    viewableFolders.Add(folder);
                }
                else {
                    if (unallowedFolders == Weldefen.CoolendarCommonApi.Collections.EmptyArray<Folder>.Value) {
                        unallowedFolders = new List<Folder>();
                    }
                    unallowedFolders.Add(folder);
                }
            }
            return viewableFolders;
        }
        public static IList<Folder> GetViewableFolder(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Folder> folders, FolderAuthority authority) {
            IList<Folder> unallowedFolders;
            return GetViewableFolder(userKey, isAdmin, relatedGroups, folders, authority, out unallowedFolders);
        }
        /// <summary>
        /// The admin check precedes the empty check; both return the input, so the order does not
        /// change the result. Groups are fetched only when some folder has another owner.
        /// </summary>
        public static IList<Folder> GetViewableFolder(DbManager dbManager, int userKey, bool isAdmin, IList<Folder> folders, FolderAuthority authority, out IList<Folder> unallowedFolders) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (folders == null) {
                throw new ArgumentNullException("folders");
            }
            unallowedFolders = Weldefen.CoolendarCommonApi.Collections.EmptyArray<Folder>.Value;
            if (isAdmin) {
                return folders;
            }
            if (!folders.Any()) {
                return folders;
            }
            if (IsOwnerOf(userKey, folders)) {
                return folders;
            }
            return GetViewableFolder(userKey, isAdmin, dbManager.GetRelatedGroup(userKey), folders, authority, out unallowedFolders);
        }
        public static IList<Folder> GetViewableFolder(DbManager dbManager, int userKey, bool isAdmin, IList<Folder> folders, FolderAuthority authority) {
			IList<Folder> unallowedFolders;
            return GetViewableFolder(dbManager, userKey, isAdmin, folders, authority, out unallowedFolders);
        }

        /// <summary>
        /// New folders must all be owned by the user, and every supplied parent folder must grant
        /// Read and Write through ownership, a group share or a user share. An empty parentFolders
        /// list skips the parent loop. Example: adding a folder under a parent shared with the
        /// user's group at Read only fails.
        /// </summary>
        public static bool CanAddFolder(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Folder> folders, IList<Folder> parentFolders) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
            if (folders == null) {
                throw new ArgumentNullException("folders");
            }
            if (parentFolders == null) {
                throw new ArgumentNullException("parentFolders");
            }
            if (!folders.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, folders)) {
                return false;
            }
            foreach (Folder parentFolder in parentFolders) {
                if (!CanViewFolder(userKey, relatedGroups, parentFolder, FolderAuthority.Read | FolderAuthority.Write)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds the parent list from the ParentKey values of the new folders and loads the groups
        /// and parents before delegating. The empty, admin and ownership checks run first, so no
        /// database call happens when they decide.
        /// </summary>
        public static bool CanAddFolder(DbManager dbManager, int userKey, bool isAdmin, IList<Folder> folders) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (folders == null) {
                throw new ArgumentNullException("folders");
            }
            if (!folders.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, folders)) {
                return false;
            }
            List<int> parentFolderKeys = new List<int>();
            foreach (Folder folder in folders) {
                // A null ParentKey contributes nothing to check. Keys are not deduplicated, so
                // siblings under one parent repeat its key in the request.
                if (folder.ParentKey != null) {
                    parentFolderKeys.Add(folder.ParentKey.Value);
                }
            }
            return CanAddFolder(userKey, isAdmin, dbManager.GetRelatedGroup(userKey), folders, dbManager.GetFolder(parentFolderKeys));
        }
        public static void ValidateAddFolder(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Folder> folders, IList<Folder> parentFolders) {
            if (!CanAddFolder(userKey, isAdmin, relatedGroups, folders, parentFolders)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_InvalidAddedFolders);
            }
        }
        /// <summary>
        /// Throws with the invalid-added-folders message when ownership or a parent's Read|Write
        /// grant is missing.
        /// </summary>
        public static void ValidateAddFolder(DbManager dbManager, int userKey, bool isAdmin, IList<Folder> folders) {
            if (!CanAddFolder(dbManager, userKey, isAdmin, folders)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_InvalidAddedFolders);
            }
        }

        /// <summary>
        /// The parameters have separate roles: folders is the stored state and decides ownership,
        /// editedFolders only decides whether there is anything to check, and each folder in
        /// parentEditedFolders must grant Read and Write.
        /// </summary>
        public static bool CanEditFolder(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Folder> folders, IList<Folder> editedFolders, IList<Folder> parentEditedFolders) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
            if (folders == null) {
                throw new ArgumentNullException("folders");
            }
            if (editedFolders == null) {
                throw new ArgumentNullException("editedFolders");
            }
            if (parentEditedFolders == null) {
                throw new ArgumentNullException("parentEditedFolders");
            }
            // The emptiness gate looks at editedFolders, not at folders, so a non-empty edit goes
            // on to the ownership test even when no stored folders were supplied.
            if (!editedFolders.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, folders)) {
                return false;
            }
            foreach (Folder parentEditedFolder in parentEditedFolders) {
                if (!CanViewFolder(userKey, relatedGroups, parentEditedFolder, FolderAuthority.Read | FolderAuthority.Write)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Loads the stored folders by the edited keys and the parents by the ParentKey values in
        /// the edited copies, so the parent named in the edit is what must grant Read and Write.
        /// </summary>
        public static bool CanEditFolder(DbManager dbManager, int userKey, bool isAdmin, IList<Folder> editedFolders) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
			if (editedFolders == null) {
				throw new ArgumentNullException("editedFolders");
			}
			if (!editedFolders.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
			List<int> parentFolderKeys = new List<int>();
			foreach (Folder editedFolder in editedFolders) {
				if (editedFolder.ParentKey != null) {
					parentFolderKeys.Add(editedFolder.ParentKey.Value);
				}
			}
			// Groups, stored folders and parent folders are all loaded before delegating, so all
			// three queries run on every non-empty, non-admin call.
			return CanEditFolder(userKey, isAdmin, dbManager.GetRelatedGroup(userKey), dbManager.GetFolder(editedFolders.Select(p => p.Key).ToArray()), editedFolders, dbManager.GetFolder(parentFolderKeys));
        }
        /// <summary>
        /// Throws with the uneditable-folder message when the check fails.
        /// </summary>
        public static void ValidateEditFolder(int userKey, bool isAdmin, IList<Group> relatedGroups, IList<Folder> folders, IList<Folder> editedFolders, IList<Folder> parentEditedFolders) {
            if (!CanEditFolder(userKey, isAdmin, relatedGroups, folders, editedFolders, parentEditedFolders)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UneditableFolderFound);
            }
        }
        public static void ValidateEditFolder(DbManager dbManager, int userKey, bool isAdmin, IList<Folder> editedFolders) {
            if (!CanEditFolder(dbManager, userKey, isAdmin, editedFolders)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UneditableFolderFound);
            }
        }

        /// <summary>
        /// Deletion requires ownership of every folder as passed in; shares do not count.
        /// </summary>
        public static bool CanDeleteFolder(int userKey, bool isAdmin, IList<Folder> folders) {
            if (folders == null) {
                throw new ArgumentNullException("folders");
            }
            if (!folders.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, folders)) {
                return false;
            }
            return true;
        }
        public static void ValidateDeleteFolder(int userKey, bool isAdmin, IList<Folder> folders) {
            if (!CanDeleteFolder(userKey, isAdmin, folders)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UndeletableFolderFound);
            }
        }

        /// <summary>
        /// A file linked to a calendar is visible to the link's owner, to the file's owner, or to
        /// anyone the calendar rule grants Read. Every argument must be non-null, even when an
        /// owner match would decide first.
        /// </summary>
        private static bool CanViewCalendarFileInfo(int userKey, IList<Group> relatedGroups, FileLink fileLink, Calendar calendar, FileInfo fileInfo) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
            if (fileLink == null) {
                throw new ArgumentNullException("fileLink");
            }
            if (calendar == null) {
                throw new ArgumentNullException("calendar");
            }
            if (fileInfo == null) {
                throw new ArgumentNullException("fileInfo");
            }
            if (fileLink.OwnerKey == userKey) {
                return true;
            }
            if (fileInfo.OwnerKey == userKey) {
                return true;
            }
            if (!CanViewCalendar(userKey, relatedGroups, calendar, CalendarAuthority.Read)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Schedule-linked files follow the schedule view rule, which also needs the calendars the
        /// schedule references to honour calendar shares.
        /// </summary>
        private static bool CanViewScheduleFileInfo(int userKey, IList<Group> relatedGroups, FileLink fileLink, Schedule schedule, IList<Calendar> scheduleCalendars, FileInfo fileInfo) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
            if (fileLink == null) {
                throw new ArgumentNullException("fileLink");
            }
            if (schedule == null) {
                throw new ArgumentNullException("schedule");
            }
			if (scheduleCalendars == null) {
				throw new ArgumentNullException("scheduleCalendars");
			}
			if (fileInfo == null) {
                throw new ArgumentNullException("fileInfo");
            }
            if (fileLink.OwnerKey == userKey) {
                return true;
            }
            if (fileInfo.OwnerKey == userKey) {
                return true;
            }
            if (!CanViewSchedule(userKey, relatedGroups, schedule, scheduleCalendars)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Task-linked files are visible to the link owner, the file owner or the task owner; tasks
        /// have no shares.
        /// </summary>
        private static bool CanViewTaskFileInfo(int userKey, FileLink fileLink, Task task, FileInfo fileInfo) {
            if (fileLink == null) {
                throw new ArgumentNullException("fileLink");
            }
            if (task == null) {
                throw new ArgumentNullException("task");
            }
            if (fileInfo == null) {
                throw new ArgumentNullException("fileInfo");
            }
            if (fileLink.OwnerKey == userKey) {
                return true;
            }
            if (fileInfo.OwnerKey == userKey) {
                return true;
            }
            if (!CanViewTask(userKey, task)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Folder-linked files need Read on the folder; Write is not required for viewing.
        /// </summary>
        private static bool CanViewFolderFileInfo(int userKey, IList<Group> relatedGroups, FileLink fileLink, Folder folder, FileInfo fileInfo) {
            if (relatedGroups == null) {
                throw new ArgumentNullException("relatedGroups");
            }
            if (fileLink == null) {
                throw new ArgumentNullException("fileLink");
            }
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (fileInfo == null) {
                throw new ArgumentNullException("fileInfo");
            }
            if (fileLink.OwnerKey == userKey) {
                return true;
            }
            if (fileInfo.OwnerKey == userKey) {
                return true;
            }
            if (!CanViewFolder(userKey, relatedGroups, folder, FolderAuthority.Read)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Decides whether every file info is viewable and returns the keys that are not through
        /// unallowedFileInfoKeys. Owned files pass directly; every other key passes when at least
        /// one of its links grants access, tried in the order task, calendar, folder, schedule. A
        /// key leaves fileInfoKeysToCheck as soon as one link grants it, and the method returns
        /// true the moment that list empties. Whatever remains at the end is the unallowed set.
        /// </summary>
        private static bool CanViewFileInfo(DbManager dbManager, int userKey, bool isAdmin, IList<FileInfo> fileInfos, out IList<int> unallowedFileInfoKeys) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (fileInfos == null) {
                throw new ArgumentNullException("fileInfos");
            }
            // For the empty, admin and all-owned shortcuts the unallowed output stays the shared
            // empty list.
            unallowedFileInfoKeys = Weldefen.CoolendarCommonApi.Collections.EmptyArray<int>.Value;
            if (!fileInfos.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (IsOwnerOf(userKey, fileInfos)) {
                return true;
            }

            // Collects each key not owned by the user once. Example: for user 7, keys 10 (owner
            // 7), 11 (owner 2), 11 again and 12 (owner 3) give [11, 12].
            List<int> fileInfoKeysToCheck = new List<int>();
            foreach (FileInfo fileInfo in fileInfos) {
                if (fileInfo.OwnerKey != userKey) {
                    if (!fileInfoKeysToCheck.Contains(fileInfo.Key)) {
                        fileInfoKeysToCheck.Add(fileInfo.Key);
                    }
                }
            }

            // Links are fetched only for the pending keys; when none exist, no target can grant
            // access, so every pending key is reported as unallowed.
            IList<FileLink> fileLinks = dbManager.GetFileLink(fileInfoKeysToCheck);
            if (!fileLinks.Any()) {
                unallowedFileInfoKeys = fileInfoKeysToCheck;
                return false;
            }
            {
                // Task links need no group data, so if this block clears every pending key the
                // method returns before GetRelatedGroup is called.
                IList<FileLink> taskFileLinks = fileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Task).ToArray();
                if (taskFileLinks.Any()) {
                    IList<Task> tasks = dbManager.GetTask(taskFileLinks.Select(p => p.Key.Target.Key).ToArray());
                    if (tasks.Any()) {
                        foreach (FileLink taskFileLink in taskFileLinks) {
                            // Skips a file already granted by an earlier link, so each file is
                            // removed from the pending list at most once.
                            if (fileInfoKeysToCheck.Contains(taskFileLink.Key.FileInfoKey)) {
								FileInfo fileInfo = fileInfos.FirstOrDefault(p => p.Key == taskFileLink.Key.FileInfoKey);
								if (fileInfo != null) {
									Task relatedTask = tasks.FirstOrDefault(p => p.Key == taskFileLink.Key.Target.Key);
									if (relatedTask != null && CanViewTaskFileInfo(userKey, taskFileLink, relatedTask, fileInfo)) {
										// Remove deletes the first occurrence, which is the only
										// one, because keys were added to the list once each.
										fileInfoKeysToCheck.Remove(taskFileLink.Key.FileInfoKey);
										if (!fileInfoKeysToCheck.Any()) {
											return true;
										}
									}
								}
                            }
                        }
                    }
                }
            }

            {
                // The groups are loaded once and reused by the calendar, folder and schedule
                // blocks below.
                IList<Group> relatedGroups = dbManager.GetRelatedGroup(userKey);

                // The filter keeps only links whose file is still pending; it is evaluated once
                // here by ToArray, so files granted by task links cause no calendar query.
                IList<FileLink> calendarFileLinks = fileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Calendar && fileInfoKeysToCheck.Contains(p.Key.FileInfoKey)).ToArray();
                if (calendarFileLinks.Any()) {
                    IList<Calendar> calendars = dbManager.GetCalendar(calendarFileLinks.Select(p => p.Key.Target.Key).ToArray());
                    if (calendars.Any()) {
                        foreach (FileLink calendarFileLink in calendarFileLinks) {
                            if (fileInfoKeysToCheck.Contains(calendarFileLink.Key.FileInfoKey)) {
								FileInfo fileInfo = fileInfos.FirstOrDefault(p => p.Key == calendarFileLink.Key.FileInfoKey);
								if (fileInfo != null) {
									Calendar relatedCalendar = calendars.FirstOrDefault(p => p.Key == calendarFileLink.Key.Target.Key);
									// Files the user owns were excluded earlier, so access here
									// comes from owning the link or from Read on the calendar.
									if (relatedCalendar != null && CanViewCalendarFileInfo(userKey, relatedGroups, calendarFileLink, relatedCalendar, fileInfo)) {
										fileInfoKeysToCheck.Remove(calendarFileLink.Key.FileInfoKey);
										if (!fileInfoKeysToCheck.Any()) {
											return true;
										}
									}
								}
                            }
                        }
                    }
                }

                // Folder links are filtered against the keys still pending after the calendar
                // pass.
                IList<FileLink> folderFileLinks = fileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Folder && fileInfoKeysToCheck.Contains(p.Key.FileInfoKey)).ToArray();
                if (folderFileLinks.Any()) {
                    IList<Folder> folders = dbManager.GetFolder(folderFileLinks.Select(p => p.Key.Target.Key).ToArray());
                    if (folders.Any()) {
                        foreach (FileLink folderFileLink in folderFileLinks) {
                            if (fileInfoKeysToCheck.Contains(folderFileLink.Key.FileInfoKey)) {
								FileInfo fileInfo = fileInfos.FirstOrDefault(p => p.Key == folderFileLink.Key.FileInfoKey);
								if (fileInfo != null) {
									Folder relatedFolder = folders.FirstOrDefault(p => p.Key == folderFileLink.Key.Target.Key);
									if (relatedFolder != null && CanViewFolderFileInfo(userKey, relatedGroups, folderFileLink, relatedFolder, fileInfo)) {
										fileInfoKeysToCheck.Remove(folderFileLink.Key.FileInfoKey);
										if (!fileInfoKeysToCheck.Any()) {
											return true;
										}
									}
								}
                            }
                        }
                    }
                }

                // Schedule links come last; the calendars referenced by all fetched schedules are
                // loaded once and shared, so calendar shares can grant access to schedule files.
                IList<FileLink> scheduleFileLinks = fileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Schedule && fileInfoKeysToCheck.Contains(p.Key.FileInfoKey)).ToArray();
                if (scheduleFileLinks.Any()) {
                    IList<Schedule> schedules = dbManager.GetSchedule(scheduleFileLinks.Select(p => p.Key.Target.Key).ToArray());
                    if (schedules.Any()) {
                        IList<Calendar> scheduleCalendars = dbManager.GetCalendar(CollectScheduleCalendarKey(schedules));
                        foreach (FileLink scheduleFileLink in scheduleFileLinks) {
                            if (fileInfoKeysToCheck.Contains(scheduleFileLink.Key.FileInfoKey)) {
								FileInfo fileInfo = fileInfos.FirstOrDefault(p => p.Key == scheduleFileLink.Key.FileInfoKey);
								if (fileInfo != null) {
									Schedule relatedSchedule = schedules.FirstOrDefault(p => p.Key == scheduleFileLink.Key.Target.Key);
									if (relatedSchedule != null && CanViewScheduleFileInfo(userKey, relatedGroups, scheduleFileLink, relatedSchedule, scheduleCalendars, fileInfo)) {
										fileInfoKeysToCheck.Remove(scheduleFileLink.Key.FileInfoKey);
										if (!fileInfoKeysToCheck.Any()) {
											return true;
										}
									}
								}
                            }
                        }
                    }
                }
            }

            // The list returned through the out parameter is the same List the method removed keys
            // from, holding the keys no link granted.
            unallowedFileInfoKeys = fileInfoKeysToCheck;
            return !fileInfoKeysToCheck.Any();
        }
        /// <summary>
        /// Bool-only wrapper that discards the unallowed keys.
        /// </summary>
        public static bool CanViewFileInfo(DbManager dbManager, int userKey, bool isAdmin, IList<FileInfo> fileInfos) {
			IList<int> unallowedFileInfoKeys;
            return CanViewFileInfo(dbManager, userKey, isAdmin, fileInfos, out unallowedFileInfoKeys);
        }
        /// <summary>
        /// Throws with the unreadable-file-info message when any file is neither owned nor
        /// reachable through a permitted link.
        /// </summary>
        public static void ValidateViewFileInfo(DbManager dbManager, int userKey, bool isAdmin, IList<FileInfo> fileInfos) {
            if (!CanViewFileInfo(dbManager, userKey, isAdmin, fileInfos)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UnreadableFileInfoFound);
            }
        }
        /// <summary>
        /// Runs the full check only for its key output and ignores the bool. With no unallowed
        /// keys, the input list itself is returned along with an empty unallowed list; otherwise
        /// the files are split by key in input order, so every duplicate of an unallowed key lands
        /// in unallowedFileInfos. A null fileInfos or dbManager throws from CanViewFileInfo.
        /// </summary>
        public static IList<FileInfo> GetViewableFileInfo(DbManager dbManager, int userKey, bool isAdmin, IList<FileInfo> fileInfos, out IList<FileInfo> unallowedFileInfos) {
            IList<int> unallowedFileInfoKeys;
            CanViewFileInfo(dbManager, userKey, isAdmin, fileInfos, out unallowedFileInfoKeys);
            if (!unallowedFileInfoKeys.Any()) {
                unallowedFileInfos = Weldefen.CoolendarCommonApi.Collections.EmptyArray<FileInfo>.Value;
                return fileInfos;
            }
            else {
                IList<FileInfo> viewableFileInfos = Weldefen.CoolendarCommonApi.Collections.EmptyArray<FileInfo>.Value;
                unallowedFileInfos = Weldefen.CoolendarCommonApi.Collections.EmptyArray<FileInfo>.Value;
                foreach (FileInfo fileInfo in fileInfos) {
                    if (!unallowedFileInfoKeys.Contains(fileInfo.Key)) {
                        if (viewableFileInfos == Weldefen.CoolendarCommonApi.Collections.EmptyArray<FileInfo>.Value) {
                            viewableFileInfos = new List<FileInfo>();
                        }
                        viewableFileInfos.Add(fileInfo);
                    }
                    else {
                        if (unallowedFileInfos == Weldefen.CoolendarCommonApi.Collections.EmptyArray<FileInfo>.Value) {
                            unallowedFileInfos = new List<FileInfo>();
                        }
                        unallowedFileInfos.Add(fileInfo);
                    }
                }
                return viewableFileInfos;
            }
        }
        /// <summary>
        /// Convenience overload that discards the unallowed files.
        /// </summary>
        public static IList<FileInfo> GetViewableFileInfo(DbManager dbManager, int userKey, bool isAdmin, IList<FileInfo> fileInfos) {
            IList<FileInfo> unallowedFileInfos;
            return GetViewableFileInfo(dbManager, userKey, isAdmin, fileInfos, out unallowedFileInfos);
        }

        /// <summary>
        /// A non-admin may add file infos only when every one carries the user's key as OwnerKey.
        /// </summary>
        public static bool CanAddFileInfo(int userKey, bool isAdmin, IList<FileInfo> fileInfos) {
            if (fileInfos == null) {
                throw new ArgumentNullException("fileInfos");
            }
            if (!fileInfos.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, fileInfos)) {
                return false;
            }
            return true;
        }
        public static void ValidateAddFileInfo(int userKey, bool isAdmin, IList<FileInfo> fileInfos) {
            if (!CanAddFileInfo(userKey, isAdmin, fileInfos)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_InvalidAddedFileInfo);
            }
        }

		/// <summary>
		/// Editing requires ownership as recorded on the file infos passed in; nothing is reloaded,
		/// and links or shares do not grant edit rights.
		/// </summary>
		public static bool CanEditFileInfo(int userKey, bool isAdmin, IList<FileInfo> fileInfos) {
			if (fileInfos == null) {
				throw new ArgumentNullException("fileInfos");
			}
			if (!fileInfos.Any()) {
				return true;
			}
			if (isAdmin) {
				return true;
			}
			if (IsOwnerOf(userKey, fileInfos)) {
				return true;
			}
			return false;
		}
        /// <summary>
        /// Throws with the uneditable-file-info message when any file belongs to someone else.
        /// </summary>
        public static void ValidateEditFileInfo(int userKey, bool isAdmin, IList<FileInfo> fileInfos) {
            if (!CanEditFileInfo(userKey, isAdmin, fileInfos)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UneditableFileInfoFound);
            }
        }

        /// <summary>
        /// True only when every link's target calendar exists and the user may edit it as admin or
        /// owner. A target key with no loaded calendar fails the whole check, and an empty list
        /// returns true without a query.
        /// </summary>
        private static bool IsEditableTargetCalendarOfFileLink(DbManager dbManager, int userKey, bool isAdmin, IList<FileLink> calendarFileLinks) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (calendarFileLinks == null) {
                throw new ArgumentNullException("calendarFileLinks");
            }
            if (!calendarFileLinks.Any()) {
                return true;
            }
            IList<Calendar> calendars = dbManager.GetCalendar(calendarFileLinks.Select(p => p.Key.Target.Key).ToArray());
            foreach (FileLink calendarFileLink in calendarFileLinks) {
				Calendar calendar = calendars.FirstOrDefault(p => p.Key == calendarFileLink.Key.Target.Key);
                if (calendar == null) {
                    return false;
                }
                if (!IsEditableCalendar(userKey, isAdmin, calendar)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same rule for schedule targets: each must exist and be editable by the user.
        /// </summary>
        private static bool IsEditableTargetScheduleOfFileLink(DbManager dbManager, int userKey, bool isAdmin, IList<FileLink> scheduleFileLinks) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (scheduleFileLinks == null) {
                throw new ArgumentNullException("scheduleFileLinks");
            }
            if (!scheduleFileLinks.Any()) {
                return true;
            }
            IList<Schedule> schedules = dbManager.GetSchedule(scheduleFileLinks.Select(p => p.Key.Target.Key).ToArray());
            foreach (FileLink scheduleFileLink in scheduleFileLinks) {
				Schedule schedule = schedules.FirstOrDefault(p => p.Key == scheduleFileLink.Key.Target.Key);
                if (schedule == null) {
                    return false;
                }
                if (!IsEditableSchedule(userKey, isAdmin, schedule)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same rule for task targets: each must exist and be editable by the user.
        /// </summary>
        private static bool IsEditableTargetTaskOfFileLink(DbManager dbManager, int userKey, bool isAdmin, IList<FileLink> taskFileLinks) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (taskFileLinks == null) {
                throw new ArgumentNullException("taskFileLinks");
            }
            if (!taskFileLinks.Any()) {
                return true;
            }
            IList<Task> tasks = dbManager.GetTask(taskFileLinks.Select(p => p.Key.Target.Key).ToArray());
            foreach (FileLink taskFileLink in taskFileLinks) {
				Task task = tasks.FirstOrDefault(p => p.Key == taskFileLink.Key.Target.Key);
                if (task == null) {
                    return false;
                }
                if (!IsEditableTask(userKey, isAdmin, task)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A non-admin may add links only when owning all of them, able to edit every calendar,
        /// schedule and task target, holding Read and Write on every folder target, and able to
        /// view every linked file. Each stage returns false on its first failure, so later queries
        /// run only when the earlier stages pass.
        /// </summary>
        public static bool CanAddFileLink(DbManager dbManager, int userKey, bool isAdmin, IList<FileLink> fileLinks) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (fileLinks == null) {
                throw new ArgumentNullException("fileLinks");
            }
            if (!fileLinks.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (!IsOwnerOf(userKey, fileLinks)) {
                return false;
            }

            IList<FileLink> calendarFileLinks = fileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Calendar).ToArray();
            if (!IsEditableTargetCalendarOfFileLink(dbManager, userKey, isAdmin, calendarFileLinks)) {
                return false;
            }

            IList<FileLink> scheduleFileLinks = fileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Schedule).ToArray();
            if (!IsEditableTargetScheduleOfFileLink(dbManager, userKey, isAdmin, scheduleFileLinks)) {
                return false;
            }

            IList<FileLink> taskFileLinks = fileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Task).ToArray();
            if (!IsEditableTargetTaskOfFileLink(dbManager, userKey, isAdmin, taskFileLinks)) {
                return false;
            }

            IList<FileLink> folderFileLinks = fileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Folder).ToArray();
            if (folderFileLinks.Any()) {
                // Null marks that the groups have not been loaded yet; they are fetched at the
                // first folder that exists and reused for the rest.
                IList<Group> relatedGroups = null;
                IList<Folder> folders = dbManager.GetFolder(folderFileLinks.Select(p => p.Key.Target.Key).ToArray());
                foreach (FileLink folderFileLink in folderFileLinks) {
					Folder folder = folders.FirstOrDefault(p => p.Key == folderFileLink.Key.Target.Key);
                    if (folder == null) {
                        return false;
                    }
                    if (relatedGroups == null) {
                        relatedGroups = dbManager.GetRelatedGroup(userKey);
                    }
                    // Folder targets accept a Read|Write share, whereas calendar, schedule and
                    // task targets need ownership.
                    if (!CanViewFolder(userKey, relatedGroups, folder, FolderAuthority.Read | FolderAuthority.Write)) {
                        return false;
                    }
                }
            }

            // Every link must fall into one of the four target types; a link of any other type
            // makes the sum smaller than the count. Because this runs after the per-type checks, a
            // false from those stages returns before the exception can be thrown.
            if (fileLinks.Count != calendarFileLinks.Count + scheduleFileLinks.Count + taskFileLinks.Count + folderFileLinks.Count) {
                throw new InvalidOperationException("CanAddFileLink method has detected unkonwn FileLinkTarget.");
            }

            // File keys are not deduplicated here; CanViewFileInfo collapses repeated keys itself.
            IList<FileInfo> fileInfos = dbManager.GetFileInfo(fileLinks.Select(p => p.Key.FileInfoKey).ToArray());
            if (!CanViewFileInfo(dbManager, userKey, isAdmin, fileInfos)) {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Throws with the invalid-added-file-link message when any stage of CanAddFileLink fails.
        /// </summary>
        public static void ValidateAddFileLink(DbManager dbManager, int userKey, bool isAdmin, IList<FileLink> fileLinks) {
            if (!CanAddFileLink(dbManager, userKey, isAdmin, fileLinks)) {
                ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_InvalidAddedFileLink);
            }
        }

        /// <summary>
        /// A non-admin may delete the links they own. For links owned by someone else, the user
        /// must be able to edit the target calendar, schedule or task. A foreign link to a folder
        /// always fails for a non-admin.
        /// </summary>
        public static bool CanDeleteFileLink(DbManager dbManager, int userKey, bool isAdmin, IList<FileLink> fileLinks) {
            if (dbManager == null) {
                throw new ArgumentNullException("dbManager");
            }
            if (fileLinks == null) {
                throw new ArgumentNullException("fileLinks");
            }
            if (!fileLinks.Any()) {
                return true;
            }
            if (isAdmin) {
                return true;
            }
            if (IsOwnerOf(userKey, fileLinks)) {
                return true;
            }

			// Only links owned by other users go through the target checks; the user's own links
			// in a mixed list need no further test.
			IList<FileLink> remainedFileLinks = fileLinks.Where(p => p.OwnerKey != userKey).ToArray();
            // This check runs before any database query, so a foreign folder link rejects the
            // request at no database cost.
            if (remainedFileLinks.Any(p => p.Key.Target.Type == FileLinkTargetType.Folder)) {
                return false;
            }

            IList<FileLink> calendarFileLinks = remainedFileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Calendar).ToArray();
            if (!IsEditableTargetCalendarOfFileLink(dbManager, userKey, isAdmin, calendarFileLinks)) {
                return false;
            }

            IList<FileLink> scheduleFileLinks = remainedFileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Schedule).ToArray();
            if (!IsEditableTargetScheduleOfFileLink(dbManager, userKey, isAdmin, scheduleFileLinks)) {
                return false;
            }

            IList<FileLink> taskFileLinks = remainedFileLinks.Where(p => p.Key.Target.Type == FileLinkTargetType.Task).ToArray();
            if (!IsEditableTargetTaskOfFileLink(dbManager, userKey, isAdmin, taskFileLinks)) {
                return false;
            }

            // Folder links were rejected above, so the remaining links must all be calendar,
            // schedule or task links; any other target type throws InvalidOperationException.
            if (remainedFileLinks.Count != calendarFileLinks.Count + scheduleFileLinks.Count + taskFileLinks.Count) {
                throw new InvalidOperationException("CanDeleteFileLink method has detected unkonwn FileLinkTarget.");
            }
            return true;
        }
		/// <summary>
		/// Throws with the undeletable-file-link message when any link fails the rules of
		/// CanDeleteFileLink.
		/// </summary>
		public static void ValidateDeleteFileLink(DbManager dbManager, int userKey, bool isAdmin, IList<FileLink> fileLinks) {
			if (!CanDeleteFileLink(dbManager, userKey, isAdmin, fileLinks)) {
				ThrowValidationFailedException(Weldefen.Coolendar2Api.Properties.Resources.Authorizer_S_UndeletableFileLinkFound);
			}
		}
    }
}
