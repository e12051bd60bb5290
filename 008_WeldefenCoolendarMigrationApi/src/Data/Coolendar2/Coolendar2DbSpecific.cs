/*
 * Writes migrated Coolendar2 data into a target database. CreateSchema and DeleteSchema pick a
 * script list by exact schema version and by edition (Elledor or the SQL Server/CE one) and run it
 * through the base ExecuteNonQuery. The Add methods check for null and hand each record to
 * InsertRow as name/type/value triples. For records that carry a ServerKey, they go through
 * Insert, which adds the ServerKey column only for Elledor. Reading and setting the next identity
 * key of each keyed table is left abstract for the DBMS subclasses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2;

namespace Weldefen.CoolendarMigrationApi.Data.Coolendar2
{
    /// <summary>
    /// Coolendar2 schema scripts and the inserts of the records whose keys are identities; the
    /// next-key handling is left to each DBMS.
    /// </summary>
    public abstract class Coolendar2DbSpecific : CoolendarDbSpecific, ICoolendar2DbSpecific
    {
        /// <summary>
        /// isElledor is fixed for the object's lifetime. It decides both which schema scripts are
        /// used and whether Insert appends ServerKey.
        /// </summary>
        public Coolendar2DbSpecific(SupportedDbms dbms, string connectionString, bool isElledor)
            : base(dbms, connectionString)
        {
            IsElledor = isElledor;
        }

        public bool IsElledor { get; private set; }

        public override void CreateSchema(Version version)
        {
            // Both flags are false here, where DeleteSchema passes true and the caller's
            // ignoreException.
            ExecuteNonQuery(GetSchema(version, true), false, false);
        }

        /// <summary>
        /// The DROP lists name parents first, so they run in reverse order.
        /// </summary>
        public override void DeleteSchema(Version version, bool ignoreException)
        {
            ExecuteNonQuery(GetSchema(version, false), true, ignoreException);
        }

        /// <summary>
        /// Only exact Version matches count: new Version(2, 0) has Build -1, so it is not equal to
        /// 2.0.0 and falls through to the exception. So do a null version and 2.0.2.
        /// </summary>
        private IList<string> GetSchema(Version version, bool isCreation)
        {
            if (version == new Version(2, 0, 0))
                return IsElledor ? (isCreation ? Schema.Elledor2p0p0CreateSchema : Schema.Elledor2p0p0DeleteSchema)
                    : (isCreation ? Schema.SqlServerNCe2p0p0CreateSchema : Schema.SqlServerNCe2p0p0DeleteSchema);

            if (version == new Version(2, 0, 1))
                return IsElledor ? (isCreation ? Schema.Elledor2p0p1CreateSchema : Schema.Elledor2p0p1DeleteSchema)
                    : (isCreation ? Schema.SqlServerNCe2p0p1CreateSchema : Schema.SqlServerNCe2p0p1DeleteSchema);

            // The message says which of creation or deletion was asked for.
            throw new Exception(isCreation ? Properties.Resources.S_TheVersionSchemaCreationIsNotSupported
                : Properties.Resources.S_TheVersionSchemaDeletionIsNotSupported);
        }

        public virtual void AddServerKeyGuid(ServerKeyGuid serverKeyGuid)
        {
            if (serverKeyGuid == null)
                throw new ArgumentNullException("serverKeyGuid");

            // The key-to-GUID tables go to InsertRow directly. For KM_ServerKeys, ServerKey is
            // already one of the fields.
            InsertRow("KM_ServerKeys", "ServerKey", DbType.Int32, serverKeyGuid.ServerKey, "K_ServerID", DbType.Guid, serverKeyGuid.Guid);
        }

        public virtual void AddGroupKeyGuid(GroupKeyGuid groupKeyGuid)
        {
            if (groupKeyGuid == null)
                throw new ArgumentNullException("groupKeyGuid");

            InsertRow("KM_GroupKeys", "GroupKey", DbType.Int32, groupKeyGuid.GroupKey, "K_GroupID", DbType.Guid, groupKeyGuid.Guid);
        }

        public virtual void AddRankKeyGuid(RankKeyGuid rankKeyGuid)
        {
            if (rankKeyGuid == null)
                throw new ArgumentNullException("rankKeyGuid");

            InsertRow("KM_RankKeys", "RankKey", DbType.Int32, rankKeyGuid.RankKey, "K_RankID", DbType.Guid, rankKeyGuid.Guid);
        }

        public virtual void AddUserKeyGuid(UserKeyGuid userKeyGuid)
        {
            if (userKeyGuid == null)
                throw new ArgumentNullException("userKeyGuid");

            InsertRow("KM_UserKeys", "UserKey", DbType.Int32, userKeyGuid.UserKey, "K_MemberID", DbType.Guid, userKeyGuid.Guid);
        }

        /// <summary>
        /// Inserts one row from name/type/value triples, adding ServerKey when Elledor.
        /// </summary>
        private void Insert(string tableName, int? serverKey, params object[] fields)
        {
            // ServerKey exists only in the Elledor schema.
            InsertRow(tableName, IsElledor ? fields.Concat(new object[] { "ServerKey", DbType.Int32, serverKey.Value }).ToArray() : fields);
        }

        /// <summary>
        /// Inserts one row from name/type/value triples; a null value is stored as NULL.
        /// </summary>
        private void InsertRow(string tableName, params object[] fields)
        {
            var command = CreateCommand();
            var names = new List<string>();
            // fields must hold whole triples. A length that is not a multiple of three makes
            // fields[i + 1] or fields[i + 2] throw IndexOutOfRangeException.
            for (int i = 0; i < fields.Length; i += 3)
            {
                names.Add((string)fields[i]);
                // A null value is replaced by DBNull.Value, because ADO.NET parameters take DBNull
                // for SQL NULL. The parameter name comes from the column name through the DBMS's
                // ToParameterName.
                command.Parameters.Add(CreateParameter(command, ToParameterName((string)fields[i]), (DbType)fields[i + 1], fields[i + 2] ?? DBNull.Value));
            }

            // For example, InsertRow("T", "A", DbType.Int32, 1, "B", DbType.String, null) gives
            // INSERT INTO T(A, B) with VALUES holding ToParameterName("A") and
            // ToParameterName("B"). Column names are listed in the order the triples were given.
            command.CommandText = string.Format(@"
    INSERT INTO {0}({1})
        VALUES({2})
", tableName, string.Join(", ", names), string.Join(", ", names.ConvertAll(ToParameterName)));
            // The affected-row count is not used.
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Each keyed table has such a Get/Set pair. These pairs cover calendars, schedules, tasks,
        /// folders and file infos.
        /// </summary>
        public abstract CalendarNextKey GetCalendarNextKey();

        public abstract void SetCalendarNextKey(CalendarNextKey calendarNextKey);

        public virtual void AddCalendar(Calendar calendar)
        {
            if (calendar == null)
                throw new ArgumentNullException("calendar");

            // In the Elledor edition, Insert reads calendar.ServerKey.Value, so a null ServerKey
            // throws InvalidOperationException. Otherwise ServerKey is not read. CalendarKey is
            // inserted explicitly, not generated.
            Insert("CL2_Calendars", calendar.ServerKey,
                "CalendarKey", DbType.Int32, calendar.CalendarKey,
                "OwnerKey", DbType.Int32, calendar.OwnerKey,
                "Name", DbType.String, calendar.Name,
                "Description", DbType.String, calendar.Description,
                "DefaultIsImportant", DbType.Boolean, calendar.DefaultIsImportant,
                "DefaultColor", DbType.String, ConvertToString(calendar.DefaultColor),
                "CreateDate", DbType.DateTime, calendar.CreateDate);
        }

        public abstract ScheduleNextKey GetScheduleNextKey();

        public abstract void SetScheduleNextKey(ScheduleNextKey scheduleNextKey);

        public virtual void AddSchedule(Schedule schedule)
        {
            if (schedule == null)
                throw new ArgumentNullException("schedule");

            // The order of the triples only sets the column order in the INSERT. Each name stays
            // paired with its own value.
            Insert("CL2_Schedules", schedule.ServerKey,
                "IsShort", DbType.Boolean, schedule.IsShort,
                "StartDate", DbType.DateTime, schedule.StartDate,
                "EndDate", DbType.DateTime, schedule.EndDate,
                "ScheduleKey", DbType.Int32, schedule.ScheduleKey,
                "Name", DbType.String, schedule.Name,
                "Description", DbType.String, schedule.Description,
                "OwnerKey", DbType.Int32, schedule.OwnerKey,
                "IsAllDay", DbType.Boolean, schedule.IsAllDay,
                "IsAnniversary", DbType.Boolean, schedule.IsAnniversary,
                "IsHoliday", DbType.Boolean, schedule.IsHoliday,
                "DefaultIsImportant", DbType.Boolean, schedule.DefaultIsImportant,
                "CreateDate", DbType.DateTime, schedule.CreateDate);
        }

        public abstract TaskNextKey GetTaskNextKey();

        public abstract void SetTaskNextKey(TaskNextKey taskNextKey);

        /// <summary>
        /// Tasks have no ServerKey column in either edition.
        /// </summary>
        public virtual void AddTask(Task task)
        {
            if (task == null)
                throw new ArgumentNullException("task");

            // InsertRow is called instead of Insert, which is how ServerKey stays out of this
            // insert. Color goes through ConvertToString like a calendar's DefaultColor.
            InsertRow("CL2_Tasks",
                "OwnerKey", DbType.Int32, task.OwnerKey,
                "TaskKey", DbType.Int32, task.TaskKey,
                "Content", DbType.String, task.Content,
                "IsCompleted", DbType.Boolean, task.IsCompleted,
                "IsImportant", DbType.Boolean, task.IsImportant,
                "Color", DbType.String, ConvertToString(task.Color),
                "DueDate", DbType.DateTime, task.DueDate,
                "CreateDate", DbType.DateTime, task.CreateDate);
        }

        public abstract FolderNextKey GetFolderNextKey();

        public abstract void SetFolderNextKey(FolderNextKey folderNextKey);

        public virtual void AddFolder(Folder folder)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");

            // If ParentKey is null, InsertRow stores NULL in the column.
            Insert("CL2_Folders", folder.ServerKey,
                "ParentKey", DbType.Int32, folder.ParentKey,
                "FolderKey", DbType.Int32, folder.FolderKey,
                "OwnerKey", DbType.Int32, folder.OwnerKey,
                "Name", DbType.String, folder.Name,
                "Description", DbType.String, folder.Description,
                "CreateDate", DbType.DateTime, folder.CreateDate);
        }

        public abstract FileInfoNextKey GetFileInfoNextKey();

        public abstract void SetFileInfoNextKey(FileInfoNextKey fileInfoNextKey);

        public virtual void AddFileInfo(FileInfo fileInfo)
        {
            if (fileInfo == null)
                throw new ArgumentNullException("fileInfo");

            // Size is bound as Int64, unlike the Int32 keys.
            Insert("CL2_FileInfos", fileInfo.ServerKey,
                "FileInfoKey", DbType.Int32, fileInfo.FileInfoKey,
                "OwnerKey", DbType.Int32, fileInfo.OwnerKey,
                "Name", DbType.String, fileInfo.Name,
                "Size", DbType.Int64, fileInfo.Size,
                "IsUploaded", DbType.Boolean, fileInfo.IsUploaded,
                "CreateDate", DbType.DateTime, fileInfo.CreateDate);
        }
    }
}
