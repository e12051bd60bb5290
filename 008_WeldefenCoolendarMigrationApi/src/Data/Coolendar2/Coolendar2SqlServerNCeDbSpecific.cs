/*
 * Overrides the inserts of Coolendar2DbSpecific for the SqlServerNCe database family. The four
 * key-GUID methods act only when IsElledor is true, and they run the base insert as a callback
 * inside DbHelper.ExecuteInSqlServerNCeIdentityInsertOnContext for the matching KM_ table. The
 * calendar, schedule, task, folder and file-info methods first write the entity's key into a
 * matching _Identity table inside that same helper context. Only then do they call the base
 * insert.
 */
using Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2;

namespace Weldefen.CoolendarMigrationApi.Data.Coolendar2
{
    public abstract class Coolendar2SqlServerNCeDbSpecific : Coolendar2DbSpecific
    {
        /// <summary>
        /// The constructor passes all three arguments unchanged to the base class, which supplies
        /// Connection and IsElledor.
        /// </summary>
        public Coolendar2SqlServerNCeDbSpecific(SupportedDbms dbms, string connectionString,
            bool isElledor)
            : base(dbms, connectionString, isElledor)
        {
        }

        public override void AddServerKeyGuid(ServerKeyGuid serverKeyGuid)
        {
            // When IsElledor is false, the key GUID is dropped without notice, because neither the
            // helper nor the base insert runs.
            if (!IsElledor)
            {
                return;
            }

            // The group, rank and user key methods below repeat this pattern, each with its own
            // KM_ table name.
            DbHelper.ExecuteInSqlServerNCeIdentityInsertOnContext(Connection, "KM_ServerKeys",
                () => base.AddServerKeyGuid(serverKeyGuid));
        }

        public override void AddGroupKeyGuid(GroupKeyGuid groupKeyGuid)
        {
            if (!IsElledor)
            {
                return;
            }

            DbHelper.ExecuteInSqlServerNCeIdentityInsertOnContext(Connection, "KM_GroupKeys",
                () => base.AddGroupKeyGuid(groupKeyGuid));
        }

        public override void AddRankKeyGuid(RankKeyGuid rankKeyGuid)
        {
            if (!IsElledor)
            {
                return;
            }

            DbHelper.ExecuteInSqlServerNCeIdentityInsertOnContext(Connection, "KM_RankKeys",
                () => base.AddRankKeyGuid(rankKeyGuid));
        }

        public override void AddUserKeyGuid(UserKeyGuid userKeyGuid)
        {
            if (!IsElledor)
            {
                return;
            }

            DbHelper.ExecuteInSqlServerNCeIdentityInsertOnContext(Connection, "KM_UserKeys",
                () => base.AddUserKeyGuid(userKeyGuid));
        }

        #region Overrides of Coolendar2DbSpecific

        public override void AddCalendar(Calendar calendar)
        {
            // This step has no IsElledor check, unlike the key-GUID methods, so it runs for every
            // calendar before the base insert.
            DbHelper.ExecuteInSqlServerNCeIdentityInsertOnContext(Connection, "CL2_Calendars_Identity",
                () => DbHelper.InsertSqlServerNCeIdentityKey(Connection, "CL2_Calendars_Identity", "CalendarKey", calendar.CalendarKey));
            base.AddCalendar(calendar);
        }

        public override void AddSchedule(Schedule schedule)
        {
            DbHelper.ExecuteInSqlServerNCeIdentityInsertOnContext(Connection, "CL2_Schedules_Identity",
                () => DbHelper.InsertSqlServerNCeIdentityKey(Connection, "CL2_Schedules_Identity", "ScheduleKey", schedule.ScheduleKey));
            base.AddSchedule(schedule);
        }

        public override void AddTask(Task task)
        {
            DbHelper.ExecuteInSqlServerNCeIdentityInsertOnContext(Connection, "CL2_Tasks_Identity",
                () => DbHelper.InsertSqlServerNCeIdentityKey(Connection, "CL2_Tasks_Identity", "TaskKey", task.TaskKey));
            base.AddTask(task);
        }

        public override void AddFolder(Folder folder)
        {
            DbHelper.ExecuteInSqlServerNCeIdentityInsertOnContext(Connection, "CL2_Folders_Identity",
                () => DbHelper.InsertSqlServerNCeIdentityKey(Connection, "CL2_Folders_Identity", "FolderKey", folder.FolderKey));
            base.AddFolder(folder);
        }

        public override void AddFileInfo(FileInfo fileInfo)
        {
            // This follows the same order as AddCalendar, using the FileInfoKey column of
            // CL2_FileInfos_Identity.
            DbHelper.ExecuteInSqlServerNCeIdentityInsertOnContext(Connection, "CL2_FileInfos_Identity",
                () => DbHelper.InsertSqlServerNCeIdentityKey(Connection, "CL2_FileInfos_Identity", "FileInfoKey", fileInfo.FileInfoKey));
            base.AddFileInfo(fileInfo);
        }

        #endregion
    }
}
