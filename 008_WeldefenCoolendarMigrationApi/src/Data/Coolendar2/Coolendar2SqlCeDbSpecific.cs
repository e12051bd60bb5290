#region Using

using System;
using System.Data.SqlServerCe;
using System.Globalization;
using Weldefen.CoolendarMigrationApi.DataContracts;
using Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2;

#endregion

namespace Weldefen.CoolendarMigrationApi.Data.Coolendar2
{
    /// <summary>
    /// This is a special Coolendar2 class for SQL CE specific Db queries and operations.
    /// </summary>
    public class Coolendar2SqlCeDbSpecific : Coolendar2SqlServerNCeDbSpecific
    {
        #region Constructors

        /// <summary>
        /// This is public constructor.
        /// </summary>
        /// <param name="connectionString">A Db connectionString</param>
        /// <param name="isElledor">true: Coolwar</param>
        public Coolendar2SqlCeDbSpecific(String connectionString, bool isElledor)
            : base(SupportedDbms.SqlCe, connectionString, isElledor)
        {

        }
        #endregion

        #region Public Members

        /// <summary>
        /// This is a public method to get Calendar next key
        /// </summary>
        /// <returns>Returns Calendar NextKey</returns>
        public override CalendarNextKey GetCalendarNextKey()
        {
            // The embedded variant passes the key column name, CalendarKey, along with the table.
            // The matching Set call must name the same table and column, or a read key would be
            // written to a different place.
            return (new CalendarNextKey(DbHelper.GetSqlCeNextIdentity(this.Connection, "CL2_Calendars_Identity", "CalendarKey"))); ;
        }

        /// <summary>
        /// This is public method to set Calendar next key value
        /// </summary>
        /// <param name="calendarNextKey">A CalendarNextKey</param>
        public override void SetCalendarNextKey(CalendarNextKey calendarNextKey)
        {
            // Nothing touches the connection until the argument has passed this check, so a null
            // leaves the embedded database unchanged.
            if (calendarNextKey == null)
            {
                throw new ArgumentNullException("calendarNextKey");
            }

            // The table and column here must match GetCalendarNextKey so a read and write-back
            // round trip stays on CalendarKey.
            DbHelper.SetSqlCeIdentitySeed(this.Connection, "CL2_Calendars_Identity", "CalendarKey", calendarNextKey.Value);
        } // SetCalendarNextKey ()

        /// <summary>
        /// This is a public method to get Schedule next key
        /// </summary>
        /// <returns>Returns Schedule Next Key</returns>
        public override ScheduleNextKey GetScheduleNextKey()
        {
            // ScheduleKey is the column named for schedules; keep it matched with
            // SetScheduleNextKey.
            return (new ScheduleNextKey(DbHelper.GetSqlCeNextIdentity(this.Connection, "CL2_Schedules_Identity", "ScheduleKey"))); ;
        }

        /// <summary>
        /// This is public method to set Schedule next key value
        /// </summary>
        /// <param name="scheduleNextKey">A ScheduleNextKey</param>
        public override void SetScheduleNextKey(ScheduleNextKey scheduleNextKey)
        {
            // A null argument throws ArgumentNullException before any seed change.
            if (scheduleNextKey == null)
            {
                throw new ArgumentNullException("scheduleNextKey");
            }

            DbHelper.SetSqlCeIdentitySeed(this.Connection, "CL2_Schedules_Identity", "ScheduleKey", scheduleNextKey.Value);
        } // SetScheduleNextKey ()

        /// <summary>
        /// This is a public method to get Task next key
        /// </summary>
        /// <returns>Returns Task Next Key</returns>
        public override TaskNextKey GetTaskNextKey()
        {
            // TaskKey is the column passed for tasks. Each call returns a fresh TaskNextKey
            // holding the value read by the helper.
            return (new TaskNextKey(DbHelper.GetSqlCeNextIdentity(this.Connection, "CL2_Tasks_Identity", "TaskKey"))); ;
        }

        /// <summary>
        /// This is public method to set Task next key value
        /// </summary>
        /// <param name="taskNextKey">A TaskNextKey</param>
        public override void SetTaskNextKey(TaskNextKey taskNextKey)
        {
            // The null check comes first, so a failed call never reaches SetSqlCeIdentitySeed.
            if (taskNextKey == null)
            {
                throw new ArgumentNullException("taskNextKey");
            }

            DbHelper.SetSqlCeIdentitySeed(this.Connection, "CL2_Tasks_Identity", "TaskKey", taskNextKey.Value);
        } // SetTaskNextKey ()

        /// <summary>
        /// This is a public method to get Folder next key
        /// </summary>
        /// <returns>Returns Folder Next Key</returns>
        public override FolderNextKey GetFolderNextKey()
        {
            // FolderKey is the column named for folders; it must match the column in
            // SetFolderNextKey.
            return (new FolderNextKey(DbHelper.GetSqlCeNextIdentity(this.Connection, "CL2_Folders_Identity", "FolderKey"))); ;
        }

        /// <summary>
        /// This is public method to set Folder next key value
        /// </summary>
        /// <param name="folderNextKey">A FolderNextKey</param>
        public override void SetFolderNextKey(FolderNextKey folderNextKey)
        {
            if (folderNextKey == null)
            {
                throw new ArgumentNullException("folderNextKey");
            }

            // The value is passed through unchanged. This code does no range check.
            DbHelper.SetSqlCeIdentitySeed(this.Connection, "CL2_Folders_Identity", "FolderKey", folderNextKey.Value);
        } // SetFolderNextKey ()

        /// <summary>
        /// This is a public method to get FileInfo next key
        /// </summary>
        /// <returns>Returns FileInfo Next Key</returns>
        public override FileInfoNextKey GetFileInfoNextKey()
        {
            // The FileInfos table and FileInfoKey column are the pair that SetFileInfoNextKey
            // writes, so a key read here can be restored there.
            return (new FileInfoNextKey(DbHelper.GetSqlCeNextIdentity(this.Connection, "CL2_FileInfos_Identity", "FileInfoKey"))); ;
        }

        /// <summary>
        /// This is public method to set FileInfo next key value
        /// </summary>
        /// <param name="fileInfoNextKey">A FileInfoNextKey</param>
        public override void SetFileInfoNextKey(FileInfoNextKey fileInfoNextKey)
        {
            // A null argument is rejected before the database is touched, which leaves the seed
            // for file records unchanged.
            if (fileInfoNextKey == null)
            {
                throw new ArgumentNullException("fileInfoNextKey");
            }

            DbHelper.SetSqlCeIdentitySeed(this.Connection, "CL2_FileInfos_Identity", "FileInfoKey", fileInfoNextKey.Value);
        } // SetFileInfoNextKey ()

        #endregion
    } // Coolendar2SqlCeDbSpecific {}
} // namespace Weldefen.CoolendarMigrationApi.Data.Coolendar2
