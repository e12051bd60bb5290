using System;
using System.Collections.Generic;
using System.ServiceModel;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.WcfServices
{
    /// <summary>
    /// The service contract of Core
    /// </summary>
    [ServiceContract(Namespace = "http://weldefen.com/WCF/Coolendar2", SessionMode = SessionMode.Allowed)]
    public interface ICore : IServiceBase
    {
        #region Metadata

        /// <summary>
        /// Get Metadata
        /// </summary>
        [OperationContract]
        CoreMetadata GetMetadata();

        #endregion

        #region Group

        /// <summary>
        /// Get a number of Group ignoring a range
        /// </summary>
        /// <param name="filter">Group filter</param>
        /// <returns>A number of Group</returns>
        [OperationContract]
        int GetGroupCount(GroupFilter filter);

        /// <summary>
        /// Get Group
        /// </summary>
        /// <param name="filter">Group filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>Group collection</returns>
        [OperationContract]
        IList<Group> GetGroup(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null);

        /// <summary>
        /// Get Group by key
        /// </summary>
        /// <param name="groupKeys">Group keys</param>
        /// <returns>Group collection</returns>
        [OperationContract]
        IList<Group> GetGroupByKey(IList<int> groupKeys);

        /// <summary>
        /// Get GroupPath by key
        /// </summary>
        /// <param name="groupKeys">Group keys</param>
        /// <returns>GroupPath collection</returns>
        [OperationContract]
        IList<GroupPath> GetGroupPath(IList<int> groupKeys);

        #endregion

        #region Rank

        /// <summary>
        /// Get a number of Rank ignoring a range
        /// </summary>
        /// <param name="filter">Rank filter</param>
        /// <returns>A number of Rank</returns>
        [OperationContract]
        int GetRankCount(RankFilter filter);

        /// <summary>
        /// Get Rank
        /// </summary>
        /// <param name="filter">Rank filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>Rank collection</returns>
        [OperationContract]
        IList<Rank> GetRank(RankFilter filter, Range range = null, Sort<RankSortTarget> sort = null);

        /// <summary>
        /// Get Rank by key
        /// </summary>
        /// <param name="rankKeys">Rank keys</param>
        /// <returns>Rank collection</returns>
        [OperationContract]
        IList<Rank> GetRankByKey(IList<int> rankKeys);

        /// <summary>
        /// Get RankPath by key
        /// </summary>
        /// <param name="rankKeys">Rank keys</param>
        /// <returns>RankPath collection</returns>
        [OperationContract]
        IList<RankPath> GetRankPath(IList<int> rankKeys);

        #endregion

        #region User

        /// <summary>
        /// Get a number of User ignoring a range
        /// </summary>
        /// <param name="filter">User filter</param>
        /// <returns>A number of User</returns>
        [OperationContract]
        int GetUserCount(UserFilter filter);

        /// <summary>
        /// Get User
        /// </summary>
        /// <param name="filter">User filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>User collection</returns>
        [OperationContract]
        IList<User> GetUser(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null);

        /// <summary>
        /// Get User by key
        /// </summary>
        /// <param name="userKeys">User keys</param>
        /// <returns>User collection</returns>
        [OperationContract]
        IList<User> GetUserByKey(IList<int> userKeys);

        /// <summary>
        /// Get UserStanding by key
        /// </summary>
        /// <param name="userKeys">User keys</param>
        /// <returns>UserStanding collection</returns>
        [OperationContract]
        IList<UserStanding> GetUserStanding(IList<int> userKeys);

        #endregion

        #region RealTopic

        /// <summary>
        /// Gets the RealCalendar, RealSchedule, RealTask and RealFolder that match the criteria specified by the filter.
        /// </summary>
        /// <remarks>Excludes soft-deleted calendars, folders, schedules and tasks. Result may have overlaps and empty groupings.
        /// The returned RealFolders will only link to non-soft-deleted FileInfos and the returned RealSchedules will only link
        /// to non-soft-deleted invitee User and InviteeGroups.</remarks>
        /// <param name="filter">An appropriate RealTopicFilter</param>
        /// <returns>Matching read-only RealTopics.</returns>
        [OperationContract]
        IList<RealTopic> GetRealTopic(RealTopicFilter filter);

        #endregion

        #region Calendar

        /// <summary>
        /// Get a number of Calendar ignoring a range (somewhat "filtered" by the SecurityFilter instead of Filter)
        /// </summary>
        /// <param name="filter">Calendar filter</param>
        /// <param name="securityFilter">Calendar security filter</param>
        /// <returns>A number of Calendar</returns>
        /// <remarks>In addition to the SecurityFilter, the Filter, VisibilityFilter, and EffectiveAccessFilter acts as full filters.</remarks>
        [OperationContract]
        int GetCalendarCountEx(CalendarFilter filter, CalendarSecurityFilter securityFilter = null);

        /// <summary>
        /// Get Calendar (with filter and security filter)
        /// </summary>
        /// <param name="filter">Calendar filter</param>
        /// <param name="securityFilter">Calendar security filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>Calendar collection</returns>
        /// <remarks>In addition to the SecurityFilter, the Filter, VisibilityFilter, and EffectiveAccessFilter acts as full filters.</remarks>
        [OperationContract]
        IList<Calendar> GetCalendarEx(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null,
            Sort<CalendarSortTarget> sort = null);

        /// <summary>
        /// Get a number of Calendar ignoring a range
        /// </summary>
        /// <param name="filter">Calendar filter</param>
        /// <returns>A number of Calendar</returns>
        [OperationContract]
        int GetCalendarCount(CalendarFilter filter);

        /// <summary>
        /// Get Calendar
        /// </summary>
        /// <param name="filter">Calendar filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>Calendar collection</returns>
        [OperationContract]
        IList<Calendar> GetCalendar(CalendarFilter filter, Range range = null, Sort<CalendarSortTarget> sort = null);

        /// <summary>
        /// Get Calendar by key
        /// </summary>
        /// <param name="calendarKeys">Calendar keys</param>
        /// <returns>Calendar collection</returns>
        [OperationContract]
        IList<Calendar> GetCalendarByKey(IList<int> calendarKeys);

        /// <summary>
        /// Add Calendar
        /// </summary>
        /// <param name="calendars">Calendars (Calendar Key does not have to be specified)</param>
        /// <returns>The keys of calendars added</returns>
        [OperationContract]
        IList<int> AddCalendar(IList<Calendar> calendars);

        /// <summary>
        /// Edit Calendar
        /// </summary>
        /// <param name="calendars">Calendars (Calendar Key must be specified)</param>
        /// <returns>The keys of calendars edited</returns>
        [OperationContract]
        IList<int> EditCalendar(IList<Calendar> calendars);

        /// <summary>
        /// Delete Calendar
        /// </summary>
        /// <param name="calendarKeys">Calendar keys</param>
        /// <returns>A number of Calendar deleted</returns>
        [OperationContract]
        int DeleteCalendar(IList<int> calendarKeys);

        /// <summary>
        /// Get the user-specific settings of the given calendars
        /// </summary>
        /// <param name="calendarKeys">Calendar keys</param>
        /// <returns>the user-specific settings of the given calendars</returns>
        /// <remarks>Returns all calendars requested even if some calendar keys are not found.
        /// Use the length of the returned collection and the Key property of CalendarUserSetting to
        /// ascertain the exact result.</remarks>
        [OperationContract]
        IList<CalendarUserSetting> GetCalendarUserSetting(IList<int> calendarKeys);

        /// <summary>
        /// Set the user-specific settings of the calendars
        /// </summary>
        /// <param name="calendarUserSettings">Collection of calendar user settings</param>
        /// <remarks>Unlike other operations, this operation throws an exception
        /// if any one of the specified calendar keys cannot be found</remarks>
        [OperationContract]
        void SetCalendarUserSetting(IList<CalendarUserSetting> calendarUserSettings);

        #endregion

        #region Schedule

        /// <summary>
        /// Get a number of Schedule ignoring a range (somewhat "filtered" by the SecurityFilter instead of Filter)
        /// </summary>
        /// <param name="filter">Schedule filter</param>
        /// <param name="securityFilter">Schedule security filter</param>
        /// <returns>A number of Schedule</returns>
        /// <remarks>In addition to the SecurityFilter, anything not starred (plus CalendarKey and TimeZoneId) in the ScheduleFilter acts
        /// as full and strict filters.</remarks>
        [OperationContract]
        int GetScheduleCountEx(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null);

        /// <summary>
        /// Get Schedule (with filter and security filter)
        /// </summary>
        /// <param name="filter">Schedule filter</param>
        /// <param name="securityFilter">Schedule security filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>Schedule collection</returns>
        /// <remarks>In addition to the SecurityFilter, anything not starred (plus CalendarKey and TimeZoneId) in the ScheduleFilter acts
        /// as full and strict filters.</remarks>
        [OperationContract]
        IList<Schedule> GetScheduleEx(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null,
            Sort<ScheduleSortTarget> sort = null);

        /// <summary>
        /// Get a number of Schedule ignoring a range
        /// </summary>
        /// <param name="filter">Schedule filter</param>
        /// <returns>A number of Schedule</returns>
        [OperationContract]
        int GetScheduleCount(ScheduleFilter filter);

        /// <summary>
        /// Get Schedule
        /// </summary>
        /// <param name="filter">Schedule filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>Schedule collection</returns>
        [OperationContract]
        IList<Schedule> GetSchedule(ScheduleFilter filter, Range range = null, Sort<ScheduleSortTarget> sort = null);

        /// <summary>
        /// Get Schedule by key
        /// </summary>
        /// <param name="scheduleKeys">Schedule keys</param>
        /// <returns>Schedule collection</returns>
        [OperationContract]
        IList<Schedule> GetScheduleByKey(IList<int> scheduleKeys);

        /// <summary>
        /// Add Schedule
        /// </summary>
        /// <param name="schedules">Schedules (Schedule Key does not have to be specified)</param>
        /// <returns>The keys of schedules added</returns>
        [OperationContract]
        IList<int> AddSchedule(IList<Schedule> schedules);

        /// <summary>
        /// Edit Schedule
        /// </summary>
        /// <param name="schedules">Schedules (Schedule Key must be specified)</param>
        /// <returns>The keys of schedules edited</returns>
        [OperationContract]
        IList<int> EditSchedule(IList<Schedule> schedules);

        /// <summary>
        /// Get the user-specific settings of the given schedules
        /// </summary>
        /// <param name="scheduleKeys">Schedule keys</param>
        /// <returns>the user-specific settings of the given schedules</returns>
        /// <remarks>Returns all schedules requested even if some schedule keys are not found.
        /// Use the length of the returned collection and the Key property of ScheduleUserSetting to
        /// ascertain the exact result.</remarks>
        [OperationContract]
        IList<ScheduleUserSetting> GetScheduleUserSetting(IList<int> scheduleKeys);

        /// <summary>
        /// Delete Schedule
        /// </summary>
        /// <param name="scheduleKeys">Schedule keys</param>
        /// <returns>A number of Schedule deleted</returns>
        [OperationContract]
        int DeleteSchedule(IList<int> scheduleKeys);

        /// <summary>
        /// Set the user-specific settings of the schedules
        /// </summary>
        /// <param name="scheduleUserSettings">Collection of schedule user settings</param>
        /// <remarks>Unlike other operations, this operation throws an exception
        /// if any one of the specified schedule keys cannot be found</remarks>
        [OperationContract]
        void SetScheduleUserSetting(IList<ScheduleUserSetting> scheduleUserSettings);

        #endregion

        #region RealSchedule

        /// <summary>
        /// Gets the RealSchedules that match the criteria specified by the filter.
        /// </summary>
        /// <remarks>Excludes soft-deleted calendars and schedules. Result may have overlaps and empty groupings.
        /// The returned RealSchedules will only link to non-soft-deleted invitee User, InviteeGroups and FileInfos.</remarks>
        /// <param name="filter">An appropriate RealScheduleFilter.</param>
        /// <param name="securityFilter">An appropriate ScheduleSecurityFilter.</param>
        /// <returns>Matching read-only RealSchedules.</returns>
        /// <remarks>In addition to the SecurityFilter, anything not (plus CalendarKey and TimeZoneId) in the RealScheduleFilter acts
        /// as full and strict filters.</remarks>
        [OperationContract]
        IList<RealSchedule> GetRealScheduleEx(RealScheduleFilter filter, ScheduleSecurityFilter securityFilter = null);

        /// <summary>
        /// Gets the RealSchedules that match the criteria specified by the filter.
        /// </summary>
        /// <remarks>Excludes soft-deleted calendars and schedules. Result may have overlaps and empty groupings.
        /// The returned RealSchedules will only link to non-soft-deleted invitee User, InviteeGroups and FileInfos.</remarks>
        /// <param name="filter">An appropriate RealScheduleFilter</param>
        /// <returns>Matching read-only RealSchedules</returns>
        [OperationContract]
        IList<RealSchedule> GetRealSchedule(RealScheduleFilter filter);

        #endregion

        #region Task

        /// <summary>
        /// Get a number of Task ignoring a range (somewhat "filtered" by the SecurityFilter instead of Filter)
        /// </summary>
        /// <param name="filter">Task filter</param>
        /// <param name="securityFilter">Task security filter</param>
        /// <returns>A number of Task</returns>
        /// <remarks>In addition to the SecurityFilter, anything not starred in the TaskFilter acts
        /// as full and strict filters.</remarks>
        [OperationContract]
        int GetTaskCountEx(TaskFilter filter, TaskSecurityFilter securityFilter = null);

        /// <summary>
        /// Get Task (with filter and security filter)
        /// </summary>
        /// <param name="filter">Task filter</param>
        /// <param name="securityFilter">Task security filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>Task collection</returns>
        /// <remarks>In addition to the SecurityFilter, anything not starred in the TaskFilter acts
        /// as full and strict filters.</remarks>
        [OperationContract]
        IList<Task> GetTaskEx(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null,
            Sort<TaskSortTarget> sort = null);

        /// <summary>
        /// Get a number of Task ignoring a range
        /// </summary>
        /// <param name="filter">Task filter</param>
        /// <returns>A number of Task</returns>
        [OperationContract]
        int GetTaskCount(TaskFilter filter);

        /// <summary>
        /// Get Task
        /// </summary>
        /// <param name="filter">Task filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>Task collection</returns>
        [OperationContract]
        IList<Task> GetTask(TaskFilter filter, Range range = null, Sort<TaskSortTarget> sort = null);


        /// <summary>
        /// Get Task by key
        /// </summary>
        /// <param name="taskKeys">Task keys</param>
        /// <returns>Task collection</returns>
        [OperationContract]
        IList<Task> GetTaskByKey(IList<int> taskKeys);

        /// <summary>
        /// Add Task
        /// </summary>
        /// <param name="tasks">Tasks (Task Key does not have to be specified)</param>
        /// <returns>The keys of tasks added</returns>
        [OperationContract]
        IList<int> AddTask(IList<Task> tasks);

        /// <summary>
        /// Edit Task
        /// </summary>
        /// <param name="tasks">Tasks (Task Key must be specified)</param>
        /// <returns>The keys of tasks edited</returns>
        [OperationContract]
        IList<int> EditTask(IList<Task> tasks);

        /// <summary>
        /// Delete Task
        /// </summary>
        /// <param name="taskKeys">Task keys</param>
        /// <returns>A number of Task deleted</returns>
        [OperationContract]
        int DeleteTask(IList<int> taskKeys);

        #endregion

        #region Folder

        /// <summary>
        /// Get a number of Folder ignoring a range (somewhat "filtered" by the SecurityFilter instead of Filter)
        /// </summary>
        /// <param name="filter">Folder filter</param>
        /// <param name="securityFilter">Folder security filter</param>
        /// <returns>A number of Folder</returns>
        /// <remarks>In addition to the SecurityFilter, the Filter, VisibilityFilter, and EffectiveAccessFilter acts as full filters.</remarks>
        [OperationContract]
        int GetFolderCountEx(FolderFilter filter, FolderSecurityFilter securityFilter = null);

        /// <summary>
        /// Get Folder (with filter and security filter)
        /// </summary>
        /// <param name="filter">Folder filter</param>
        /// <param name="securityFilter">Folder security filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>Folder collection</returns>
        /// <remarks>In addition to the SecurityFilter, the Filter, VisibilityFilter, and EffectiveAccessFilter acts as full filters.</remarks>
        [OperationContract]
        IList<Folder> GetFolderEx(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null,
            Sort<FolderSortTarget> sort = null);

        /// <summary>
        /// Get a number of Folder ignoring a range
        /// </summary>
        /// <param name="filter">Folder filter</param>
        /// <returns>A number of Folder</returns>
        [OperationContract]
        int GetFolderCount(FolderFilter filter);

        /// <summary>
        /// Get Folder
        /// </summary>
        /// <param name="filter">Folder filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>Folder collection</returns>
        [OperationContract]
        IList<Folder> GetFolder(FolderFilter filter, Range range = null, Sort<FolderSortTarget> sort = null);

        /// <summary>
        /// Get Folder by key
        /// </summary>
        /// <param name="folderKeys">Folder keys</param>
        /// <returns>Folder collection</returns>
        [OperationContract]
        IList<Folder> GetFolderByKey(IList<int> folderKeys);

        /// <summary>
        /// Add Folder
        /// </summary>
        /// <param name="folders">Folders (Folder Key does not have to be specified)</param>
        /// <returns>The keys of folders added</returns>
        [OperationContract]
        IList<int> AddFolder(IList<Folder> folders);

        /// <summary>
        /// Edit Folder
        /// </summary>
        /// <param name="folders">Folders (Folder Key must be specified)</param>
        /// <returns>The keys of folders edited</returns>
        [OperationContract]
        IList<int> EditFolder(IList<Folder> folders);

        /// <summary>
        /// Delete Folder
        /// </summary>
        /// <param name="folderKeys">Folder keys</param>
        /// <returns>A number of Folder deleted</returns>
        [OperationContract]
        int DeleteFolder(IList<int> folderKeys);

        #endregion

        #region FileInfo

        /// <summary>
        /// Get a number of FileInfo ignoring a range (somewhat "filtered" by the SecurityFilter instead of Filter)
        /// </summary>
        /// <param name="filter">FileInfo filter</param>
        /// <param name="securityFilter">FileInfo security filter</param>
        /// <returns>A number of FileInfo</returns>
        [OperationContract]
        int GetFileInfoCountEx(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null);

        /// <summary>
        /// Get FileInfo (with filter and security filter)
        /// </summary>
        /// <param name="filter">FileInfo filter</param>
        /// <param name="securityFilter">FileInfo security filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>FileInfo collection</returns>
        [OperationContract]
        IList<FileInfo> GetFileInfoEx(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Range range = null,
            Sort<FileInfoSortTarget> sort = null);

        /// <summary>
        /// Get a number of FileInfo ignoring a range
        /// </summary>
        /// <param name="filter">FileInfo filter</param>
        /// <returns>A number of FileInfo</returns>
        [OperationContract]
        int GetFileInfoCount(FileInfoFilter filter);

        /// <summary>
        /// Get FileInfo
        /// </summary>
        /// <param name="filter">FileInfo filter</param>
        /// <param name="range">Range</param>
        /// <param name="sort">Sort</param>
        /// <returns>FileInfo collection</returns>
        [OperationContract]
        IList<FileInfo> GetFileInfo(FileInfoFilter filter, Range range = null, Sort<FileInfoSortTarget> sort = null);

        /// <summary>
        /// Get FileInfo by key
        /// </summary>
        /// <param name="fileInfoKeys">FileInfo keys</param>
        /// <returns>FileInfo collection</returns>
        [OperationContract]
        IList<FileInfo> GetFileInfoByKey(IList<int> fileInfoKeys);

        /// <summary>
        /// Add FileInfo
        /// </summary>
        /// <param name="fileInfos">FileInfos</param>
        /// <returns>The keys of FileInfos added</returns>
        [OperationContract]
        IList<int> AddFileInfo(IList<FileInfo> fileInfos);

        #endregion


        #region FileLink

        /// <summary>
        /// Gets FileLink.
        /// </summary>
        /// <param name="fileLinkKeys">FileLink keys</param>
        /// <returns>FileLink collection</returns>
        [OperationContract]
        IList<FileLink> GetFileLink(IList<FileLinkKey> fileLinkKeys);

        /// <summary>
        /// Gets FileLink by target.
        /// </summary>
        /// <param name="fileLinkTargets">FileLinkTargets</param>
        /// <returns>FileLink collection attached to the given FileLinkTargets</returns>
        [OperationContract]
        IList<FileLink> GetFileLinkByTarget(IList<FileLinkTarget> fileLinkTargets);

        /// <summary>
        /// Gets FileLink by file information key.
        /// </summary>
        /// <param name="fileInfoKeys">FileInfo keys.</param>
        /// <returns>attached file collection</returns>
        [OperationContract]
        IList<FileLink> GetFileLinkByFileInfoKey(IList<int> fileInfoKeys);

        /// <summary>
        /// Creates and adds the given file links if they are not created yet;
        /// this will not have an effect on the existing (already created) file links
        /// </summary>
        /// <param name="fileLinks">Creating FileLink collection</param>
        [OperationContract]
        void AddFileLink(IList<FileLink> fileLinks);

        /// <summary>
        /// Removes FileLink of the the given key
        /// </summary>
        /// <param name="fileLinkKeys">FileLink keys</param>
        /// <returns>the number of FileLink removed</returns>
        [OperationContract]
        int DeleteFileLink(IList<FileLinkKey> fileLinkKeys);

        /// <summary>
        /// Removes FileLink of the given target
        /// </summary>
        /// <param name="fileLinkTargets">FileLinkTargets</param>
        /// <returns>the number of FileLinks removed</returns>
        [OperationContract]
        int DeleteFileLinkByTarget(IList<FileLinkTarget> fileLinkTargets);

        /// <summary>
        /// Removes FileLink of the given file information key
        /// </summary>
        /// <param name="fileInfoKeys">FileInfo keys</param>
        /// <returns>the number of FileLink removed</returns>
        [OperationContract]
        int DeleteFileLinkByFileInfoKey(IList<int> fileInfoKeys);


        #endregion

        #region ServerUserConfig

        /// <summary>
        /// Gets the ServerUserConfigs belonging to the requesting user
        /// </summary>
        /// <returns>ServerUserConfigs of the requesting user</returns>
        [OperationContract]
        IList<NameValue> GetServerUserConfig();

        /// <summary>
        /// Gets the ServerUserConfig, of the given name, belonging to the requesting user
        /// </summary>
        /// <param name="names">The names of the ServerUserConfig</param>
        /// <returns>The ServerUserConfig if any</returns>
        /// <remarks>Returns all configs requested even if some names are not found.
        /// Use the length of the returned collection and the Name property of NameValue to
        /// ascertain the exact result.</remarks>
        [OperationContract]
        IList<NameValue> GetServerUserConfigByKey(IList<string> names);

        /// <summary>
        /// Sets the ServerUserConfig belonging to the requesting user
        /// </summary>
        /// <param name="serverUserConfigs">The collection of ServerUserConfig</param>
        [OperationContract]
        void SetServerUserConfig(IList<NameValue> serverUserConfigs);

        /// <summary>
        /// Delete the ServerUserConfig, identified by its key, belonging to the requesting user
        /// </summary>
        /// <param name="names">The names of the ServerUserConfigs to delete</param>
        /// <returns>A number of ServerUserConfigs deleted. This may be possibly less than the total given in cases
        /// some config names are not found.</returns>
        /// <remarks>Unlike other operations, this operation does not throw an exception
        /// if any one of the specified config keys cannot be found</remarks>
        [OperationContract]
        int DeleteServerUserConfig(IList<string> names);
        #endregion       
    }
}
