/*
 * Reads and writes the tables of a version 2.0.0 calendar database as data contract objects.
 * GetDataContractEnumerable chains the base class's items and then each table reader into one lazy
 * sequence, with each next-key counter placed just ahead of the rows it numbers. ApplyDataContract
 * takes such items back and routes each one, by its runtime type, to the matching Add or Set
 * method. Simple tables are read and written here with parameterized SQL. Calendars, schedules,
 * tasks, key-to-GUID rows and next-key counters go through the ICoolendar2DbSpecific object
 * instead. The folder and file members return empty results or do nothing, and are virtual.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Weldefen.CoolendarMigrationApi.DataContracts;
using Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2;
using FileInfo = Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2.FileInfo;
using ServerConfig = Weldefen.CoolendarMigrationApi.DataContracts.ServerConfig;
using ServerUserConfig = Weldefen.CoolendarMigrationApi.DataContracts.ServerUserConfig;
using Metadata = Weldefen.CoolendarMigrationApi.DataContracts.Metadata;
using Task = Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2.Task;

namespace Weldefen.CoolendarMigrationApi.Data.Coolendar2
{
    /// <summary>
    /// SchemaVersion, the rank and user key adders, and all folder and file members are virtual.
    /// CreateSchema, DeleteSchema, GetDataContractEnumerable and ApplyDataContract call through
    /// these members, so a derived class that overrides them also changes what those four methods
    /// read, write or build.
    /// </summary>
    public class Coolendar2p0p0DbHandler : CoolendarDbHandler, ICoolendar2DbHandler
    {
        /// <summary>
        /// Shared by every instance. SchemaVersion returns it unless a derived class overrides that
        /// property.
        /// </summary>
        private static readonly Version CurrentSchemaVersion = new Version(2, 0, 0);

        /// <summary>
        /// CreateSchema and DeleteSchema pass this property, not the static field. A derived class
        /// that reports a different version therefore has that version created and deleted, with no
        /// other change needed.
        /// </summary>
        public virtual Version SchemaVersion { get { return CurrentSchemaVersion; } }

        public Coolendar2p0p0DbHandler(ICoolendar2DbSpecific dbSpecific)
            : base(dbSpecific)
        {
            // The base class gets the same object through its constructor. It is kept again here
            // under the narrower ICoolendar2DbSpecific type, because only that interface offers
            // IsElledor and the key and next-key members used below.
            DbSpecific = dbSpecific;
        }

        /// <summary>
        /// Derived classes can set this. Every delegated call below reads it at call time, so
        /// replacing it after construction redirects later calls but does not change the object
        /// passed to the base constructor.
        /// </summary>
        protected ICoolendar2DbSpecific DbSpecific { get; set; }

        /// <summary>
        /// Creating the schema is left entirely to the database-specific object, which is told
        /// which version to build.
        /// </summary>
        public override void CreateSchema() { DbSpecific.CreateSchema(SchemaVersion); }

        /// <summary>
        /// ignoreException is passed through unchanged. Whether a failure is swallowed when it is
        /// true is decided by DbSpecific, not here.
        /// </summary>
        public override void DeleteSchema(bool ignoreException)
        {
            DbSpecific.DeleteSchema(SchemaVersion, ignoreException);
        }

        /// <summary>
        /// Lazy iterator: the command is created and run only when enumeration starts. The reader
        /// stays open until the caller reaches the end or disposes the enumerator.
        /// </summary>
        public override IEnumerable<Metadata> GetMetadataEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT Name, Value FROM CL2_Metadatas
";
            // There is no IsDBNull check, so both Name and Value are read as required strings.
            // Unlike the server config reader, a NULL Value is not turned into null here.
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new Metadata(
                        reader.GetString(0), reader.GetString(1));
        }

        public IEnumerable<ServerKeyGuid> GetServerKeyGuidEnumerable()
        {
            // Only a Elledor database has the KM_ key-to-GUID tables. Other databases produce an
            // empty sequence. Because this is an iterator, the check runs on the first MoveNext,
            // not when the method is called.
            if (!DbSpecific.IsElledor)
                yield break;

            var command = CreateCommand();
            command.CommandText = @"
    SELECT ServerKey, K_ServerID FROM KM_ServerKeys
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new ServerKeyGuid(
                        reader.GetInt32(0), reader.GetGuid(1));
        }

        /// <summary>
        /// Writing is delegated in full. Unlike the reader above, this makes no IsElledor test and
        /// no null check, so what happens on a non-Elledor database or with a null argument is up
        /// to DbSpecific.
        /// </summary>
        public void AddServerKeyGuid(ServerKeyGuid serverKeyGuid)
        {
            DbSpecific.AddServerKeyGuid(serverKeyGuid);
        }

        public IEnumerable<GroupKeyGuid> GetGroupKeyGuidEnumerable()
        {
            // Same rule as for server keys: KM_GroupKeys exists only in a Elledor database.
            if (!DbSpecific.IsElledor)
                yield break;

            var command = CreateCommand();
            command.CommandText = @"
    SELECT GroupKey, K_GroupID FROM KM_GroupKeys
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new GroupKeyGuid(
                        reader.GetInt32(0), reader.GetGuid(1));
        }

        /// <summary>
        /// As with AddServerKeyGuid, the Elledor rule and any argument checks are left to
        /// DbSpecific.
        /// </summary>
        public void AddGroupKeyGuid(GroupKeyGuid groupKeyGuid)
        {
            DbSpecific.AddGroupKeyGuid(groupKeyGuid);
        }

        public IEnumerable<RankKeyGuid> GetRankKeyGuidEnumerable()
        {
            // Same rule as for server keys: KM_RankKeys exists only in a Elledor database.
            if (!DbSpecific.IsElledor)
                yield break;

            var command = CreateCommand();
            command.CommandText = @"
    SELECT RankKey, K_RankID FROM KM_RankKeys
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new RankKeyGuid(
                        reader.GetInt32(0), reader.GetGuid(1));
        }

        /// <summary>
        /// Virtual, unlike the server and group adders, so a derived handler can change how rank
        /// mappings are written. ApplyDataContract reaches the override.
        /// </summary>
        public virtual void AddRankKeyGuid(RankKeyGuid rankKeyGuid)
        {
            DbSpecific.AddRankKeyGuid(rankKeyGuid);
        }

        public IEnumerable<UserKeyGuid> GetUserKeyGuidEnumerable()
        {
            // Same rule as for server keys: KM_UserKeys exists only in a Elledor database.
            if (!DbSpecific.IsElledor)
                yield break;

            var command = CreateCommand();
            command.CommandText = @"
    SELECT UserKey, K_MemberID FROM KM_UserKeys
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new UserKeyGuid(
                        reader.GetInt32(0), reader.GetGuid(1));
        }

        /// <summary>
        /// Virtual for the same reason as AddRankKeyGuid. The user mapping read above pairs UserKey
        /// with K_MemberID.
        /// </summary>
        public virtual void AddUserKeyGuid(UserKeyGuid userKeyGuid)
        {
            DbSpecific.AddUserKeyGuid(userKeyGuid);
        }

        /// <summary>
        /// The counter is read through DbSpecific rather than by SQL here, so where it is stored is
        /// decided there. GetDataContractEnumerable yields this single object just ahead of the
        /// calendar rows.
        /// </summary>
        public CalendarNextKey GetCalendarNextKey()
        {
            return DbSpecific.GetCalendarNextKey();
        }

        /// <summary>
        /// ApplyDataContract routes a CalendarNextKey here, and the value is handed over unchanged.
        /// </summary>
        public void SetCalendarNextKey(CalendarNextKey calendarNextKey)
        {
            DbSpecific.SetCalendarNextKey(calendarNextKey);
        }

        public IEnumerable<Calendar> GetCalendarEnumerable()
        {
            var command = CreateCommand();
            // ServerKey is appended as the last selected column, and only for Elledor. Its
            // ordinal, 7, is right only because it follows the seven fixed columns. Adding a
            // column before it means shifting that index.
            command.CommandText = string.Format(@"
    SELECT CalendarKey, OwnerKey, Name, Description, DefaultIsImportant,
        DefaultColor, CreateDate{0}
    FROM CL2_Calendars
", DbSpecific.IsElledor ? @", ServerKey" : "");
            // Arguments follow the constructor's order, not the column order. ServerKey comes
            // first (ordinal 7, or null off Elledor), then ordinals 0 to 6. On a non-Elledor
            // database the query returns seven columns and each Calendar gets a null ServerKey.
            // Description is the only nullable column read. DefaultColor must convert to a color,
            // because .Value on an empty nullable throws InvalidOperationException.
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new Calendar(
                        DbSpecific.IsElledor ? reader.GetInt32(7) : (int?)null,
                        reader.GetInt32(0), reader.GetInt32(1),
                        reader.GetString(2), reader.IsDBNull(3) ?
                            null : reader.GetString(3), reader.GetBoolean(4),
                        reader.GetString(5).ConvertFromColorString().Value,
                        reader.GetDateTime(6));
        }

        /// <summary>
        /// Calendars, including the optional ServerKey the reader sets, are written by DbSpecific.
        /// There is no null check at this level.
        /// </summary>
        public void AddCalendar(Calendar calendar) { DbSpecific.AddCalendar(calendar); }

        /// <summary>
        /// Each row yields one CalendarUserSetting. Unlike the calendar row, IsImportant and Color
        /// may be NULL, and a NULL column becomes null in the object.
        /// </summary>
        public IEnumerable<CalendarUserSetting> GetCalendarUserSettingEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT CalendarKey, UserKey, IsImportant, Color, IsInUse
        FROM CL2_CalendarUserSettings
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                {
                    var calendarKey = reader.GetInt32(0);
                    var memberKey = reader.GetInt32(1);
                    var isImportant = reader.IsDBNull(2) ? (bool?)null : reader.GetBoolean(2);
                    // Here the nullable conversion result is kept rather than unwrapped with
                    // .Value. The setting's color is therefore null when the column is NULL or
                    // when the conversion yields no value, and neither case throws.
                    var color = reader.IsDBNull(3) ?
                        (System.Windows.Media.Color?)null : reader.GetString(3).ConvertFromColorString();
                    var isInUse = reader.GetBoolean(4);

                    yield return new CalendarUserSetting(
                        calendarKey, memberKey, isImportant, color, isInUse);
                }
        }

        /// <summary>
        /// This INSERT is built here, not in DbSpecific. Each placeholder and its parameter come
        /// from the same ToParameterName call, so the SQL text and the parameter collection name
        /// the same five values.
        /// </summary>
        public void AddCalendarUserSetting(CalendarUserSetting calendarUserSetting)
        {
            if (calendarUserSetting == null)
                throw new ArgumentNullException("calendarUserSetting");

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_CalendarUserSettings(CalendarKey, UserKey, IsImportant, Color, IsInUse)
        VALUES({0}, {1}, {2}, {3}, {4})
", ToParameterName("CalendarKey"), ToParameterName("UserKey"), ToParameterName("IsImportant"),
   ToParameterName("Color"), ToParameterName("IsInUse"));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("CalendarKey"), DbType.Int32, calendarUserSetting.CalendarKey));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("UserKey"), DbType.Int32, calendarUserSetting.UserKey));
            // A null IsImportant is sent as DBNull.Value, which stores NULL; the reader above
            // turns that back into null. The object cast lets ?? combine a bool? with DBNull.
            command.Parameters.Add(CreateParameter(command, ToParameterName("IsImportant"),
                DbType.Boolean, calendarUserSetting.IsImportant ?? (object)DBNull.Value));
            // Color goes through ConvertToString. If that returns null, NULL is stored, which
            // matches the IsDBNull check in the reader.
            command.Parameters.Add(CreateParameter(command, ToParameterName("Color"),
                DbType.String, calendarUserSetting.Color.ConvertToString() ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("IsInUse"), DbType.Boolean, calendarUserSetting.IsInUse));
            ExecuteNonQuery(command);
        }

        public IEnumerable<CalendarSharedGroup> GetCalendarSharedGroupEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT CalendarKey, GroupKey, Authority
        FROM CL2_CalendarSharedGroups
";
            // Authority is stored as text but only its first character is kept. A stored empty
            // string would make the [0] index throw IndexOutOfRangeException.
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new CalendarSharedGroup(
                        reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2)[0]);
        }

        public void AddCalendarSharedGroup(CalendarSharedGroup calendarSharedGroup)
        {
            if (calendarSharedGroup == null)
                throw new ArgumentNullException("calendarSharedGroup");

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_CalendarSharedGroups(CalendarKey, GroupKey, Authority)
        VALUES({0}, {1}, {2})
", ToParameterName("CalendarKey"), ToParameterName("GroupKey"), ToParameterName("Authority"));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("CalendarKey"), DbType.Int32, calendarSharedGroup.CalendarKey));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("GroupKey"), DbType.Int32, calendarSharedGroup.GroupKey));
            // Authority is sent with DbType.String, so the reader can read it back with GetString
            // and keep its first character.
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("Authority"), DbType.String, calendarSharedGroup.Authority));
            ExecuteNonQuery(command);
        }

        public IEnumerable<CalendarSharedUser> GetCalendarSharedUserEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT CalendarKey, UserKey, Authority
        FROM CL2_CalendarSharedUsers
";
            // Same single-character Authority rule as for calendar shared groups, including the
            // failure on an empty string.
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new CalendarSharedUser(
                        reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2)[0]);
        }

        /// <summary>
        /// Mirrors AddCalendarSharedGroup with UserKey in place of GroupKey. The null check runs
        /// before any command is created.
        /// </summary>
        public void AddCalendarSharedUser(CalendarSharedUser calendarSharedUser)
        {
            if (calendarSharedUser == null)
                throw new ArgumentNullException("calendarSharedUser");

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_CalendarSharedUsers(CalendarKey, UserKey, Authority)
        VALUES({0}, {1}, {2})
", ToParameterName("CalendarKey"), ToParameterName("UserKey"), ToParameterName("Authority"));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("CalendarKey"), DbType.Int32, calendarSharedUser.CalendarKey));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("UserKey"), DbType.Int32, calendarSharedUser.UserKey));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("Authority"), DbType.String, calendarSharedUser.Authority));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Like the calendar counter, this is kept by DbSpecific and is yielded just before the
        /// schedule rows.
        /// </summary>
        public ScheduleNextKey GetScheduleNextKey()
        {
            return DbSpecific.GetScheduleNextKey();
        }

        public void SetScheduleNextKey(ScheduleNextKey scheduleNextKey)
        {
            DbSpecific.SetScheduleNextKey(scheduleNextKey);
        }

        public IEnumerable<Schedule> GetScheduleEnumerable()
        {
            var command = CreateCommand();
            // ServerKey is again appended last, and only on Elledor. With twelve fixed columns it
            // lands at ordinal 12, so inserting a fixed column before it means updating that index
            // in the reader below.
            command.CommandText = string.Format(@"
    SELECT IsShort, StartDate, EndDate, ScheduleKey, Name, Description,
        OwnerKey, IsAllDay, IsAnniversary, IsHoliday, DefaultIsImportant, CreateDate{0}
    FROM CL2_Schedules
", DbSpecific.IsElledor ? @", ServerKey" : "");
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new Schedule(
                        DbSpecific.IsElledor ? reader.GetInt32(12) : (int?)null, reader.GetBoolean(0),
                        reader.GetDateTime(1), reader.GetDateTime(2), reader.GetInt32(3),
                        reader.GetString(4), reader.IsDBNull(5) ? null : reader.GetString(5),
                        reader.GetInt32(6), reader.GetBoolean(7), reader.GetBoolean(8),
                        reader.GetBoolean(9), reader.GetBoolean(10), reader.GetDateTime(11));
        }

        /// <summary>
        /// Schedules, like calendars and tasks, are written by DbSpecific, with no null check here.
        /// </summary>
        public void AddSchedule(Schedule schedule)
        {
            DbSpecific.AddSchedule(schedule);
        }

        public IEnumerable<ScheduleRepeat> GetScheduleRepeatEnumerable()
        {
            var command = CreateCommand();
            // As with schedules, the Elledor-only ServerKey is appended last, at ordinal 8.
            command.CommandText = string.Format(@"
    SELECT StartDate, IsInfinite, EndDate, ScheduleKey, IntervalType, IntervalSubtype, IntervalDayOfWeeks, Interval{0}
        FROM CL2_ScheduleRepeats
", DbSpecific.IsElledor ? @", ServerKey" : "");
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new ScheduleRepeat(
                        DbSpecific.IsElledor ? reader.GetInt32(8) : (int?)null, reader.GetDateTime(0),
                        reader.GetBoolean(1), reader.GetDateTime(2), reader.GetInt32(3), reader.GetString(4)[0],
                        reader.IsDBNull(5) ? null : (char?)reader.GetString(5)[0],
                        reader.IsDBNull(6) ? null : reader.GetString(6), reader.GetInt32(7));
        }

        public void AddScheduleRepeat(ScheduleRepeat scheduleRepeat)
        {
            if (scheduleRepeat == null)
                throw new ArgumentNullException("scheduleRepeat");

            var command = CreateCommand();
            // The ServerKey column ({0}) and its placeholder ({9}) are added under the same
            // IsElledor test, so the column list and the VALUES list always have the same length.
            // Any new optional column needs both halves.
            command.CommandText = string.Format(@"
    INSERT INTO CL2_ScheduleRepeats(StartDate, IsInfinite, EndDate, ScheduleKey, IntervalType, IntervalSubtype,
                                IntervalDayOfWeeks, Interval{0})
        VALUES({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}{9})
", DbSpecific.IsElledor ? @", ServerKey" : "",
   ToParameterName("StartDate"), ToParameterName("IsInfinite"), ToParameterName("EndDate"), ToParameterName("ScheduleKey"),
   ToParameterName("IntervalType"), ToParameterName("IntervalSubtype"), ToParameterName("IntervalDayOfWeeks"),
   ToParameterName("Interval"), DbSpecific.IsElledor ? @", " + ToParameterName("ServerKey") : "");
            // Parameters are added in the same order as placeholders {1} to {8}, with ServerKey
            // added last, which matches its last place in VALUES.
            command.Parameters.Add(CreateParameter(command, ToParameterName("StartDate"),
                DbType.DateTime, scheduleRepeat.StartDate));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("IsInfinite"), DbType.Boolean, scheduleRepeat.IsInfinite));
            command.Parameters.Add(CreateParameter(command, ToParameterName("EndDate"),
                DbType.DateTime, scheduleRepeat.EndDate));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("ScheduleKey"), DbType.Int32, scheduleRepeat.ScheduleKey));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("IntervalType"), DbType.String, scheduleRepeat.IntervalType));
            // IntervalSubtype and IntervalDayOfWeeks are the two optional values. Null becomes
            // DBNull.Value, which the reader maps back to null.
            command.Parameters.Add(CreateParameter(command, ToParameterName("IntervalSubtype"),
                DbType.String, scheduleRepeat.IntervalSubtype ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, ToParameterName("IntervalDayOfWeeks"),
                DbType.String, scheduleRepeat.IntervalDayOfWeeks ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("Interval"), DbType.Int32, scheduleRepeat.Interval));
            // On Elledor the repeat must carry a ServerKey. .Value throws
            // InvalidOperationException if it is null, before anything is written.
            if (DbSpecific.IsElledor)
                command.Parameters.Add(CreateParameter(command,
                    ToParameterName("ServerKey"), DbType.Int32, scheduleRepeat.ServerKey.Value));
            ExecuteNonQuery(command);
        }

        public IEnumerable<ScheduleRepeatException> GetScheduleRepeatExceptionEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT ScheduleKey, Position
        FROM CL2_ScheduleRepeatExceptions
";
            // Each row pairs a schedule key with a Position, and both are read as required
            // integers.
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new ScheduleRepeatException(reader.GetInt32(0), reader.GetInt32(1));
        }

        /// <summary>
        /// Same shape as the other two-column link tables: a null check first, then one named
        /// parameter per placeholder.
        /// </summary>
        public void AddScheduleRepeatException(ScheduleRepeatException scheduleRepeatException)
        {
            if (scheduleRepeatException == null)
                throw new ArgumentNullException("scheduleRepeatException");

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_ScheduleRepeatExceptions(ScheduleKey, Position)
        VALUES({0}, {1})
", ToParameterName("ScheduleKey"), ToParameterName("Position"));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("ScheduleKey"), DbType.Int32, scheduleRepeatException.ScheduleKey));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("Position"), DbType.Int32, scheduleRepeatException.Position));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Like calendar user settings but without IsInUse: four columns, with IsImportant and
        /// Color nullable and kept as null.
        /// </summary>
        public IEnumerable<ScheduleUserSetting> GetScheduleUserSettingEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT ScheduleKey, UserKey, IsImportant, Color
        FROM CL2_ScheduleUserSettings
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                {
                    var scheduleKey = reader.GetInt32(0);
                    var memberKey = reader.GetInt32(1);
                    var isImportant = reader.IsDBNull(2) ? (bool?)null : reader.GetBoolean(2);
                    var color = reader.IsDBNull(3) ?
                        (System.Windows.Media.Color?)null : reader.GetString(3).ConvertFromColorString();

                    yield return new ScheduleUserSetting(
                        scheduleKey, memberKey, isImportant, color);
                }
        }

        /// <summary>
        /// Writes the four columns that GetScheduleUserSettingEnumerable reads, with the same
        /// null-to-DBNull mapping for IsImportant and Color.
        /// </summary>
        public void AddScheduleUserSetting(ScheduleUserSetting scheduleUserSetting)
        {
            if (scheduleUserSetting == null)
                throw new ArgumentNullException("scheduleUserSetting");

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_ScheduleUserSettings(ScheduleKey, UserKey, IsImportant, Color)
        VALUES({0}, {1}, {2}, {3})
", ToParameterName("ScheduleKey"), ToParameterName("UserKey"),
   ToParameterName("IsImportant"), ToParameterName("Color"));
            command.Parameters.Add(CreateParameter(command, ToParameterName("ScheduleKey"),
                DbType.Int32, scheduleUserSetting.ScheduleKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("UserKey"),
                DbType.Int32, scheduleUserSetting.UserKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("IsImportant"),
                DbType.Boolean, scheduleUserSetting.IsImportant ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, ToParameterName("Color"),
                DbType.String, scheduleUserSetting.Color.ConvertToString() ?? (object)DBNull.Value));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Links schedules to calendars as plain key pairs, and no column is nullable.
        /// </summary>
        public IEnumerable<ScheduleCalendar> GetScheduleCalendarEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT ScheduleKey, CalendarKey
        FROM CL2_ScheduleCalendars
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new ScheduleCalendar(
                        reader.GetInt32(0), reader.GetInt32(1));
        }

        /// <summary>
        /// Stores one ScheduleKey and CalendarKey pair. A duplicate pair is passed to the database
        /// as it is, with no check here.
        /// </summary>
        public void AddScheduleCalendar(ScheduleCalendar scheduleCalendar)
        {
            if (scheduleCalendar == null)
                throw new ArgumentNullException("scheduleCalendar");

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_ScheduleCalendars(ScheduleKey, CalendarKey)
        VALUES({0}, {1})
", ToParameterName("ScheduleKey"), ToParameterName("CalendarKey"));
            command.Parameters.Add(CreateParameter(command, ToParameterName("ScheduleKey"),
                DbType.Int32, scheduleCalendar.ScheduleKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("CalendarKey"),
                DbType.Int32, scheduleCalendar.CalendarKey));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Unlike the calendar shared tables, the schedule shared tables carry no Authority column,
        /// only the two keys.
        /// </summary>
        public IEnumerable<ScheduleSharedGroup> GetScheduleSharedGroupEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT ScheduleKey, GroupKey
        FROM CL2_ScheduleSharedGroups
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new ScheduleSharedGroup(
                        reader.GetInt32(0), reader.GetInt32(1));
        }

        public void AddScheduleSharedGroup(ScheduleSharedGroup scheduleSharedGroup)
        {
            if (scheduleSharedGroup == null)
                throw new ArgumentNullException("scheduleSharedGroup");

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_ScheduleSharedGroups(ScheduleKey, GroupKey)
        VALUES({0}, {1})
", ToParameterName("ScheduleKey"), ToParameterName("GroupKey"));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("ScheduleKey"), DbType.Int32, scheduleSharedGroup.ScheduleKey));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("GroupKey"), DbType.Int32, scheduleSharedGroup.GroupKey));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Same two-key pattern as schedule shared groups, with UserKey in place of GroupKey.
        /// </summary>
        public IEnumerable<ScheduleSharedUser> GetScheduleSharedUserEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT ScheduleKey, UserKey
        FROM CL2_ScheduleSharedUsers
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new ScheduleSharedUser(
                        reader.GetInt32(0), reader.GetInt32(1));
        }

        public void AddScheduleSharedUser(ScheduleSharedUser scheduleSharedUser)
        {
            if (scheduleSharedUser == null)
                throw new ArgumentNullException("scheduleSharedUser");

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_ScheduleSharedUsers(ScheduleKey, UserKey)
        VALUES({0}, {1})
", ToParameterName("ScheduleKey"), ToParameterName("UserKey"));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("ScheduleKey"), DbType.Int32, scheduleSharedUser.ScheduleKey));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("UserKey"), DbType.Int32, scheduleSharedUser.UserKey));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// The task counter is read from DbSpecific like the other counters. The attribute only
        /// silences the analysis rule that suggests a property instead of a method.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public TaskNextKey GetTaskNextKey()
        {
            return DbSpecific.GetTaskNextKey();
        }

        public void SetTaskNextKey(TaskNextKey taskNextKey)
        {
            DbSpecific.SetTaskNextKey(taskNextKey);
        }

        /// <summary>
        /// Columns are read into locals in select order. Color and DueDate are the only nullable
        /// ones; the rest are required.
        /// </summary>
        public IEnumerable<Task> GetTaskEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT OwnerKey, TaskKey, Content, IsCompleted, IsImportant, Color, DueDate, CreateDate
        FROM CL2_Tasks
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                {
                    var ownerKey = reader.GetInt32(0);
                    var taskKey = reader.GetInt32(1);
                    var content = reader.GetString(2);
                    var isCompleted = reader.GetBoolean(3);
                    var isImportant = reader.GetBoolean(4);
                    // As in the user settings, the nullable color result is kept rather than
                    // unwrapped, so a task can have no color.
                    var color = reader.IsDBNull(5) ?
                        (System.Windows.Media.Color?)null : reader.GetString(5).ConvertFromColorString();
                    var dueDate = reader.IsDBNull(6) ?
                        (DateTime?)null : reader.GetDateTime(6);
                    var createDate = reader.GetDateTime(7);

                    yield return new Task(ownerKey, taskKey,
                        content, isCompleted, isImportant, color, dueDate, createDate);
                }
        }

        /// <summary>
        /// Tasks are written by DbSpecific. As with AddCalendar and AddSchedule, there is no null
        /// check here.
        /// </summary>
        public void AddTask(Task task)
        {
            DbSpecific.AddTask(task);
        }

        /// <summary>
        /// This handler neither reads nor writes folders. The counter is always 1 and is not taken
        /// from the database; a derived class can override it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public virtual FolderNextKey GetFolderNextKey()
        {
            return new FolderNextKey(1);
        }

        /// <summary>
        /// Empty, so a FolderNextKey passed to ApplyDataContract is accepted and dropped instead of
        /// reaching the base class.
        /// </summary>
        public virtual void SetFolderNextKey(FolderNextKey folderNextKey) {}

        /// <summary>
        /// Always empty, so GetDataContractEnumerable yields no folder rows from this handler.
        /// </summary>
        public virtual IEnumerable<Folder> GetFolderEnumerable()
        {
            return Enumerable.Empty<Folder>();
        }

        /// <summary>
        /// Discards the folder without throwing, so applying folder data to this handler loses it
        /// without notice.
        /// </summary>
        public virtual void AddFolder(Folder folder) {}

        /// <summary>
        /// The remaining folder readers and adders follow the same pattern: empty sequences and
        /// writes that do nothing.
        /// </summary>
        public virtual IEnumerable<FolderParentKeyExceptRootFolder>
            GetFolderParentKeyExceptRootFolderEnumerable()
        {
            return Enumerable.Empty<FolderParentKeyExceptRootFolder>();
        }

        public virtual void AddFolderParentKeyExceptRootFolder(
            FolderParentKeyExceptRootFolder folderParentKeyExceptRootFolder)
        {}

        public virtual IEnumerable<FolderSharedGroup> GetFolderSharedGroupEnumerable()
        {
            return Enumerable.Empty<FolderSharedGroup>();
        }

        public virtual void AddFolderSharedGroup(FolderSharedGroup folderSharedGroup) {}

        public virtual IEnumerable<FolderSharedUser> GetFolderSharedUserEnumerable()
        {
            return Enumerable.Empty<FolderSharedUser>();
        }

        public virtual void AddFolderSharedUser(FolderSharedUser folderSharedUser) {}

        /// <summary>
        /// Fixed at 1 like the folder counter, because this handler neither reads nor writes file
        /// information.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public virtual FileInfoNextKey GetFileInfoNextKey()
        {
            return new FileInfoNextKey(1);
        }

        public virtual void SetFileInfoNextKey(FileInfoNextKey fileInfoNextKey) {}

        /// <summary>
        /// Always empty, so no FileInfo items are yielded.
        /// </summary>
        public virtual IEnumerable<FileInfo> GetFileInfoEnumerable()
        {
            return Enumerable.Empty<FileInfo>();
        }

        /// <summary>
        /// Does nothing. The same holds for every file link adder below, so these contracts are
        /// dropped when applied.
        /// </summary>
        public virtual void AddFileInfo(FileInfo fileInfo) {}

        /// <summary>
        /// The file link readers below all return empty sequences without touching the database.
        /// </summary>
        public virtual IEnumerable<FileLink> GetFileLinkEnumerable()
        {
            return Enumerable.Empty<FileLink>();
        }

        public virtual void AddFileLink(FileLink fileLink) {}

        public virtual IEnumerable<FileLinkCalendarTargetedFile>
            GetFileLinkCalendarTargetedFileEnumerable()
        {
            return Enumerable.Empty<FileLinkCalendarTargetedFile>();
        }

        public virtual void AddFileLinkCalendarTargetedFile(
            FileLinkCalendarTargetedFile fileLinkCalendarTargetedFile)
        {}

        public virtual IEnumerable<FileLinkScheduleTargetedFile>
            GetFileLinkScheduleTargetedFileEnumerable()
        {
            return Enumerable.Empty<FileLinkScheduleTargetedFile>();
        }

        public virtual void AddFileLinkScheduleTargetedFile(
            FileLinkScheduleTargetedFile fileLinkScheduleTargetedFile)
        {}

        public virtual IEnumerable<FileLinkTaskTargetedFile>
            GetFileLinkTaskTargetedFileEnumerable()
        {
            return Enumerable.Empty<FileLinkTaskTargetedFile>();
        }

        public virtual void AddFileLinkTaskTargetedFile(
            FileLinkTaskTargetedFile fileLinkTaskTargetedFile)
        {}

        public virtual IEnumerable<FileLinkFolderTargetedFile>
            GetFileLinkFolderTargetedFileEnumerable()
        {
            return Enumerable.Empty<FileLinkFolderTargetedFile>();
        }

        public virtual void AddFileLinkFolderTargetedFile(
            FileLinkFolderTargetedFile fileLinkFolderTargetedFile)
        {}

        /// <summary>
        /// Value may be NULL and comes back as null. Name is read as a required string.
        /// </summary>
        public IEnumerable<ServerConfig> GetServerConfigEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT Name, Value
        FROM CL2_ServerConfigs
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new ServerConfig(
                        reader.GetString(0), reader.IsDBNull(1) ? null : reader.GetString(1));
        }

        /// <summary>
        /// The null check runs before any command is made. A null Value is written as NULL, which
        /// the reader maps back to null.
        /// </summary>
        public void AddServerConfig(ServerConfig serverConfig)
        {
            if (serverConfig == null)
                throw new ArgumentNullException("serverConfig");

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_ServerConfigs(Name, Value)
        VALUES({0}, {1})
", ToParameterName("Name"), ToParameterName("Value"));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("Name"), DbType.String, serverConfig.Name));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("Value"), DbType.String, serverConfig.Value ?? (object)DBNull.Value));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Per-user variant keyed by UserKey, with the same nullable Value.
        /// </summary>
        public IEnumerable<ServerUserConfig> GetServerUserConfigEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT UserKey, Name, Value
        FROM CL2_ServerUserConfigs
";
            using (var reader = ExecuteReader(command))
                while (reader.Read())
                    yield return new ServerUserConfig(
                        reader.GetInt32(0), reader.GetString(1), reader.IsDBNull(2) ? null : reader.GetString(2));
        }

        public void AddServerUserConfig(ServerUserConfig serverUserConfig)
        {
            if (serverUserConfig == null)
                throw new ArgumentNullException("serverUserConfig");

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_ServerUserConfigs(UserKey, Name, Value)
        VALUES({0}, {1}, {2})
", ToParameterName("UserKey"), ToParameterName("Name"), ToParameterName("Value"));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("UserKey"), DbType.Int32, serverUserConfig.UserKey));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("Name"), DbType.String, serverUserConfig.Name));
            command.Parameters.Add(CreateParameter(command,
                ToParameterName("Value"), DbType.String, serverUserConfig.Value ?? (object)DBNull.Value));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Items come in a fixed order: the base class's items first, then each counter directly
        /// ahead of the rows it numbers, and calendars and schedules ahead of the tables that refer
        /// to them by key. Each inner foreach finishes and disposes its iterator, closing that
        /// reader, before the next query starts, so only one reader is open at a time.
        /// </summary>
        public override IEnumerable<DataContractBase> GetDataContractEnumerable()
        {
            foreach (var dataContract in base.GetDataContractEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetServerKeyGuidEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetGroupKeyGuidEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetRankKeyGuidEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetUserKeyGuidEnumerable())
                yield return dataContract;
            // Counters are read at this point in the enumeration, not up front. Each one reflects
            // the database at the moment the consumer reaches it.
            yield return GetCalendarNextKey();
            foreach (var dataContract in GetCalendarEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetCalendarUserSettingEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetCalendarSharedGroupEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetCalendarSharedUserEnumerable())
                yield return dataContract;
            yield return GetScheduleNextKey();
            foreach (var dataContract in GetScheduleEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetScheduleRepeatEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetScheduleRepeatExceptionEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetScheduleUserSettingEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetScheduleCalendarEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetScheduleSharedGroupEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetScheduleSharedUserEnumerable())
                yield return dataContract;
            yield return GetTaskNextKey();
            foreach (var dataContract in GetTaskEnumerable())
                yield return dataContract;
            // The folder and file counters are yielded even though their row readers return
            // nothing. With this class unchanged, the consumer receives FolderNextKey(1) and
            // FileInfoNextKey(1).
            yield return GetFolderNextKey();
            foreach (var dataContract in GetFolderEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetFolderParentKeyExceptRootFolderEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetFolderSharedGroupEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetFolderSharedUserEnumerable())
                yield return dataContract;
            yield return GetFileInfoNextKey();
            foreach (var dataContract in GetFileInfoEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetFileLinkEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetFileLinkCalendarTargetedFileEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetFileLinkScheduleTargetedFileEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetFileLinkTaskTargetedFileEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetFileLinkFolderTargetedFileEnumerable())
                yield return dataContract;
            // Server and per-user configs come last, after every calendar, schedule, task, folder
            // and file item.
            foreach (var dataContract in GetServerConfigEnumerable())
                yield return dataContract;
            foreach (var dataContract in GetServerUserConfigEnumerable())
                yield return dataContract;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override void ApplyDataContract(DataContractBase dataContract)
        {
            // Dispatch is on runtime type, and the first matching test wins. Any type not listed
            // here falls through to base.ApplyDataContract. A null dataContract matches no is
            // test, so it is also passed to the base.
            if (dataContract is ServerKeyGuid)
                AddServerKeyGuid((ServerKeyGuid)dataContract);
            else if (dataContract is GroupKeyGuid)
                AddGroupKeyGuid((GroupKeyGuid)dataContract);
            else if (dataContract is RankKeyGuid)
                AddRankKeyGuid((RankKeyGuid)dataContract);
            else if (dataContract is UserKeyGuid)
                AddUserKeyGuid((UserKeyGuid)dataContract);
            else if (dataContract is CalendarNextKey)
                SetCalendarNextKey((CalendarNextKey)dataContract);
            else if (dataContract is Calendar)
                AddCalendar((Calendar)dataContract);
            else if (dataContract is CalendarUserSetting)
                AddCalendarUserSetting((CalendarUserSetting)dataContract);
            else if (dataContract is CalendarSharedGroup)
                AddCalendarSharedGroup((CalendarSharedGroup)dataContract);
            else if (dataContract is CalendarSharedUser)
                AddCalendarSharedUser((CalendarSharedUser)dataContract);
            else if (dataContract is ScheduleNextKey)
                SetScheduleNextKey((ScheduleNextKey)dataContract);
            else if (dataContract is Schedule)
                AddSchedule((Schedule)dataContract);
            else if (dataContract is ScheduleRepeat)
                AddScheduleRepeat((ScheduleRepeat)dataContract);
            else if (dataContract is ScheduleRepeatException)
                AddScheduleRepeatException((ScheduleRepeatException)dataContract);
            else if (dataContract is ScheduleUserSetting)
                AddScheduleUserSetting((ScheduleUserSetting)dataContract);
            else if (dataContract is ScheduleCalendar)
                AddScheduleCalendar((ScheduleCalendar)dataContract);
            else if (dataContract is ScheduleSharedGroup)
                AddScheduleSharedGroup((ScheduleSharedGroup)dataContract);
            else if (dataContract is ScheduleSharedUser)
                AddScheduleSharedUser((ScheduleSharedUser)dataContract);
            else if (dataContract is TaskNextKey)
                SetTaskNextKey((TaskNextKey)dataContract);
            else if (dataContract is Task)
                AddTask((Task)dataContract);
            else if (dataContract is FolderNextKey)
                SetFolderNextKey((FolderNextKey)dataContract);
            else if (dataContract is Folder)
                AddFolder((Folder)dataContract);
            else if (dataContract is FolderParentKeyExceptRootFolder)
                AddFolderParentKeyExceptRootFolder((
                    FolderParentKeyExceptRootFolder)dataContract);
            else if (dataContract is FolderSharedGroup)
                AddFolderSharedGroup((FolderSharedGroup)dataContract);
            else if (dataContract is FolderSharedUser)
                AddFolderSharedUser((FolderSharedUser)dataContract);
            else if (dataContract is FileInfoNextKey)
                SetFileInfoNextKey((FileInfoNextKey)dataContract);
            else if (dataContract is FileInfo)
                AddFileInfo((FileInfo)dataContract);
            else if (dataContract is FileLink)
                AddFileLink((FileLink)dataContract);
            else if (dataContract is FileLinkCalendarTargetedFile)
                AddFileLinkCalendarTargetedFile(
                    (FileLinkCalendarTargetedFile)dataContract);
            else if (dataContract is FileLinkScheduleTargetedFile)
                AddFileLinkScheduleTargetedFile(
                    (FileLinkScheduleTargetedFile)dataContract);
            else if (dataContract is FileLinkTaskTargetedFile)
                AddFileLinkTaskTargetedFile(
                   (FileLinkTaskTargetedFile)dataContract);
            else if (dataContract is FileLinkFolderTargetedFile)
                AddFileLinkFolderTargetedFile(
                    (FileLinkFolderTargetedFile)dataContract);
            else if (dataContract is ServerConfig)
                AddServerConfig(
                    (ServerConfig)dataContract);
            else if (dataContract is ServerUserConfig)
                AddServerUserConfig(
                    (ServerUserConfig)dataContract);
            else
                base.ApplyDataContract(dataContract);
        }
    }
}
