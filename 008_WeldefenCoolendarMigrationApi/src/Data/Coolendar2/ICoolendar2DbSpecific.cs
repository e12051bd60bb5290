using Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2;

namespace Weldefen.CoolendarMigrationApi.Data.Coolendar2
{
    /// <summary>
    /// Defines Coolendar2DbSpecific.
    /// </summary>
    public interface ICoolendar2DbSpecific : ICoolendarDbSpecific
    {
        /// <summary>
        /// Gets a value indicating whether this is elledor.
        /// </summary>
        /// <value><c>true</c> if this is elledor; otherwise, <c>false</c>.</value>
        bool IsElledor { get; }

        /// <summary>
        /// Adds ServerKeyGuid.
        /// </summary>
        /// <param name="serverKeyGuid">ServerKeyGuid.</param>
        void AddServerKeyGuid(ServerKeyGuid serverKeyGuid);

        /// <summary>
        /// Adds GroupKeyGuid.
        /// </summary>
        /// <param name="groupKeyGuid">GroupKeyGuid.</param>
        void AddGroupKeyGuid(GroupKeyGuid groupKeyGuid);

        /// <summary>
        /// Adds RankKeyGuid.
        /// </summary>
        /// <param name="rankKeyGuid">RankKeyGuid.</param>
        void AddRankKeyGuid(RankKeyGuid rankKeyGuid);

        /// <summary>
        /// Adds UserKeyGuid.
        /// </summary>
        /// <param name="userKeyGuid">UserKeyGuid.</param>
        void AddUserKeyGuid(UserKeyGuid userKeyGuid);

        /// <summary>
        /// Gets the CalendarNextKey.
        /// </summary>
        /// <returns>The CalendarNextKey.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        CalendarNextKey GetCalendarNextKey();

        /// <summary>
        /// Sets the CalendarNextKey.
        /// </summary>
        /// <param name="calendarNextKey">CalendarNextKey.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void SetCalendarNextKey(CalendarNextKey calendarNextKey);

        /// <summary>
        /// Adds Calendar.
        /// </summary>
        /// <param name="calendar">Calendar.</param>
        void AddCalendar(Calendar calendar);

        /// <summary>
        /// Gets the ScheduleNextKey.
        /// </summary>
        /// <returns>The ScheduleNextKey.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        ScheduleNextKey GetScheduleNextKey();

        /// <summary>
        /// Sets the ScheduleNextKey.
        /// </summary>
        /// <param name="scheduleNextKey">ScheduleNextKey.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void SetScheduleNextKey(ScheduleNextKey scheduleNextKey);

        /// <summary>
        /// Adds Schedule.
        /// </summary>
        /// <param name="schedule">Schedule.</param>
        void AddSchedule(Schedule schedule);

        /// <summary>
        /// Gets the TaskNextKey.
        /// </summary>
        /// <returns>The TaskNextKey.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        TaskNextKey GetTaskNextKey();

        /// <summary>
        /// Sets the TaskNextKey.
        /// </summary>
        /// <param name="taskNextKey">TaskNextKey.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void SetTaskNextKey(TaskNextKey taskNextKey);

        /// <summary>
        /// Adds Task.
        /// </summary>
        /// <param name="task">Task.</param>
        void AddTask(Task task);

        /// <summary>
        /// Gets the FolderNextKey.
        /// </summary>
        /// <returns>The FolderNextKey.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        FolderNextKey GetFolderNextKey();

        /// <summary>
        /// Sets the FolderNextKey.
        /// </summary>
        /// <param name="folderNextKey">FolderNextKey.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void SetFolderNextKey(FolderNextKey folderNextKey);

        /// <summary>
        /// Adds Folder.
        /// </summary>
        /// <param name="folder">Folder.</param>
        void AddFolder(Folder folder);

        /// <summary>
        /// Gets the FileInfoNextKey.
        /// </summary>
        /// <returns>The FileInfoNextKey.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        FileInfoNextKey GetFileInfoNextKey();

        /// <summary>
        /// Sets the FileInfoNextKey.
        /// </summary>
        /// <param name="fileInfoNextKey">FileInfoNextKey.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void SetFileInfoNextKey(FileInfoNextKey fileInfoNextKey);

        /// <summary>
        /// Adds FileInfo.
        /// </summary>
        /// <param name="fileInfo">FileInfo.</param>
        void AddFileInfo(FileInfo fileInfo);
    }
}
