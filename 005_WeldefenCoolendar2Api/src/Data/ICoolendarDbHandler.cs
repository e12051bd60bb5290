/*
 * Declares the storage contract for calendars, schedules, tasks, folders, file records and server
 * settings, plus the tables that attach users, groups, calendars and files to them. Most entity
 * groups share one shape: reads by lists of keys, and for the main entities also a filtered count
 * and a filtered query with optional range and sort. Writes are split into add, edit and delete
 * calls. Colors use the WPF Color type from System.Windows.Media, and common contract types come
 * in through the Cmn alias.
 */
using System;
using System.Windows.Media;
using System.Collections.Generic;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.Coolendar2Api.DataContracts;
using Cmn = Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
	/// <summary>
	/// Extends IDbHandler, so an implementation must also satisfy that base contract.
	/// </summary>
	public interface ICoolendarDbHandler : IDbHandler
	{
		#region Metadata
		IList<NameValue> GetMetadata(IList<string> names);
		#endregion

		#region Calendar
		/// <summary>
		/// Count and query take the same filter and security-filter types, so the same pair can be
		/// passed to both to get a total that matches the rows the paged query returns.
		/// </summary>
		int GetCalendarCount(CalendarFilter filter, CalendarSecurityFilter securityFilter = null);
		IList<RawCalendar> GetCalendar(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Cmn.Range range = null, Cmn.Sort<CalendarSortTarget> sort = null);
		/// <summary>
		/// This key-list overload takes no security filter, so any access check for these keys has
		/// to happen outside this call.
		/// </summary>
		IList<RawCalendar> GetCalendar(IList<int> calendarKeys);
		/// <summary>
		/// Takes createDate from the caller, while EditCalendar has no such parameter, so the
		/// creation time can only be set on add; returns an int, unlike the void adds of the
		/// setting and sharing tables.
		/// </summary>
		int AddCalendar(int ownerKey, string name, string description, bool defaultIsImportant, Color defaultColor, DateTime createDate);
		bool EditCalendar(int calendarKey, int ownerKey, string name, string description, bool defaultIsImportant, Color defaultColor);
		/// <summary>
		/// Deletes return an int and edits return a bool, so callers get a count back from deletes
		/// but only a yes or no from edits.
		/// </summary>
		int DeleteCalendar(IList<int> calendarKeys);
		#endregion

		#region CalendarUserSetting
		/// <summary>
		/// A setting is addressed by the pair of calendar key and user key; importance and color
		/// are nullable here, unlike the calendar's non-null defaults.
		/// </summary>
		IList<RawCalendarUserSetting> GetCalendarUserSetting(IList<int> calendarKeys, IList<int> userKeys);
		void AddCalendarUserSetting(int calendarKey, int userKey, bool? isImportant, Color? color, bool isInUse);
		bool EditCalendarUserSetting(int calendarKey, int userKey, bool? isImportant, Color? color, bool isInUse);
		int DeleteCalendarUserSetting(IList<int> calendarKeys, IList<int> userKeys);
		/// <summary>
		/// This overload takes only calendar keys, with no user list, for removals by calendar
		/// alone.
		/// </summary>
		int DeleteCalendarUserSetting(IList<int> calendarKeys);
		#endregion

		#region CalendarSharedGroup
		IList<RawCalendarSharedGroup> GetCalendarSharedGroup(IList<int> calendarKeys);
		/// <summary>
		/// Sharing with a group carries a CalendarAuthority, and EditCalendarSharedGroup changes
		/// only that authority for an existing pair.
		/// </summary>
		void AddCalendarSharedGroup(int calendarKey, int groupKey, CalendarAuthority authority);
		bool EditCalendarSharedGroup(int calendarKey, int groupKey, CalendarAuthority authority);
		int DeleteCalendarSharedGroup(IList<int> calendarKeys, IList<int> groupKeys);
		int DeleteCalendarSharedGroup(IList<int> calendarKeys);
		#endregion

		#region CalendarSharedUser
		IList<RawCalendarSharedUser> GetCalendarSharedUser(IList<int> calendarKeys);
		void AddCalendarSharedUser(int calendarKey, int userKey, CalendarAuthority authority);
		bool EditCalendarSharedUser(int calendarKey, int userKey, CalendarAuthority authority);
		int DeleteCalendarSharedUser(IList<int> calendarKeys, IList<int> userKeys);
		int DeleteCalendarSharedUser(IList<int> calendarKeys);
		#endregion

		#region Schedule
		int GetScheduleCount(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null);
		IList<RawSchedule> GetSchedule(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Cmn.Range range = null, Cmn.Sort<ScheduleSortTarget> sort = null);
		IList<RawSchedule> GetSchedule(IList<int> scheduleKeys);
		/// <summary>
		/// Flags for all-day, anniversary and holiday travel with the dates; createDate is set only
		/// here, since EditSchedule does not take it.
		/// </summary>
		int AddSchedule(DateTime startDate, DateTime endDate, string name, string description, int ownerKey, bool isAllDay, bool isAnniversary, bool isHoliday, bool defaultIsImportant, DateTime createDate);
		bool EditSchedule(int scheduleKey, DateTime startDate, DateTime endDate, string name, string description, int ownerKey, bool isAllDay, bool isAnniversary, bool isHoliday, bool defaultIsImportant);
		int DeleteSchedule(IList<int> scheduleKeys);
		#endregion

		#region ScheduleRepeat
		int GetScheduleRepeatCount(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null);
		IList<RawScheduleRepeat> GetScheduleRepeat(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Cmn.Range range = null, Cmn.Sort<ScheduleRepeatSortTarget> sort = null);
		IList<RawScheduleRepeat> GetScheduleRepeat(IList<int> scheduleKeys);
		/// <summary>
		/// Repeat rows are keyed by schedule key alone; endDate and intervalSubtype are nullable,
		/// and the weekdays are passed as a string rather than a list.
		/// </summary>
		void AddScheduleRepeat(int scheduleKey, DateTime startDate, DateTime? endDate, Cmn.RepeatIntervalType intervalType, Cmn.RepeatIntervalSubtype? intervalSubtype, string intervalDayOfWeeks, int interval);
		bool EditScheduleRepeat(int scheduleKey, DateTime startDate, DateTime? endDate, Cmn.RepeatIntervalType intervalType, Cmn.RepeatIntervalSubtype? intervalSubtype, string intervalDayOfWeeks, int interval);
		int DeleteScheduleRepeat(IList<int> scheduleKeys);
		#endregion

		#region ScheduleRepeatException
		IList<RawScheduleRepeatException> GetScheduleRepeatException(IList<int> scheduleKeys);
		/// <summary>
		/// An exception is identified by schedule key plus an int position, with no edit call, so
		/// changes mean delete and add.
		/// </summary>
		void AddScheduleRepeatException(int scheduleKey, int position);
		int DeleteScheduleRepeatException(IList<int> scheduleKeys, IList<int> positions);
		int DeleteScheduleRepeatException(IList<int> scheduleKeys);
		#endregion

		#region ScheduleUserSetting
		IList<RawScheduleUserSetting> GetScheduleUserSetting(IList<int> scheduleKeys, IList<int> userKeys);
		void AddScheduleUserSetting(int scheduleKey, int userKey, bool? isImportant, Color? color);
		bool EditScheduleUserSetting(int scheduleKey, int userKey, bool? isImportant, Color? color);
		int DeleteScheduleUserSetting(IList<int> scheduleKeys, IList<int> userKeys);
		int DeleteScheduleUserSetting(IList<int> scheduleKeys);
		#endregion

		#region ScheduleCalendar
		IList<RawScheduleCalendar> GetScheduleCalendar(IList<int> scheduleKeys);
		void AddScheduleCalendar(int scheduleKey, int calendarKey);
		int DeleteScheduleCalendar(IList<int> scheduleKeys, IList<int> calendarKeys);
		int DeleteScheduleCalendar(IList<int> scheduleKeys);
		/// <summary>
		/// Needs its own name because a second single IList&lt;int&gt; overload of
		/// DeleteScheduleCalendar would clash with the one taking schedule keys.
		/// </summary>
		int DeleteScheduleCalendarByCalendarKey(IList<int> calendarKeys);
		#endregion

		#region ScheduleSharedGroup
		IList<RawScheduleSharedGroup> GetScheduleSharedGroup(IList<int> scheduleKeys);
		/// <summary>
		/// Unlike calendar and folder sharing, schedule sharing carries no authority and has no
		/// edit call.
		/// </summary>
		void AddScheduleSharedGroup(int scheduleKey, int groupKey);
		int DeleteScheduleSharedGroup(IList<int> scheduleKeys, IList<int> groupKeys);
		int DeleteScheduleSharedGroup(IList<int> scheduleKeys);
		#endregion

		#region ScheduleSharedUser
		IList<RawScheduleSharedUser> GetScheduleSharedUser(IList<int> scheduleKeys);
		void AddScheduleSharedUser(int scheduleKey, int userKey);
		int DeleteScheduleSharedUser(IList<int> scheduleKeys, IList<int> userKeys);
		int DeleteScheduleSharedUser(IList<int> scheduleKeys);
		#endregion

		#region Task
		int GetTaskCount(TaskFilter filter, TaskSecurityFilter securityFilter = null);
		IList<RawTask> GetTask(TaskFilter filter, TaskSecurityFilter securityFilter = null, Cmn.Range range = null, Cmn.Sort<TaskSortTarget> sort = null);
		IList<RawTask> GetTask(IList<int> taskKeys);
		/// <summary>
		/// Nullable&lt;Color&gt; is the same type as Color?; color and due date are optional for
		/// tasks.
		/// </summary>
		int AddTask(int ownerKey, string content, bool isCompleted, bool isImportant, Nullable<Color> color, DateTime? dueDate, DateTime createDate);
		bool EditTask(int taskKey, int ownerKey, string content, bool isCompleted, bool isImportant, Nullable<Color> color, DateTime? dueDate);
		int DeleteTask(IList<int> taskKeys);
		#endregion

		#region Folder
		int GetFolderCount(FolderFilter filter, FolderSecurityFilter securityFilter = null);
		IList<RawFolder> GetFolder(FolderFilter filter, FolderSecurityFilter securityFilter = null, Cmn.Range range = null, Cmn.Sort<FolderSortTarget> sort = null);
		IList<RawFolder> GetFolder(IList<int> folderKeys);
		/// <summary>
		/// A null parentKey is accepted, unlike the required owner key.
		/// </summary>
		int AddFolder(int? parentKey, int ownerKey, string name, string description, DateTime createDate);
		bool EditFolder(int folderKey, int? parentKey, int ownerKey, string name, string description);
		int DeleteFolder(IList<int> folderKeys);
		#endregion

		#region FolderSharedGroup
		IList<RawFolderSharedGroup> GetFolderSharedGroup(IList<int> folderKeys);
		void AddFolderSharedGroup(int folderKey, int groupKey, FolderAuthority authority);
		bool EditFolderSharedGroup(int folderKey, int groupKey, FolderAuthority authority);
		int DeleteFolderSharedGroup(IList<int> folderKeys, IList<int> groupKeys);
		int DeleteFolderSharedGroup(IList<int> folderKeys);
		#endregion

		#region FolderSharedUser
		IList<RawFolderSharedUser> GetFolderSharedUser(IList<int> folderKeys);
		void AddFolderSharedUser(int folderKey, int userKey, FolderAuthority authority);
		bool EditFolderSharedUser(int folderKey, int userKey, FolderAuthority authority);
		int DeleteFolderSharedUser(IList<int> folderKeys, IList<int> userKeys);
		int DeleteFolderSharedUser(IList<int> folderKeys);
		#endregion

		#region FileInfo
		int GetFileInfoCount(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null);
		IList<DataContracts.FileInfo> GetFileInfo(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Cmn.Range range = null, Cmn.Sort<FileInfoSortTarget> sort = null);
		IList<DataContracts.FileInfo> GetFileInfo(IList<int> fileInfoKeys);
		/// <summary>
		/// Size is a long, so file sizes are not limited to the int range used for keys.
		/// </summary>
		int AddFileInfo(int ownerKey, string name, long size, bool isUploaded, DateTime createDate);
		bool EditFileInfo(int fileInfoKey, int ownerKey, string name, long size, bool isUploaded);
		int DeleteFileInfo(IList<int> fileInfoKeys);
		#endregion

		#region FileLink
		/// <summary>
		/// The three lists filter target type, target key and file key together; the shorter
		/// overloads drop the file-key filter or select by file keys only.
		/// </summary>
		IList<FileLink> GetFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys, IList<int> fileInfoKeys);
		IList<FileLink> GetFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys);
		IList<FileLink> GetFileLink(IList<int> fileInfoKeys);
		/// <summary>
		/// A link records its own owner and creation date, separate from those of the file record
		/// it points to.
		/// </summary>
		void AddFileLink(FileLinkTargetType targetType, int targetKey, int fileInfoKey, int ownerKey, DateTime createDate);
		int DeleteFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys, IList<int> fileInfoKeys);
		int DeleteFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys);
		int DeleteFileLink(IList<int> fileInfoKeys);
		#endregion

		#region ServerConfig
		/// <summary>
		/// Server settings are addressed by string name, not by int key.
		/// </summary>
		IList<NameValue> GetServerConfig(IList<string> names);
		void AddServerConfig(string name, string value);
		bool EditServerConfig(string name, string value);
		int DeleteServerConfig(IList<string> names);
		#endregion

		#region ServerUserConfig
		/// <summary>
		/// Per-user settings are addressed by the pair of user key and name; the one-list overload
		/// selects by user keys only.
		/// </summary>
		IList<UserNameValue> GetServerUserConfig(IList<int> userKeys, IList<string> names);
		IList<UserNameValue> GetServerUserConfig(IList<int> userKeys);
		void AddServerUserConfig(int userKey, string name, string value);
		bool EditServerUserConfig(int userKey, string name, string value);
		int DeleteServerUserConfig(IList<int> userKeys, IList<string> names);
		int DeleteServerUserConfig(IList<int> userKeys);
		#endregion
	}
}
