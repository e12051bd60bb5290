/*
 * Reads and writes the tables attached to a schedule: its repeat rule, repeat exceptions, per-user
 * settings, calendar links, shared groups and shared users. It also counts tasks that match a
 * filter. Each public method gets a fresh command from CreateCommand, sets its SQL and runs it at
 * once. Single-row writes pass values as parameters. Multi-key operations write integer keys
 * straight into the SQL, either as a ToInExpression IN list or as a chain of OR'ed pairs. Query
 * methods pass their command to a matching ReadCommandOf... helper, which maps each row by column
 * position into a Raw... object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Weldefen.CoolendarCommonApi;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.Coolendar2Api.DataContracts;
using System.Text;

namespace Weldefen.Coolendar2Api.Data
/// <summary>
/// SqlCe타입 DB에서 쿨린더를 위한 기능의 데이터 처리를 정의한 핸들러 추상 클래스.
/// </summary>
{
    public abstract partial class SqlCeCoolendarDbHandler : SqlCeDbHandler, ICoolendarDbHandler
    {
        #region New EditScheduleRepeat

        /// <summary>
        /// Overwrites every column of the repeat row stored for scheduleKey. Returns true when at
        /// least one row matched, and false without error when the schedule has no repeat row.
        /// </summary>
        public bool EditScheduleRepeat(int scheduleKey, DateTime startDate, DateTime? endDate, Weldefen.CoolendarCommonApi.DataContracts.RepeatIntervalType intervalType, Weldefen.CoolendarCommonApi.DataContracts.RepeatIntervalSubtype? intervalSubtype, string intervalDayOfWeeks, int interval)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    UPDATE CL2_ScheduleRepeats
        SET StartDate = @StartDate,
            IsInfinite = @IsInfinite,
            EndDate = @EndDate,
            IntervalType = @IntervalType,
            IntervalSubtype = @IntervalSubtype,
            IntervalDayOfWeeks = @IntervalDayOfWeeks,
            Interval = @Interval
    WHERE ScheduleKey = @ScheduleKey
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@StartDate", DbType.DateTime, startDate));
            // An open-ended repeat is recorded by setting IsInfinite to true, not by storing a
            // null EndDate.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@IsInfinite", DbType.Boolean, endDate == null));
            // When endDate is null, EndDate gets startDate as a filler, so readers must check
            // IsInfinite before trusting EndDate. For example, a call with a null end date writes
            // IsInfinite = true and an EndDate equal to StartDate.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@EndDate", DbType.DateTime, endDate == null ? startDate : endDate));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@IntervalType", DbType.String, CoolendarCommonApi.DataContracts.RepeatIntervalTypeHelper.ConvertToString(intervalType)));
            // The cast to object lets the ?? send DBNull.Value whenever the helper's string for
            // the subtype is null.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@IntervalSubtype", DbType.String, (object)CoolendarCommonApi.DataContracts.RepeatIntervalSubtypeHelper.ConvertToString(intervalSubtype) ?? DBNull.Value));
            // The day-of-week text is stored exactly as given, and null becomes a database null.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@IntervalDayOfWeeks", DbType.String, (object)intervalDayOfWeeks ?? DBNull.Value));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Interval", DbType.Int32, interval));

            command.Parameters.Add(DbHandler.CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            return (command.ExecuteNonQuery() > 0);
        }
        #endregion

        #region New DeleteScheduleRepeat

        /// <summary>
        /// Removes the repeat rows of every listed schedule in one statement and returns the number
        /// of rows deleted. The keys go into the SQL text as an IN list built by ToInExpression,
        /// not as parameters.
        /// </summary>
        public int DeleteScheduleRepeat(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleRepeats
        WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));
            return command.ExecuteNonQuery();
        }
        #endregion

        #region New GetScheduleRepeatException

        /// <summary>
        /// Maps each row by column position: ordinal 0 is ScheduleKey and 1 is Position, matching
        /// the SELECT in GetScheduleRepeatException. Reordering that column list means changing
        /// these ordinals. The using block disposes the reader, and an empty result gives an empty
        /// list.
        /// </summary>
        List<RawScheduleRepeatException> ReadCommandOfGetScheduleRepeatException(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                List<RawScheduleRepeatException> repeatExceptions = new List<RawScheduleRepeatException>();
                while (reader.Read())
                {
                    repeatExceptions.Add(new RawScheduleRepeatException(true)
                    {
                        ScheduleKey = reader.GetInt32(0),
                        Position = reader.GetInt32(1),
                    });
                }
                return repeatExceptions;
            }
        }

        /// <summary>
        /// Returns every exception position recorded for any listed schedule, in the order the
        /// database yields them, with no grouping per schedule.
        /// </summary>
        public IList<RawScheduleRepeatException> GetScheduleRepeatException(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT ScheduleKey, Position
        FROM CL2_ScheduleRepeatExceptions
    WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));
            return ReadCommandOfGetScheduleRepeatException(command);
        }
        #endregion

        #region New AddScheduleRepeatException

        /// <summary>
        /// Inserts one (schedule, position) exception pair as given, with no existence check first.
        /// </summary>
        public void AddScheduleRepeatException(int scheduleKey, int position)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ScheduleRepeatExceptions(ScheduleKey, Position)
        VALUES(@ScheduleKey, @Position)
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Position", DbType.Int32, position));
            command.ExecuteNonQuery();
        }
        #endregion

        #region New DeleteScheduleRepeatException

        /// <summary>
        /// Deletes exact (ScheduleKey, Position) pairs. The two lists are parallel: entry i of each
        /// forms one pair. The loop counts by scheduleKeys, so positions must have at least as many
        /// entries.
        /// </summary>
        public int DeleteScheduleRepeatException(IList<int> scheduleKeys, IList<int> positions)
        {
            IDbCommand command = CreateCommand();
            StringBuilder commandTextBuilder = new StringBuilder();
            // The always-false 1 <> 1 seed lets every pair be appended with a leading OR. With
            // empty lists the statement matches nothing and returns 0.
            commandTextBuilder.Append(@"
    DELETE FROM CL2_ScheduleRepeatExceptions
        WHERE 1 <> 1
");
            for (int i = 0; i < scheduleKeys.Count; i++)
            {
                // Example: keys [5, 7] with positions [2, 0] produce WHERE 1 <> 1 OR (ScheduleKey
                // = 5 AND Position = 2) OR (ScheduleKey = 7 AND Position = 0).
                commandTextBuilder.AppendFormat(@"
        OR
        (ScheduleKey = {0} AND Position = {1})
", scheduleKeys[i], positions[i]);
            }
            command.CommandText = commandTextBuilder.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// This key-only overload removes every exception of the listed schedules, whatever their
        /// position.
        /// </summary>
        public int DeleteScheduleRepeatException(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleRepeatExceptions
        WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));
            return command.ExecuteNonQuery();
        }
        #endregion

        #region New GetScheduleUserSetting

        /// <summary>
        /// Columns 2 (IsImportant) and 3 (Color) may be null, and a database null becomes a null
        /// property. A stored colour string is turned back into a Color by ColorHelper.ConvertFrom,
        /// the counterpart of the ConvertToString used by the Add and Edit methods.
        /// </summary>
        IList<RawScheduleUserSetting> ReadCommandOfGetScheduleUserSetting(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                List<RawScheduleUserSetting> userSettings = new List<RawScheduleUserSetting>();
                while (reader.Read())
                {
                    userSettings.Add(new RawScheduleUserSetting(true)
                    {
                        ScheduleKey = reader.GetInt32(0),
                        UserKey = reader.GetInt32(1),
                        IsImportant = reader.IsDBNull(2) ? (bool?)null : reader.GetBoolean(2),
                        Color = reader.IsDBNull(3) ? (System.Windows.Media.Color?)null : ColorHelper.ConvertFrom(reader.GetString(3))
                    });
                }
                return userSettings;
            }
        }

        /// <summary>
        /// Fetches settings for exact (schedule, user) pairs rather than for whole schedules. Here
        /// the loop counts by userKeys, so scheduleKeys must be at least as long. Empty lists
        /// return an empty result because of the 1 &lt;&gt; 1 seed.
        /// </summary>
        public IList<RawScheduleUserSetting> GetScheduleUserSetting(IList<int> scheduleKeys, IList<int> userKeys)
        {
            IDbCommand command = CreateCommand();
            StringBuilder commandTextBuilder = new StringBuilder();
            commandTextBuilder.Append(@"
    SELECT ScheduleKey, UserKey, IsImportant, Color
        FROM CL2_ScheduleUserSettings
    WHERE 1 <> 1
");
            for (int i = 0; i < userKeys.Count; i++)
            {
                commandTextBuilder.AppendFormat(@"
    OR
    (ScheduleKey = {0} AND UserKey = {1})
", scheduleKeys[i], userKeys[i]);
            }
            command.CommandText = commandTextBuilder.ToString();
            return ReadCommandOfGetScheduleUserSetting(command);
        }
        #endregion

        #region New AddScheduleUserSetting

        /// <summary>
        /// Inserts one settings row per (schedule, user) pair. A null isImportant or color is
        /// stored as a database null, which ReadCommandOfGetScheduleUserSetting reads back as null.
        /// </summary>
        public void AddScheduleUserSetting(int scheduleKey, int userKey, bool? isImportant, System.Windows.Media.Color? color)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ScheduleUserSettings(ScheduleKey, UserKey, IsImportant, Color)
        VALUES(@ScheduleKey, @UserKey, @IsImportant, @Color)
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@IsImportant", DbType.Boolean, (object)isImportant ?? DBNull.Value));
            // The colour is saved as the string from ColorHelper.ConvertToString. The object cast
            // gives both branches of the conditional a common type.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Color", DbType.String, color == null ? DBNull.Value : (object)ColorHelper.ConvertToString(color.Value)));
            command.ExecuteNonQuery();
        }
        #endregion

        #region New EditScheduleUserSetting

        /// <summary>
        /// Writes both columns for one (schedule, user) pair, so passing null clears a stored value
        /// instead of keeping it. Returns false when the pair has no row.
        /// </summary>
        public bool EditScheduleUserSetting(int scheduleKey, int userKey, bool? isImportant, System.Windows.Media.Color? color)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    UPDATE CL2_ScheduleUserSettings
        SET IsImportant = @IsImportant,
            Color = @Color
    WHERE ScheduleKey = @ScheduleKey
        AND UserKey = @UserKey
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@IsImportant", DbType.Boolean, (object)isImportant ?? DBNull.Value));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Color", DbType.String, color == null ? DBNull.Value : (object)ColorHelper.ConvertToString(color.Value)));
            return (command.ExecuteNonQuery() > 0);
        }
        #endregion

        #region New DeleteScheduleUserSetting

        /// <summary>
        /// Deletes exact (schedule, user) pairs built the same way as the exception pairs. The loop
        /// counts by userKeys, so scheduleKeys must be at least as long.
        /// </summary>
        public int DeleteScheduleUserSetting(IList<int> scheduleKeys, IList<int> userKeys)
        {
            IDbCommand command = CreateCommand();
            StringBuilder commandTextBuilder = new StringBuilder();
            commandTextBuilder.Append(@"
    DELETE FROM CL2_ScheduleUserSettings
        WHERE 1 <> 1
");
            for (int i = 0; i < userKeys.Count; i++)
            {
                commandTextBuilder.AppendFormat(@"
        OR
        (ScheduleKey = {0} AND UserKey = {1})
", scheduleKeys[i], userKeys[i]);
            }
            command.CommandText = commandTextBuilder.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes the settings of every user for each listed schedule.
        /// </summary>
        public int DeleteScheduleUserSetting(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleUserSettings
        WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));
            return command.ExecuteNonQuery();
        }
        #endregion

        #region New GetScheduleCalendar

        /// <summary>
        /// Ordinal 0 is ScheduleKey and 1 is CalendarKey, matching the column order in
        /// GetScheduleCalendar.
        /// </summary>
        List<RawScheduleCalendar> ReadCommandOfGetScheduleCalendar(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                List<RawScheduleCalendar> calendars = new List<RawScheduleCalendar>();
                while (reader.Read())
                {
                    calendars.Add(new RawScheduleCalendar(true)
                    {
                        ScheduleKey = reader.GetInt32(0),
                        CalendarKey = reader.GetInt32(1),
                    });
                }
                return calendars;
            }
        }

        /// <summary>
        /// Returns one row per schedule-to-calendar link, so a schedule linked to several calendars
        /// appears once for each link.
        /// </summary>
        public IList<RawScheduleCalendar> GetScheduleCalendar(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT ScheduleKey, CalendarKey
        FROM CL2_ScheduleCalendars
    WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));
            return ReadCommandOfGetScheduleCalendar(command);
        }
        #endregion

        #region New AddScheduleCalendar

        /// <summary>
        /// Links one schedule to one calendar by inserting a single row.
        /// </summary>
        public void AddScheduleCalendar(int scheduleKey, int calendarKey)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ScheduleCalendars(ScheduleKey, CalendarKey)
        VALUES(@ScheduleKey, @CalendarKey)
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            command.ExecuteNonQuery();
        }
        #endregion

        #region New DeleteScheduleCalendar

        /// <summary>
        /// Deletes exact (schedule, calendar) links. The loop counts by scheduleKeys, so
        /// calendarKeys must be at least as long.
        /// </summary>
        public int DeleteScheduleCalendar(IList<int> scheduleKeys, IList<int> calendarKeys)
        {
            IDbCommand command = CreateCommand();
            StringBuilder commandTextBuilder = new StringBuilder();
            commandTextBuilder.Append(@"
    DELETE FROM CL2_ScheduleCalendars
        WHERE 1 <> 1
");
            for (int i = 0; i < scheduleKeys.Count; i++)
            {
                commandTextBuilder.AppendFormat(@"
        OR
        (ScheduleKey = {0} AND CalendarKey = {1})
", scheduleKeys[i], calendarKeys[i]);
            }
            command.CommandText = commandTextBuilder.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// This overload checks its input first. A null list throws ArgumentNullException, and an
        /// empty list returns 0 before any command is created, so ToInExpression never receives an
        /// empty list here.
        /// </summary>
        public int DeleteScheduleCalendar(IList<int> scheduleKeys)
        {
            if (scheduleKeys == null)
                throw new ArgumentNullException("scheduleKeys");
            if (scheduleKeys.Count == 0)
                return 0;

            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleCalendars
        WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes from the calendar side: every schedule link of the listed calendars is removed,
        /// while links to other calendars stay in place.
        /// </summary>
        public int DeleteScheduleCalendarByCalendarKey(IList<int> calendarKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleCalendars
        WHERE CalendarKey IN ({0})
", DbHandler.ToInExpression(calendarKeys));
            return command.ExecuteNonQuery();
        }
        #endregion

        #region New GetScheduleSharedGroup

        /// <summary>
        /// Ordinal 0 is ScheduleKey and 1 is GroupKey, matching the SELECT in
        /// GetScheduleSharedGroup.
        /// </summary>
        List<RawScheduleSharedGroup> ReadCommandOfGetScheduleSharedGroup(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                List<RawScheduleSharedGroup> sharedGroups = new List<RawScheduleSharedGroup>();
                while (reader.Read())
                {
                    sharedGroups.Add(new RawScheduleSharedGroup(true)
                    {
                        ScheduleKey = reader.GetInt32(0),
                        GroupKey = reader.GetInt32(1),
                    });
                }
                return sharedGroups;
            }
        }
        #endregion

        #region New GetScheduleSharedUser

        /// <summary>
        /// Ordinal 0 is ScheduleKey and 1 is UserKey, matching the SELECT in GetScheduleSharedUser.
        /// </summary>
        List<RawScheduleSharedUser> ReadCommandOfGetScheduleSharedUser(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                List<RawScheduleSharedUser> sharedUsers = new List<RawScheduleSharedUser>();
                while (reader.Read())
                {
                    sharedUsers.Add(new RawScheduleSharedUser(true)
                    {
                        ScheduleKey = reader.GetInt32(0),
                        UserKey = reader.GetInt32(1),
                    });
                }
                return sharedUsers;
            }
        }
        #endregion

        #region GetScheduleSharedGroup

        /// <summary>
        /// Returns one row per (schedule, group) share for the listed schedules.
        /// </summary>
        public IList<RawScheduleSharedGroup> GetScheduleSharedGroup(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT ScheduleKey, GroupKey
        FROM CL2_ScheduleSharedGroups
    WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));
            return ReadCommandOfGetScheduleSharedGroup(command);
        }
        #endregion

        #region New AddScheduleSharedGroup

        /// <summary>
        /// Shares one schedule with one group by inserting a single row.
        /// </summary>
        public void AddScheduleSharedGroup(int scheduleKey, int groupKey)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ScheduleSharedGroups(ScheduleKey, GroupKey)
        VALUES(@ScheduleKey, @GroupKey)
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@GroupKey", DbType.Int32, groupKey));
            command.ExecuteNonQuery();
        }
        #endregion

        #region New DeleteScheduleSharedGroup

        /// <summary>
        /// Deletes exact (schedule, group) shares. The loop counts by scheduleKeys, so groupKeys
        /// must be at least as long.
        /// </summary>
        public int DeleteScheduleSharedGroup(IList<int> scheduleKeys, IList<int> groupKeys)
        {
            IDbCommand command = CreateCommand();
            StringBuilder commandTextBuilder = new StringBuilder();
            commandTextBuilder.Append(@"
    DELETE FROM CL2_ScheduleSharedGroups
        WHERE 1 <> 1
");
            for (int i = 0; i < scheduleKeys.Count; i++)
            {
                commandTextBuilder.AppendFormat(@"
        OR
        (ScheduleKey = {0} AND GroupKey = {1})
", scheduleKeys[i], groupKeys[i]);
            }
            command.CommandText = commandTextBuilder.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes all group shares of the listed schedules.
        /// </summary>
        public int DeleteScheduleSharedGroup(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleSharedGroups
        WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));
            return command.ExecuteNonQuery();
        }
        #endregion

        #region New GetScheduleSharedUser

        /// <summary>
        /// Returns one row per (schedule, user) share for the listed schedules.
        /// </summary>
        public IList<RawScheduleSharedUser> GetScheduleSharedUser(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT ScheduleKey, UserKey
        FROM CL2_ScheduleSharedUsers
    WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));
            return ReadCommandOfGetScheduleSharedUser(command);
        }
        #endregion

        #region New AddScheduleSharedUser

        /// <summary>
        /// Shares one schedule with one user by inserting a single row.
        /// </summary>
        public void AddScheduleSharedUser(int scheduleKey, int userKey)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ScheduleSharedUsers(ScheduleKey, UserKey)
        VALUES(@ScheduleKey, @UserKey)
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.ExecuteNonQuery();
        }
        #endregion

        #region New DeleteScheduleSharedUser

        /// <summary>
        /// Deletes exact (schedule, user) shares. The loop counts by scheduleKeys, so userKeys must
        /// be at least as long.
        /// </summary>
        public int DeleteScheduleSharedUser(IList<int> scheduleKeys, IList<int> userKeys)
        {
            IDbCommand command = CreateCommand();
            StringBuilder commandTextBuilder = new StringBuilder();
            commandTextBuilder.Append(@"
    DELETE FROM CL2_ScheduleSharedUsers
        WHERE 1 <> 1
");
            for (int i = 0; i < scheduleKeys.Count; i++)
            {
                commandTextBuilder.AppendFormat(@"
        OR
        (ScheduleKey = {0} AND UserKey = {1})
", scheduleKeys[i], userKeys[i]);
            }
            command.CommandText = commandTextBuilder.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes all user shares of the listed schedules.
        /// </summary>
        public int DeleteScheduleSharedUser(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleSharedUsers
        WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));
            return command.ExecuteNonQuery();
        }
        #endregion

        #region New GetTaskCount

        /// <summary>
        /// Builds the WHERE clause for task queries and adds each parameter it needs to the same
        /// command. It must therefore receive the command that will run the finished text, and be
        /// called after the SELECT and FROM part is already in sqlBuilder.
        /// </summary>
        void AppendGetTaskGetTaskCountWhere(IDbCommand command, StringBuilder sqlBuilder, TaskFilter filter, TaskSecurityFilter securityFilter = null)
        {
            // The always-true seed lets every optional condition begin with AND. With no filter
            // values set, all tasks match.
            sqlBuilder.Append(@"
        WHERE 1 = 1
");
            // If securityFilter or its UserKeys is null, no owner limit is applied. Otherwise only
            // rows whose OwnerKey is in the list remain.
            if (securityFilter != null)
            {
                if (securityFilter.UserKeys != null)
                {
                    sqlBuilder.AppendFormat(@"
            AND OwnerKey IN ({0})
", DbHandler.ToInExpression(securityFilter.UserKeys));
                }
            }

            // Each nullable flag filters only when it has a value. Null means tasks in either
            // state match.
            if (filter.IsCompleted.HasValue)
            {
                sqlBuilder.Append(@"
            AND IsCompleted = @IsCompleted
");
                command.Parameters.Add(DbHandler.CreateParameter(command, "@IsCompleted", DbType.Boolean, filter.IsCompleted.Value));
            }

            if (filter.IsImportant.HasValue)
            {
                sqlBuilder.Append(@"
            AND IsImportant = @IsImportant
");
                command.Parameters.Add(DbHandler.CreateParameter(command, "@IsImportant", DbType.Boolean, filter.IsImportant.Value));
            }

            if (filter.StartDate.HasValue)
            {
                // The start bound is exclusive. Tasks with no DueDate drop out as soon as either
                // date bound is set.
                sqlBuilder.Append(@"
            AND (DueDate IS NOT NULL AND DueDate > @StartDate)
");
                // Only the DateTime part of the filter value is sent to the database.
                command.Parameters.Add(DbHandler.CreateParameter(command, "@StartDate", DbType.DateTime, filter.StartDate.Value.DateTime));
            }

            if (filter.EndDate.HasValue)
            {
                // The end bound is inclusive, so the two bounds form the range (start, end]. A
                // task due exactly at EndDate is counted, while one due exactly at StartDate is
                // not.
                sqlBuilder.Append(@"
            AND (DueDate IS NOT NULL AND DueDate <= @EndDate)
");
                command.Parameters.Add(DbHandler.CreateParameter(command, "@EndDate", DbType.DateTime, filter.EndDate.Value.DateTime));
            }

            {
                // A null result from ParseSearchWords means no search clause is added at all.
                IList<string> searchWords = DbHandler.ParseSearchWords(filter.SearchWords);
                if (searchWords != null)
                {
                    sqlBuilder.Append(@"
            AND
            (
                1 = 1
");
                    for (int i = 0; i < searchWords.Count; i++)
                    {
                        // Each word gets its own parameter, named by the prefix plus its index.
                        // For two words the names end in 0 and 1, so they never clash within one
                        // command.
                        string paramName = SearchWordParamNamePrefix + i.ToString();
                        // Conditions are joined with AND, so a task matches only if its Content
                        // contains every word. GetLikeEscapeExpression's text follows the
                        // parameter in each condition.
                        sqlBuilder.AppendFormat(@"
                AND
                Content LIKE {0} {1}
", paramName, this.GetLikeEscapeExpression());
                        // The word goes through ToLikeLiteral and is wrapped in % on both sides,
                        // so it may occur anywhere in Content.
                        command.Parameters.Add(DbHandler.CreateParameter(command, paramName, DbType.String, "%" + this.ToLikeLiteral(searchWords[i]) + "%"));
                    }
                    sqlBuilder.Append(@"
            )
");
                }
            }
        }

        /// <summary>
        /// Counts tasks matching the filter and the optional owner limit. COUNT(TaskKey) counts
        /// rows with a non-null TaskKey.
        /// </summary>
        public int GetTaskCount(TaskFilter filter, TaskSecurityFilter securityFilter = null)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT COUNT(TaskKey)
        FROM CL2_Tasks
");
            AppendGetTaskGetTaskCountWhere(command, sqlBuilder, filter, securityFilter);
            command.CommandText = sqlBuilder.ToString();
            // ExecuteScalar returns an object, so Convert.ToInt32 turns the database count into an
            // int.
            return Convert.ToInt32(command.ExecuteScalar());
        }

        #endregion
    }
}
