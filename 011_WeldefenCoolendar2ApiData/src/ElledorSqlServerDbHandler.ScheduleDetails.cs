/*
 * Reads and writes the per-schedule detail tables: repeat rules, repeat exceptions, per-user
 * settings, calendar links and shared groups. Each method builds its own command with
 * CreateCommand, sets SQL text and parameters, then either runs ExecuteNonQuery or hands the
 * command to a private ReadCommandOf… helper that turns each reader row into a Raw… object. Key
 * lists are inlined into SQL through ToInExpression, and paired key lists are expanded into
 * OR-chained predicates matched by index. Nullable enums, strings, booleans and colours are
 * written as DBNull when absent and read back as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.Coolendar2Api.DataContracts;
using System.Windows.Media;


namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class ElledorSqlServerDbHandler : SqlServerDbHandler, ICoolendarDbHandler
    {
        /// <summary>
        /// Each concrete handler supplies its own query strategy; GetScheduleRepeatForSqlServer2005
        /// is one ready-made implementation it can delegate to.
        /// </summary>
        public abstract IList<RawScheduleRepeat> GetScheduleRepeat(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleRepeatSortTarget> sort = null);

#pragma warning disable 612,618
        /// <summary>
        /// Builds a ROW_NUMBER-based SELECT so the paging helper can cut a window by row number,
        /// adds the shared WHERE clause for filter and securityFilter, then reads the rows through
        /// ReadCommandOfGetScheduleRepeat. The ORDER BY inside OVER is what defines both the page
        /// boundaries and the final order.
        /// </summary>
        protected IList<RawScheduleRepeat> GetScheduleRepeatForSqlServer2005(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleRepeatSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();

            StringBuilder query = new StringBuilder();
            // RowNum is computed over the same order the caller asked for, so row 1 is the first
            // row of the sorted result and paging by RowNum preserves that sort.
            query.Append(@" 
    SELECT r.StartDate, r.IsInfinite, r.EndDate, r.ScheduleKey, r.IntervalType, r.IntervalSubtype, r.IntervalDayOfWeeks, r.Interval,
        ROW_NUMBER() OVER
        (
            ORDER BY
");
            if (sort != null)
            {
                // Every non-key target ends with r.ScheduleKey DESC as a tie-breaker so rows with
                // equal sort values still get a stable RowNum and pages do not overlap or skip
                // rows between calls.
                switch (sort.Target)
                {
                case ScheduleRepeatSortTarget.Key:
                    query.Append("r.ScheduleKey ");
                    query.Append(ToSqlKeyword(sort.Direction));
                    break;
                case ScheduleRepeatSortTarget.StartDate:
                    query.Append("r.StartDate ");
                    query.Append(ToSqlKeyword(sort.Direction));
                    // For example, a StartDate sort yields "r.StartDate <direction keyword>,
                    // r.ScheduleKey DESC"; two repeats starting on the same date are then ordered
                    // by descending schedule key.
                    query.Append(", r.ScheduleKey DESC ");
                    break;
                case ScheduleRepeatSortTarget.EndDate:
                    // IsInfinite comes first so open-ended repeats are grouped together; their
                    // EndDate holds the start date as a placeholder (see AddScheduleRepeat) and
                    // would otherwise interleave with real end dates.
                    query.Append("r.IsInfinite ");
                    query.Append(ToSqlKeyword(sort.Direction));
                    query.Append(", r.EndDate ");
                    query.Append(ToSqlKeyword(sort.Direction));
                    query.Append(", r.ScheduleKey DESC ");
                    break;
                case ScheduleRepeatSortTarget.IsInfinite:
                    query.Append("r.IsInfinite ");
                    query.Append(ToSqlKeyword(sort.Direction));
                    query.Append(", r.ScheduleKey DESC ");
                    break;
                case ScheduleRepeatSortTarget.IntervalType:
                    query.Append("r.IntervalType ");
                    query.Append(ToSqlKeyword(sort.Direction));
                    query.Append(", r.ScheduleKey DESC ");
                    break;
                default:
                    // A sort target added to the enum without a case here fails at query-build
                    // time instead of producing SQL with an empty ORDER BY.
                    throw new InvalidOperationException("Unknown ScheduleRepeatSortTarget");
                }
            }
            else
            {
                // Without a sort, ServerKey leads the order, followed by the date columns and
                // ScheduleKey, giving a deterministic default numbering.
                query.Append("r.ServerKey, r.StartDate, r.IsInfinite, r.EndDate, r.ScheduleKey");
            }
            query.Append(@"
        ) RowNum
     FROM CL2_ScheduleRepeats r
");

            // The WHERE clause, and any parameters it needs, are added to both the query text and
            // the command, so the command must be the one later executed.
            AppendGetScheduleRepeatGetScheduleRepeatCountWhere(command, query, filter, securityFilter);

            // With no range, the whole numbered result is returned unpaged, ordered by RowNum.
            command.CommandText = range != null
                                      ? CreatePagingQueryForSqlServer2005(command, query.ToString(), range)
                                      : query.ToString() + " ORDER BY RowNum";

            // Column order in the SELECT must match the ordinals the reader helper uses; the extra
            // RowNum column comes after the eight data columns.
            return ReadCommandOfGetScheduleRepeat(command);
        }
#pragma warning restore 612,618

        /// <summary>
        /// Returns the repeat rows for the given schedule keys in whatever order the database
        /// yields; no sorting or paging is applied.
        /// </summary>
        public IList<RawScheduleRepeat> GetScheduleRepeat(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            // Selects the same eight columns, in the same order, as the paged query so both can
            // share ReadCommandOfGetScheduleRepeat.
            command.CommandText = string.Format(@"
    SELECT StartDate, IsInfinite, EndDate, ScheduleKey, IntervalType, IntervalSubtype, IntervalDayOfWeeks, Interval
        FROM CL2_ScheduleRepeats
    WHERE
        ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return ReadCommandOfGetScheduleRepeat(command);
        }

        /// <summary>
        /// Inserts one repeat row tagged with this handler's ServerKey. A null endDate means the
        /// repeat never ends.
        /// </summary>
        public void AddScheduleRepeat(int scheduleKey, DateTime startDate, DateTime? endDate, RepeatIntervalType intervalType,
                                      RepeatIntervalSubtype? intervalSubtype, string intervalDayOfWeeks,
                                      int interval)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_ScheduleRepeats
                (
                    ServerKey,
                    StartDate,
                    IsInfinite,
                    EndDate,
                    ScheduleKey,
                    IntervalType,
                    IntervalSubtype,
                    IntervalDayOfWeeks,
                    Interval
                )
        VALUES
        (
            @ServerKey,
            @StartDate,
            @IsInfinite,
            @EndDate,
            @ScheduleKey,
            @IntervalType,
            @IntervalSubtype,
            @IntervalDayOfWeeks,
            @Interval
        )
";

            command.Parameters.Add(CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));
            command.Parameters.Add(CreateParameter(command, "@StartDate", DbType.DateTime, startDate));
            // IsInfinite is derived rather than passed: it is true exactly when endDate is null.
            command.Parameters.Add(CreateParameter(command, "@IsInfinite", DbType.Boolean, !endDate.HasValue));
            // When there is no end date the start date is written in its place, so EndDate always
            // receives a value; readers must check IsInfinite before trusting EndDate. For
            // example, startDate 2 March with endDate null stores IsInfinite = true and EndDate =
            // 2 March.
            command.Parameters.Add(CreateParameter(command, "@EndDate", DbType.DateTime, endDate ?? startDate));
            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(CreateParameter(command, "@IntervalType", DbType.String,
                                                        RepeatIntervalTypeHelper.ConvertToString(intervalType)));
            // The subtype converter's null result, as well as a null subtype, becomes DBNull so
            // the column is left empty.
            command.Parameters.Add(CreateParameter(command, "@IntervalSubtype", DbType.String,
                                                        RepeatIntervalSubtypeHelper.ConvertToString(intervalSubtype) ??
                                                        (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@IntervalDayOfWeeks", DbType.String,
                                                        intervalDayOfWeeks ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@Interval", DbType.Int32, interval));

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Overwrites every repeat column for the schedule key but leaves ServerKey as stored.
        /// Returns true when at least one row was updated and false when no repeat exists for that
        /// key, so callers can fall back to AddScheduleRepeat.
        /// </summary>
        public bool EditScheduleRepeat(int scheduleKey, DateTime startDate, DateTime? endDate, RepeatIntervalType intervalType, RepeatIntervalSubtype? intervalSubtype, string intervalDayOfWeeks, int interval)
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

            command.Parameters.Add(CreateParameter(command, "@StartDate", DbType.DateTime, startDate));
            // Same IsInfinite and EndDate placeholder rules as AddScheduleRepeat, so rows written
            // by either method read back the same way.
            command.Parameters.Add(CreateParameter(command, "@IsInfinite", DbType.Boolean, !endDate.HasValue));
            command.Parameters.Add(CreateParameter(command, "@EndDate", DbType.DateTime, endDate ?? startDate));
            command.Parameters.Add(CreateParameter(command, "@IntervalType", DbType.String,
                                                        RepeatIntervalTypeHelper.ConvertToString(intervalType)));
            command.Parameters.Add(CreateParameter(command, "@IntervalSubtype", DbType.String,
                                                        RepeatIntervalSubtypeHelper.ConvertToString(intervalSubtype) ??
                                                        (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@IntervalDayOfWeeks", DbType.String,
                                                        intervalDayOfWeeks ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@Interval", DbType.Int32, interval));
            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Returns the number of repeat rows removed; exception rows for the same schedules are
        /// handled by DeleteScheduleRepeatException.
        /// </summary>
        public int DeleteScheduleRepeat(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleRepeats
        WHERE ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Maps each row by ordinal (0 = ScheduleKey, 1 = Position), so any query passed in must
        /// select those columns in that order. The reader is disposed before the list is returned.
        /// </summary>
        private List<RawScheduleRepeatException> ReadCommandOfGetScheduleRepeatException(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                var result = new List<RawScheduleRepeatException>();

                while (reader.Read())
                {
                    result.Add(new RawScheduleRepeatException(true)
                    {
                        ScheduleKey = reader.GetInt32(0),
                        Position = reader.GetInt32(1),
                    });
                }
                return result;
            }
        }

        /// <summary>
        /// Returns every exception position recorded for the given schedules; one schedule may
        /// yield several rows.
        /// </summary>
        public IList<RawScheduleRepeatException> GetScheduleRepeatException(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT ScheduleKey, Position
        FROM CL2_ScheduleRepeatExceptions
    WHERE ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return ReadCommandOfGetScheduleRepeatException(command);
        }

        /// <summary>
        /// Records that the occurrence at the given position of the schedule's repeat is an
        /// exception.
        /// </summary>
        public void AddScheduleRepeatException(int scheduleKey, int position)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ScheduleRepeatExceptions(ScheduleKey, Position)
        VALUES(@ScheduleKey, @Position)
";
            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(CreateParameter(command, "@Position", DbType.Int32, position));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes specific (schedule key, position) pairs, matching scheduleKeys[i] with
        /// positions[i]; positions needs at least as many entries as scheduleKeys.
        /// </summary>
        public int DeleteScheduleRepeatException(IList<int> scheduleKeys, IList<int> positions)
        {
            IDbCommand command = CreateCommand();
            var query = new StringBuilder();

            // The always-false seed lets each pair be appended uniformly with OR; with an empty
            // scheduleKeys list the statement matches nothing and returns 0.
            query.Append(@"
    DELETE FROM CL2_ScheduleRepeatExceptions
        WHERE 1 <> 1
");
            // For example, keys [7, 7] and positions [2, 5] produce "1 <> 1 OR (ScheduleKey = 7
            // AND Position = 2) OR (ScheduleKey = 7 AND Position = 5)", deleting two rows.
            for (int i = 0; i < scheduleKeys.Count; i++)
            {
                query.AppendFormat(@"
        OR
        (ScheduleKey = {0} AND Position = {1})
", scheduleKeys[i], positions[i]);
            }
            command.CommandText = query.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every exception for the listed schedules regardless of position and returns the
        /// count removed.
        /// </summary>
        public int DeleteScheduleRepeatException(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleRepeatExceptions
        WHERE ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Columns 2 and 3 are nullable: a NULL IsImportant or Color reads back as null rather than
        /// false or a default colour, matching how AddScheduleUserSetting writes absent values.
        /// Colour text is parsed back with ColorHelper.ConvertFrom.
        /// </summary>
        private IList<RawScheduleUserSetting> ReadCommandOfGetScheduleUserSetting(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                var result = new List<RawScheduleUserSetting>();

                while (reader.Read())
                {
                    result.Add(new RawScheduleUserSetting(true)
                    {
                        ScheduleKey = reader.GetInt32(0),
                        UserKey = reader.GetInt32(1),
                        IsImportant = reader.IsDBNull(2) ? (bool?)null : reader.GetBoolean(2),
                        Color = reader.IsDBNull(3) ? (Color?)null : ColorHelper.ConvertFrom(reader.GetString(3)),
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Fetches settings for (schedule, user) pairs matched by index; the loop runs over
        /// userKeys.Count, so scheduleKeys must be at least as long.
        /// </summary>
        public IList<RawScheduleUserSetting> GetScheduleUserSetting(IList<int> scheduleKeys, IList<int> userKeys)
        {
            IDbCommand command = CreateCommand();

            var query = new StringBuilder();

            query.Append(@"
    SELECT ScheduleKey, UserKey, IsImportant, Color
        FROM CL2_ScheduleUserSettings
    WHERE 1 <> 1
");

            // Each pair adds one OR clause to the always-false seed; with no pairs the query
            // returns an empty list.
            for (int i = 0; i < userKeys.Count; i++)
            {
                query.AppendFormat(@"
    OR
    (ScheduleKey = {0} AND UserKey = {1})
", scheduleKeys[i], userKeys[i]);
            }

            command.CommandText = query.ToString();
            return ReadCommandOfGetScheduleUserSetting(command);
        }

        /// <summary>
        /// Inserts one setting row for a schedule and user; null isImportant or color is stored as
        /// DBNull.
        /// </summary>
        public void AddScheduleUserSetting(int scheduleKey, int userKey, bool? isImportant, Color? color)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ScheduleUserSettings(ScheduleKey, UserKey, IsImportant, Color)
        VALUES(@ScheduleKey, @UserKey, @IsImportant, @Color)
";
            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.Parameters.Add(CreateParameter(command, "@IsImportant", DbType.Boolean, isImportant ?? (object)DBNull.Value));
            // The colour is stored as the string produced by ColorHelper.ConvertToString, which
            // ReadCommandOfGetScheduleUserSetting parses back.
            command.Parameters.Add(CreateParameter(command, "@Color", DbType.String,
                                                          color.HasValue
                                                              ? (object)ColorHelper.ConvertToString(color)
                                                              : DBNull.Value));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Replaces both IsImportant and Color for the pair, so passing null clears a previously
        /// stored value.
        /// </summary>
        public bool EditScheduleUserSetting(int scheduleKey, int userKey, bool? isImportant, Color? color)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    UPDATE CL2_ScheduleUserSettings
        SET IsImportant = @IsImportant,
            Color = @Color
    WHERE ScheduleKey = @ScheduleKey
        AND UserKey = @UserKey
";

            command.Parameters.Add(CreateParameter(command, "@IsImportant", DbType.Boolean, isImportant ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.Parameters.Add(CreateParameter(command, "@Color", DbType.String,
                                                          color.HasValue
                                                              ? (object)ColorHelper.ConvertToString(color)
                                                              : DBNull.Value));
            // True when a row for the pair existed and was updated; false means the pair has no
            // setting yet.
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Deletes settings by (schedule, user) pairs matched by index, looping over
        /// userKeys.Count; returns 0 for empty lists because only the false seed remains.
        /// </summary>
        public int DeleteScheduleUserSetting(IList<int> scheduleKeys, IList<int> userKeys)
        {
            var builder = new StringBuilder();

            builder.Append(@"
    DELETE FROM CL2_ScheduleUserSettings
        WHERE 1 <> 1
");

            for (int i = 0; i < userKeys.Count; i++)
            {
                builder.AppendFormat(@"
        OR
        (ScheduleKey = {0} AND UserKey = {1})
", scheduleKeys[i], userKeys[i]);
            }

            IDbCommand command = CreateCommand();
            command.CommandText = builder.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes all users' settings for the listed schedules.
        /// </summary>
        public int DeleteScheduleUserSetting(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleUserSettings
        WHERE ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads ordinals 0 and 1 as ScheduleKey and CalendarKey; queries using it must select them
        /// in that order.
        /// </summary>
        private List<RawScheduleCalendar> ReadCommandOfGetScheduleCalendar(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                var result = new List<RawScheduleCalendar>();
                while (reader.Read())
                {
                    result.Add(new RawScheduleCalendar(true)
                    {
                        ScheduleKey = reader.GetInt32(0),
                        CalendarKey = reader.GetInt32(1),
                    });
                }
                return result;
            }
        }

        /// <summary>
        /// Returns every calendar link for the given schedules; one schedule can appear once per
        /// linked calendar.
        /// </summary>
        public IList<RawScheduleCalendar> GetScheduleCalendar(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT ScheduleKey, CalendarKey
        FROM CL2_ScheduleCalendars
    WHERE ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return ReadCommandOfGetScheduleCalendar(command);
        }

        public void AddScheduleCalendar(int scheduleKey, int calendarKey)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ScheduleCalendars(ScheduleKey, CalendarKey)
        VALUES(@ScheduleKey, @CalendarKey)
";
            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes specific (schedule, calendar) links matched by index; calendarKeys needs at
        /// least as many entries as scheduleKeys.
        /// </summary>
        public int DeleteScheduleCalendar(IList<int> scheduleKeys, IList<int> calendarKeys)
        {
            IDbCommand command = CreateCommand();

            var query = new StringBuilder();

            query.Append(@"
    DELETE FROM CL2_ScheduleCalendars
        WHERE 1 <> 1
");
            // For example, schedules [4, 9] and calendars [1, 1] remove the links 4–1 and 9–1 and
            // leave other calendars of those schedules intact.
            for (int i = 0; i < scheduleKeys.Count; i++)
            {
                query.AppendFormat(@"
        OR
        (ScheduleKey = {0} AND CalendarKey = {1})
", scheduleKeys[i], calendarKeys[i]);
            }
            command.CommandText = query.ToString();
            return command.ExecuteNonQuery();
        }

        public int DeleteScheduleCalendar(IList<int> scheduleKeys)
        {
            if (scheduleKeys == null) throw new ArgumentNullException("scheduleKeys");
            // An empty list returns 0 at once, so no DELETE is run and ToInExpression is never
            // asked to format an empty list.
            if (scheduleKeys.Count == 0) return 0;

            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleCalendars
        WHERE ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes the links of every schedule to the listed calendars; the schedules themselves
        /// and their other links remain.
        /// </summary>
        public int DeleteScheduleCalendarByCalendarKey(IList<int> calendarKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleCalendars
        WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads ordinals 0 and 1 as ScheduleKey and GroupKey.
        /// </summary>
        private List<RawScheduleSharedGroup> ReadCommandOfGetScheduleSharedGroup(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                var result = new List<RawScheduleSharedGroup>();

                while (reader.Read())
                {
                    result.Add(new RawScheduleSharedGroup(true)
                    {
                        ScheduleKey = reader.GetInt32(0),
                        GroupKey = reader.GetInt32(1),
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Reads ordinals 0 and 1 as ScheduleKey and UserKey.
        /// </summary>
        private List<RawScheduleSharedUser> ReadCommandOfGetScheduleSharedUser(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                var result = new List<RawScheduleSharedUser>();

                while (reader.Read())
                {
                    result.Add(new RawScheduleSharedUser(true)
                    {
                        ScheduleKey = reader.GetInt32(0),
                        UserKey = reader.GetInt32(1),
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Returns every group a listed schedule is shared with, one row per schedule–group pair.
        /// </summary>
        public IList<RawScheduleSharedGroup> GetScheduleSharedGroup(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT ScheduleKey, GroupKey
        FROM CL2_ScheduleSharedGroups
    WHERE ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return ReadCommandOfGetScheduleSharedGroup(command);
        }

        /// <summary>
        /// Adds one sharing link between a schedule and a group.
        /// </summary>
        public void AddScheduleSharedGroup(int scheduleKey, int groupKey)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ScheduleSharedGroups(ScheduleKey, GroupKey)
        VALUES(@ScheduleKey, @GroupKey)
";
            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(CreateParameter(command, "@GroupKey", DbType.Int32, groupKey));
            command.ExecuteNonQuery();
        }
    }
}
