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
    /// This is a special Coolendar2 class for SQL Server specific Db queries and operations.
    /// </summary>
    public class Coolendar2SqlServerDbSpecific : Coolendar2SqlServerNCeDbSpecific
    {
        #region Constructors

        /// <summary>
        /// This is public constructor.
        /// </summary>
        /// <param name="connectionString">A Db connectionString</param>
        /// <param name="isElledor">true: Coolwar</param>
        public Coolendar2SqlServerDbSpecific(String connectionString, bool isElledor)
            : base(SupportedDbms.SqlServer, connectionString, isElledor)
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
            // The Get and Set calls for each kind name the same table, so a value read here can be
            // written back through SetCalendarNextKey; change both together if the table name
            // changes.
            return (new CalendarNextKey(DbHelper.GetSqlServerNextIdentity(this.Connection, "CL2_Calendars_Identity"))); ;
        }

        /// <summary>
        /// This is public method to set Calendar next key value
        /// </summary>
        /// <param name="calendarNextKey">A CalendarNextKey</param>
        public override void SetCalendarNextKey(CalendarNextKey calendarNextKey)
        {
            // The null check runs before any database call, so a null argument leaves the stored
            // key untouched and fails with an ArgumentNullException that names the parameter.
            if (calendarNextKey == null)
            {
                throw new ArgumentNullException("calendarNextKey");
            }

            // The value is passed to the helper as given. This method does no range or ordering
            // check, so any limit on the seed is left to DbHelper and the database.
            DbHelper.SetSqlServerIdentitySeed(this.Connection, "CL2_Calendars_Identity", calendarNextKey.Value);
        } // SetCalendarNextKey ()

        /// <summary>
        /// This is a public method to get Schedule next key
        /// </summary>
        /// <returns>Returns Schedule Next Key</returns>
        public override ScheduleNextKey GetScheduleNextKey()
        {
            // Only the table name is passed on this server variant. The embedded variant also
            // passes a key column, so the two helper calls cannot be swapped.
            return (new ScheduleNextKey(DbHelper.GetSqlServerNextIdentity(this.Connection, "CL2_Schedules_Identity"))); ;
        }

        /// <summary>
        /// This is public method to set Schedule next key value
        /// </summary>
        /// <param name="scheduleNextKey">A ScheduleNextKey</param>
        public override void SetScheduleNextKey(ScheduleNextKey scheduleNextKey)
        {
            // The check runs before the seed is written, so no partial change reaches the database
            // when the argument is null.
            if (scheduleNextKey == null)
            {
                throw new ArgumentNullException("scheduleNextKey");
            }

            DbHelper.SetSqlServerIdentitySeed(this.Connection, "CL2_Schedules_Identity", scheduleNextKey.Value);
        } // SetScheduleNextKey ()

        /// <summary>
        /// This is a public method to get Task next key
        /// </summary>
        /// <returns>Returns Task Next Key</returns>
        public override TaskNextKey GetTaskNextKey()
        {
            // Each call builds a new TaskNextKey from the value read at that moment, so the result
            // can go stale if other writes follow.
            return (new TaskNextKey(DbHelper.GetSqlServerNextIdentity(this.Connection, "CL2_Tasks_Identity"))); ;
        }

        /// <summary>
        /// This is public method to set Task next key value
        /// </summary>
        /// <param name="taskNextKey">A TaskNextKey</param>
        public override void SetTaskNextKey(TaskNextKey taskNextKey)
        {
            if (taskNextKey == null)
            {
                throw new ArgumentNullException("taskNextKey");
            }

            DbHelper.SetSqlServerIdentitySeed(this.Connection, "CL2_Tasks_Identity", taskNextKey.Value);
        } // SetTaskNextKey ()

        /// <summary>
        /// This is a public method to get Folder next key
        /// </summary>
        /// <returns>Returns Folder Next Key</returns>
        public override FolderNextKey GetFolderNextKey()
        {
            // Folder keys are read from their own table, kept apart from the other four kinds.
            return (new FolderNextKey(DbHelper.GetSqlServerNextIdentity(this.Connection, "CL2_Folders_Identity"))); ;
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

            DbHelper.SetSqlServerIdentitySeed(this.Connection, "CL2_Folders_Identity", folderNextKey.Value);
        } // SetFolderNextKey ()

        /// <summary>
        /// This is a public method to get FileInfo next key
        /// </summary>
        /// <returns>Returns FileInfo Next Key</returns>
        public override FileInfoNextKey GetFileInfoNextKey()
        {
            // The file record key uses the FileInfos table, paired with SetFileInfoNextKey below.
            return (new FileInfoNextKey(DbHelper.GetSqlServerNextIdentity(this.Connection, "CL2_FileInfos_Identity"))); ;
        }

        /// <summary>
        /// This is public method to set FileInfo next key value
        /// </summary>
        /// <param name="fileInfoNextKey">A FileInfoNextKey</param>
        public override void SetFileInfoNextKey(FileInfoNextKey fileInfoNextKey)
        {
            if (fileInfoNextKey == null)
            {
                throw new ArgumentNullException("fileInfoNextKey");
            }

            DbHelper.SetSqlServerIdentitySeed(this.Connection, "CL2_FileInfos_Identity", fileInfoNextKey.Value);
        } // SetFileInfoNextKey ()

        #endregion
    } // Coolendar2SqlServerDbSpecific {}
} // namespace Weldefen.CoolendarMigrationApi.Data.Coolendar2
