using System.Collections.Generic;
using Weldefen.CoolendarMigrationApi.DataContracts;
using Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2;

namespace Weldefen.CoolendarMigrationApi.Data.Coolendar2
{
    /// <summary>
    /// Defines Coolendar2DbHandler.
    /// </summary>
    public interface ICoolendar2DbHandler : ICoolendarDbHandler
    {
        /// <summary>
        /// Gets the enumerable for ServerKeyGuid.
        /// </summary>
        /// <returns>The enumerable for ServerKeyGuid.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<ServerKeyGuid> GetServerKeyGuidEnumerable();

        /// <summary>
        /// Adds ServerKeyGuid.
        /// </summary>
        /// <param name="serverKeyGuid">ServerKeyGuid.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddServerKeyGuid(ServerKeyGuid serverKeyGuid);

        /// <summary>
        /// Gets the enumerable for GroupKeyGuid.
        /// </summary>
        /// <returns>The enumerable for GroupKeyGuid.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<GroupKeyGuid> GetGroupKeyGuidEnumerable();

        /// <summary>
        /// Adds GroupKeyGuid.
        /// </summary>
        /// <param name="groupKeyGuid">GroupKeyGuid.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddGroupKeyGuid(GroupKeyGuid groupKeyGuid);

        /// <summary>
        /// Gets the enumerable for RankKeyGuid.
        /// </summary>
        /// <returns>The enumerable for RankKeyGuid.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<RankKeyGuid> GetRankKeyGuidEnumerable();

        /// <summary>
        /// Adds RankKeyGuid.
        /// </summary>
        /// <param name="rankKeyGuid">RankKeyGuid.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddRankKeyGuid(RankKeyGuid rankKeyGuid);

        /// <summary>
        /// Gets the enumerable for UserKeyGuid.
        /// </summary>
        /// <returns>The enumerable for UserKeyGuid.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<UserKeyGuid> GetUserKeyGuidEnumerable();

        /// <summary>
        /// Adds UserKeyGuid.
        /// </summary>
        /// <param name="userKeyGuid">UserKeyGuid.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddUserKeyGuid(UserKeyGuid userKeyGuid);

        /// <summary>
        /// Gets the next key for Calendar.
        /// </summary>
        /// <returns>The CalendarNextKey.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        CalendarNextKey GetCalendarNextKey();

        /// <summary>
        /// Sets the next key for Calendar.
        /// </summary>
        /// <param name="calendarNextKey">CalendarNextKey.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void SetCalendarNextKey(CalendarNextKey calendarNextKey);

        /// <summary>
        /// Gets the enumerable for Calendar.
        /// </summary>
        /// <returns>The enumerable for Calendar.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<Calendar> GetCalendarEnumerable();

        /// <summary>
        /// Adds Calendar.
        /// </summary>
        /// <param name="calendar">Calendar.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddCalendar(Calendar calendar);

        /// <summary>
        /// Gets the enumerable for CalendarUserSetting.
        /// </summary>
        /// <returns>The enumerable for CalendarUserSetting.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<CalendarUserSetting> GetCalendarUserSettingEnumerable();

        /// <summary>
        /// Adds CalendarUserSetting.
        /// </summary>
        /// <param name="calendarUserSetting">CalendarUserSetting.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddCalendarUserSetting(CalendarUserSetting calendarUserSetting);

        /// <summary>
        /// Gets the enumerable for CalendarSharedGroup.
        /// </summary>
        /// <returns>The enumerable for CalendarSharedGroup.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<CalendarSharedGroup> GetCalendarSharedGroupEnumerable();

        /// <summary>
        /// Adds CalendarSharedGroup.
        /// </summary>
        /// <param name="calendarSharedGroup">CalendarSharedGroup.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddCalendarSharedGroup(CalendarSharedGroup calendarSharedGroup);

        /// <summary>
        /// Gets the enumerable for CalendarSharedUser.
        /// </summary>
        /// <returns>The enumerable for CalendarSharedUser.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<CalendarSharedUser> GetCalendarSharedUserEnumerable();

        /// <summary>
        /// Adds CalendarSharedUser.
        /// </summary>
        /// <param name="calendarSharedUser">CalendarSharedUser.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddCalendarSharedUser(CalendarSharedUser calendarSharedUser);

        /// <summary>
        /// Gets the next key for Schedule.
        /// </summary>
        /// <returns>The ScheduleNextKey.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        ScheduleNextKey GetScheduleNextKey();

        /// <summary>
        /// Sets the next key for Schedule.
        /// </summary>
        /// <param name="scheduleNextKey">ScheduleNextKey.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void SetScheduleNextKey(ScheduleNextKey scheduleNextKey);

        /// <summary>
        /// Gets the enumerable for Schedule.
        /// </summary>
        /// <returns>The enumerable for Schedule.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<Schedule> GetScheduleEnumerable();

        /// <summary>
        /// Adds Schedule.
        /// </summary>
        /// <param name="schedule">Schedule.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddSchedule(Schedule schedule);

        /// <summary>
        /// Gets the enumerable for ScheduleRepeat.
        /// </summary>
        /// <returns>The enumerable for ScheduleRepeat.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<ScheduleRepeat> GetScheduleRepeatEnumerable();

        /// <summary>
        /// Adds ScheduleRepeat.
        /// </summary>
        /// <param name="scheduleRepeat">ScheduleRepeat.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddScheduleRepeat(ScheduleRepeat scheduleRepeat);

        /// <summary>
        /// Gets the enumerable for ScheduleRepeatException.
        /// </summary>
        /// <returns>The enumerable for ScheduleRepeatException.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<ScheduleRepeatException> GetScheduleRepeatExceptionEnumerable();

        /// <summary>
        /// Adds ScheduleRepeatException.
        /// </summary>
        /// <param name="scheduleRepeatException">ScheduleRepeatException.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddScheduleRepeatException(ScheduleRepeatException scheduleRepeatException);

        /// <summary>
        /// Gets the enumerable for ScheduleUserSetting.
        /// </summary>
        /// <returns>The enumerable for ScheduleUserSetting.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<ScheduleUserSetting> GetScheduleUserSettingEnumerable();

        /// <summary>
        /// Adds ScheduleUserSetting.
        /// </summary>
        /// <param name="scheduleUserSetting">ScheduleUserSetting.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddScheduleUserSetting(ScheduleUserSetting scheduleUserSetting);

        /// <summary>
        /// Gets the enumerable for ScheduleCalendar.
        /// </summary>
        /// <returns>The enumerable for ScheduleCalendar.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<ScheduleCalendar> GetScheduleCalendarEnumerable();

        /// <summary>
        /// Adds ScheduleCalendar.
        /// </summary>
        /// <param name="scheduleCalendar">ScheduleCalendar.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddScheduleCalendar(ScheduleCalendar scheduleCalendar);

        /// <summary>
        /// Gets the enumerable for ScheduleSharedGroup.
        /// </summary>
        /// <returns>The enumerable for ScheduleSharedGroup.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<ScheduleSharedGroup> GetScheduleSharedGroupEnumerable();

        /// <summary>
        /// Adds ScheduleSharedGroup.
        /// </summary>
        /// <param name="scheduleSharedGroup">ScheduleSharedGroup.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddScheduleSharedGroup(ScheduleSharedGroup scheduleSharedGroup);

        /// <summary>
        /// Gets the enumerable for ScheduleSharedUser.
        /// </summary>
        /// <returns>The enumerable for ScheduleSharedUser.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<ScheduleSharedUser> GetScheduleSharedUserEnumerable();

        /// <summary>
        /// Adds ScheduleSharedUser.
        /// </summary>
        /// <param name="scheduleSharedUser">ScheduleSharedUser.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddScheduleSharedUser(ScheduleSharedUser scheduleSharedUser);

        /// <summary>
        /// Gets the next key for Task.
        /// </summary>
        /// <returns>The TaskNextKey.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        TaskNextKey GetTaskNextKey();

        /// <summary>
        /// Sets the next key for Task.
        /// </summary>
        /// <param name="taskNextKey">TaskNextKey.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void SetTaskNextKey(TaskNextKey taskNextKey);

        /// <summary>
        /// Gets the enumerable for Task.
        /// </summary>
        /// <returns>The enumerable for Task.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<Task> GetTaskEnumerable();

        /// <summary>
        /// Adds Task.
        /// </summary>
        /// <param name="task">Task.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddTask(Task task);

        /// <summary>
        /// Gets the next key for Folder.
        /// </summary>
        /// <returns>The FolderNextKey.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        FolderNextKey GetFolderNextKey();

        /// <summary>
        /// Sets the next key for Folder.
        /// </summary>
        /// <param name="folderNextKey">FolderNextKey.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void SetFolderNextKey(FolderNextKey folderNextKey);

        /// <summary>
        /// Gets the enumerable for Folder.
        /// </summary>
        /// <returns>The enumerable for Folder.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<Folder> GetFolderEnumerable();

        /// <summary>
        /// Adds Folder.
        /// </summary>
        /// <param name="folder">Folder.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddFolder(Folder folder);

        /// <summary>
        /// Gets the enumerable for FolderParentKeyExceptRootFolder.
        /// </summary>
        /// <returns>The enumerable for FolderParentKeyExceptRootFolder.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<FolderParentKeyExceptRootFolder> GetFolderParentKeyExceptRootFolderEnumerable();

        /// <summary>
        /// Adds FolderParentKeyExceptRootFolder.
        /// </summary>
        /// <param name="folderParentKeyExceptRootFolder">FolderParentKeyExceptRootFolder.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddFolderParentKeyExceptRootFolder(FolderParentKeyExceptRootFolder folderParentKeyExceptRootFolder);

        /// <summary>
        /// Gets the enumerable for FolderSharedGroup.
        /// </summary>
        /// <returns>The enumerable for FolderSharedGroup.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<FolderSharedGroup> GetFolderSharedGroupEnumerable();

        /// <summary>
        /// Adds FolderSharedGroup.
        /// </summary>
        /// <param name="folderSharedGroup">FolderSharedGroup.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddFolderSharedGroup(FolderSharedGroup folderSharedGroup);

        /// <summary>
        /// Gets the enumerable for FolderSharedUser.
        /// </summary>
        /// <returns>The enumerable for FolderSharedUser.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<FolderSharedUser> GetFolderSharedUserEnumerable();

        /// <summary>
        /// Adds FolderSharedUser.
        /// </summary>
        /// <param name="folderSharedUser">FolderSharedUser.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddFolderSharedUser(FolderSharedUser folderSharedUser);

        /// <summary>
        /// Gets the next key for File.
        /// </summary>
        /// <returns>The FileNextKey.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        FileInfoNextKey GetFileInfoNextKey();

        /// <summary>
        /// Sets the next key for File.
        /// </summary>
        /// <param name="fileInfoNextKey">FileNextKey.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void SetFileInfoNextKey(FileInfoNextKey fileInfoNextKey);

        /// <summary>
        /// Gets the enumerable for File.
        /// </summary>
        /// <returns>The enumerable for File.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<FileInfo> GetFileInfoEnumerable();

        /// <summary>
        /// Adds File.
        /// </summary>
        /// <param name="fileInfo">File.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddFileInfo(FileInfo fileInfo);

        /// <summary>
        /// Gets the enumerable for FileLink.
        /// </summary>
        /// <returns>The enumerable for FileLink.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<FileLink> GetFileLinkEnumerable();

        /// <summary>
        /// Adds FileLink.
        /// </summary>
        /// <param name="fileLink">FileLink.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddFileLink(FileLink fileLink);

        /// <summary>
        /// Gets the enumerable for FileLinkCalendarTargetedFile.
        /// </summary>
        /// <returns>The enumerable for FileLinkCalendarTargetedFile.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<FileLinkCalendarTargetedFile> GetFileLinkCalendarTargetedFileEnumerable();

        /// <summary>
        /// Adds FileLinkCalendarTargetedFile.
        /// </summary>
        /// <param name="fileLinkCalendarTargetedFile">FileLinkCalendarTargetedFile.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddFileLinkCalendarTargetedFile(FileLinkCalendarTargetedFile fileLinkCalendarTargetedFile);

        /// <summary>
        /// Gets the enumerable for FileLinkScheduleTargetedFile.
        /// </summary>
        /// <returns>The enumerable for FileLinkScheduleTargetedFile.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<FileLinkScheduleTargetedFile> GetFileLinkScheduleTargetedFileEnumerable();

        /// <summary>
        /// Adds FileLinkScheduleTargetedFile.
        /// </summary>
        /// <param name="fileLinkScheduleTargetedFile">FileLinkScheduleTargetedFile.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddFileLinkScheduleTargetedFile(FileLinkScheduleTargetedFile fileLinkScheduleTargetedFile);

        /// <summary>
        /// Gets the enumerable for FileLinkTaskTargetedFile.
        /// </summary>
        /// <returns>The enumerable for FileLinkTaskTargetedFile.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<FileLinkTaskTargetedFile> GetFileLinkTaskTargetedFileEnumerable();

        /// <summary>
        /// Adds FileLinkTaskTargetedFile.
        /// </summary>
        /// <param name="fileLinkTaskTargetedFile">FileLinkTaskTargetedFile.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddFileLinkTaskTargetedFile(FileLinkTaskTargetedFile fileLinkTaskTargetedFile);

        /// <summary>
        /// Gets the enumerable for FileLinkFolderTargetedFile.
        /// </summary>
        /// <returns>The enumerable for FileLinkFolderTargetedFile.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<FileLinkFolderTargetedFile> GetFileLinkFolderTargetedFileEnumerable();

        /// <summary>
        /// Adds FileLinkFolderTargetedFile.
        /// </summary>
        /// <param name="fileLinkFolderTargetedFile">FileLinkFolderTargetedFile.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddFileLinkFolderTargetedFile(FileLinkFolderTargetedFile fileLinkFolderTargetedFile);

        /// <summary>
        /// Gets the enumerable for ServerConfig.
        /// </summary>
        /// <returns>The enumerable for ServerConfig.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<ServerConfig> GetServerConfigEnumerable();

        /// <summary>
        /// Adds ServerConfig.
        /// </summary>
        /// <param name="serverConfig">ServerConfig.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddServerConfig(ServerConfig serverConfig);

        /// <summary>
        /// Gets the enumerable for ServerUserConfig.
        /// </summary>
        /// <returns>The enumerable for ServerUserConfig.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<ServerUserConfig> GetServerUserConfigEnumerable();

        /// <summary>
        /// Adds ServerUserConfig.
        /// </summary>
        /// <param name="serverUserConfig">ServerUserConfig.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void AddServerUserConfig(ServerUserConfig serverUserConfig);
    }
}
