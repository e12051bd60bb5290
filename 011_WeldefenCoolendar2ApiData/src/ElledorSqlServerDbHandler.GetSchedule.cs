/*
 * Builds and runs SQL Server commands for schedules and their repeat rules: sorted or paged
 * schedule reads, reads by key list, insert, update and delete of schedule rows, and counting and
 * reading repeat rows. Query text is assembled in a StringBuilder while the matching parameters
 * are added to the same IDbCommand, so each WHERE builder must be given the command that will
 * later run that text. Repeat reads and the repeat count share one WHERE builder, which joins the
 * schedule table only when the security user or a date bound needs its columns. Insert and update
 * store an IsShort flag computed from the date span, and the unsorted, unpaged schedule read
 * queries short and non-short rows separately.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.Coolendar2Api.DataContracts;


namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class ElledorSqlServerDbHandler
    {
        /// <summary>
        /// Each concrete handler decides how schedules are fetched; GetScheduleForSqlServer2005
        /// below is one implementation it can call.
        /// </summary>
        public abstract IList<RawSchedule> GetSchedule(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleSortTarget> sort = null);


        /// <summary>
        /// Selects schedule columns plus a ROW_NUMBER value named RowNum, ordered by the requested
        /// sort or a default order. With a sort or a range it runs one query whose WHERE has no
        /// short/non-short split. With neither, it runs the same SELECT twice, once for short and
        /// once for non-short schedules, and joins the results.
        /// </summary>
        protected IList<RawSchedule> GetScheduleForSqlServer2005(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT " + "s.StartDate, s.EndDate, s.ScheduleKey, s.Name, s.Description" + @",
	        s.OwnerKey, s.IsAllDay, s.IsAnniversary, s.IsHoliday, s.DefaultIsImportant, s.CreateDate,
        ROW_NUMBER() OVER
        (
            ORDER BY
");
            // Every target except Key adds ScheduleKey DESC as a tiebreak, so rows with equal sort
            // values still get a stable RowNum. An unknown target throws before any query is sent.
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case ScheduleSortTarget.Key:
                        sqlBuilder.Append("s.ScheduleKey ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        break;

                    case ScheduleSortTarget.StartDate:
                        sqlBuilder.Append("s.StartDate ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", s.ScheduleKey DESC ");
                        break;

                    case ScheduleSortTarget.EndDate:
                        sqlBuilder.Append("s.EndDate ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", s.ScheduleKey DESC ");
                        break;

                    case ScheduleSortTarget.IsAllDay:
                        sqlBuilder.Append("s.IsAllDay ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", s.ScheduleKey DESC ");
                        break;

                    case ScheduleSortTarget.IsAnniversary:
                        // Anniversary ordering first puts all-day rows ahead, so anniversaries are
                        // ranked only within the all-day group.
                        sqlBuilder.Append("s.IsAllDay DESC, s.IsAnniversary ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", s.ScheduleKey DESC ");
                        break;

                    case ScheduleSortTarget.IsHoliday:
                        // Holiday ordering nests under all-day first and then anniversary, both
                        // descending.
                        sqlBuilder.Append("s.IsAllDay DESC, s.IsAnniversary DESC, s.IsHoliday ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", s.ScheduleKey DESC ");
                        break;

                    case ScheduleSortTarget.DefaultIsImportant:
                        sqlBuilder.Append("s.DefaultIsImportant ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", s.ScheduleKey DESC ");
                        break;

                    default:
                        throw new InvalidOperationException("Unknown ScheduleSortTarget");
                }
            }
            else
            {
                // Default RowNum order when no sort is given: server, then short flag, then dates,
                // then key.
                sqlBuilder.Append(@"
                s.ServerKey, s.IsShort, s.StartDate, s.EndDate, s.ScheduleKey
");
            }
            sqlBuilder.Append(@"
        ) RowNum
     FROM CL2_Schedules s
");
            // A sort or a range needs one query so that RowNum numbering and paging cover every
            // matching row together.
            if (sort != null || range != null)
            {
                // Passing null for the short flag means the WHERE builder adds no IsShort
                // condition here.
                AppendGetScheduleGetScheduleCountWhere(command, sqlBuilder, null, filter, securityFilter);

                // With a range, the paging helper wraps the text and takes the requested slice by
                // RowNum. Without one, ORDER BY RowNum makes rows come back in the sort order,
                // because ROW_NUMBER alone does not order the result.
                command.CommandText = range != null ? CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range) : sqlBuilder.ToString() + " ORDER BY RowNum";
                return ReadCommandOfGetSchedule(command);
            }
            else
            {
                // Builder length before any WHERE text, so the second query can be cut back to the
                // shared SELECT ... FROM prefix.
                int indexOfNonShortFilter = sqlBuilder.Length;
                // First pass: short schedules only.
                AppendGetScheduleGetScheduleCountWhere(command, sqlBuilder, true, filter, securityFilter);

                command.CommandText = sqlBuilder.ToString();
                var shortResult = ReadCommandOfGetSchedule(command);

                // Truncating drops the first WHERE clause. Clearing parameters matters because the
                // WHERE builder adds its parameters again, and without Clear the same names would
                // be added a second time.
                sqlBuilder.Length = indexOfNonShortFilter;
                command.Parameters.Clear();
                AppendGetScheduleGetScheduleCountWhere(command, sqlBuilder, false, filter, securityFilter);

                command.CommandText = sqlBuilder.ToString();
                var nonShortResult = ReadCommandOfGetSchedule(command);

                // Short rows come first, then non-short rows. Neither query has an ORDER BY, so
                // the SQL fixes no order within either group.
                return shortResult.Concat(nonShortResult).ToArray();
            }
        }


        /// <summary>
        /// Reads schedules by key. The keys are written into the IN list as text by ToInExpression,
        /// not bound as parameters, and rows come back in no specified order.
        /// </summary>
        public IList<RawSchedule> GetSchedule(IList<int> scheduleKeys)
        {
            var command = CreateCommand();

            command.CommandText = string.Format(@"
    SELECT StartDate, EndDate, ScheduleKey, Name, Description,
	        OwnerKey, IsAllDay, IsAnniversary, IsHoliday, DefaultIsImportant, CreateDate
        FROM CL2_Schedules
    WHERE
        ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));

            return ReadCommandOfGetSchedule(command);
        }


        /// <summary>
        /// Takes a new key from the named identity source, so the key is known before the row is
        /// inserted and can be returned.
        /// </summary>
        private int CreateScheduleKey()
        {
            return CreateIdentity("CL2_Schedules_Identity");
        }


        /// <summary>
        /// Gets a fresh key, inserts one row tagged with this handler's ServerKey, and returns that
        /// key. The insert does not depend on the command returning rows.
        /// </summary>
        public int AddSchedule(DateTime startDate, DateTime endDate, string name, string description, int ownerKey, bool isAllDay, bool isAnniversary, bool isHoliday, bool defaultIsImportant, DateTime createDate)
		{
			int scheduleKey = CreateScheduleKey();

			IDbCommand command = CreateCommand();
			command.CommandText = @"
    INSERT INTO CL2_Schedules(ServerKey, IsShort, StartDate, EndDate, ScheduleKey, Name, Description, OwnerKey, IsAllDay, IsAnniversary, IsHoliday, DefaultIsImportant, CreateDate)
        VALUES(@ServerKey, @IsShort, @StartDate, @EndDate, @ScheduleKey, @Name, @Description, @OwnerKey, @IsAllDay, @IsAnniversary, @IsHoliday, @DefaultIsImportant, @CreateDate)
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));
            // TimeSpan.Days counts whole days and truncates. A schedule ending two days and twelve
            // hours after its start gives Days = 2 and is short if MaximumShortScheduleDays is 2
            // or more. An end before the start gives a negative value, which also counts as short.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@IsShort", DbType.Boolean, (endDate - startDate).Days <= MaximumShortScheduleDays));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@StartDate", DbType.DateTime, startDate));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@EndDate", DbType.DateTime, endDate));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@Name", DbType.String, name));
			// A null description is sent as DBNull so the column is stored as SQL NULL. The cast
			// to object lets the ?? operator combine string and DBNull.
			command.Parameters.Add(DbHandler.CreateParameter(command, "@Description", DbType.String, (object)description ?? DBNull.Value));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@IsAllDay", DbType.Boolean, isAllDay));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@IsAnniversary", DbType.Boolean, isAnniversary));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@IsHoliday", DbType.Boolean, isHoliday));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, defaultIsImportant));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@CreateDate", DbType.DateTime, createDate));
			command.ExecuteNonQuery();

			return scheduleKey;
        }


        /// <summary>
        /// Rewrites every editable column of one schedule, recomputing IsShort from the new dates
        /// as AddSchedule does. ServerKey and CreateDate are left unchanged. Returns true when at
        /// least one row matched the key.
        /// </summary>
        public bool EditSchedule(int scheduleKey, DateTime startDate, DateTime endDate, string name, string description, int ownerKey, bool isAllDay, bool isAnniversary, bool isHoliday, bool defaultIsImportant)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = @"
    UPDATE CL2_Schedules
        SET IsShort = @IsShort,
            StartDate = @StartDate,
            EndDate = @EndDate,
            Name = @Name,
            Description = @Description,
            OwnerKey = @OwnerKey,
            IsAllDay = @IsAllDay,
            IsAnniversary = @IsAnniversary,
            IsHoliday = @IsHoliday,
            DefaultIsImportant = @DefaultIsImportant
    WHERE ScheduleKey = @ScheduleKey
";
			command.Parameters.Add(DbHandler.CreateParameter(command, "@IsShort", DbType.Boolean, (endDate - startDate).Days <= MaximumShortScheduleDays));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@StartDate", DbType.DateTime, startDate));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@EndDate", DbType.DateTime, endDate));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@Name", DbType.String, name));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@Description", DbType.String, (object)description ?? DBNull.Value));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@IsAllDay", DbType.Boolean, isAllDay));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@IsAnniversary", DbType.Boolean, isAnniversary));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@IsHoliday", DbType.Boolean, isHoliday));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, defaultIsImportant));
			command.Parameters.Add(DbHandler.CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
			return command.ExecuteNonQuery() > 0;
        }


        /// <summary>
        /// Deletes the listed schedules from CL2_Schedules only and returns the number of rows the
        /// database reports as removed. The keys are inlined into the IN list like
        /// GetSchedule(IList&lt;int&gt;).
        /// </summary>
        public int DeleteSchedule(IList<int> scheduleKeys)
        {
            var command = CreateCommand();

            command.CommandText = string.Format(@"
    DELETE FROM CL2_Schedules
        WHERE ScheduleKey IN ({0})
", DbHandler.ToInExpression(scheduleKeys));

            return command.ExecuteNonQuery();
        }


        /// <summary>
        /// Appends the JOIN and WHERE part for queries on CL2_ScheduleRepeats aliased r, adding
        /// each needed parameter to the command. Every condition is joined with AND after the
        /// ServerKey test, so each non-null filter part narrows the result.
        /// </summary>
        private void AppendGetScheduleRepeatGetScheduleRepeatCountWhere(IDbCommand command, StringBuilder sqlBuilder, ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null)
        {
            // The s alias is needed only by the owner test in the user security clause and by the
            // IsAllDay tests in the date clauses. Calendar and group security checks use
            // correlated subqueries on r alone.
            if ((securityFilter != null && securityFilter.UserKey != null) || filter.StartDate != null || filter.EndDate != null)
            {
                sqlBuilder.Append(@"
            INNER JOIN CL2_Schedules s ON s.ScheduleKey = r.ScheduleKey
");
            }
            
            sqlBuilder.Append(@"
        WHERE r.ServerKey = @ServerKey
");
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));
                
            // Calendar filter cases: included keys only keep repeats in those calendars, excluded
            // keys only drop repeats in those calendars, and both keep repeats that are in an
            // included calendar or in no excluded one. With both lists null nothing is added.
            if (filter.CalendarFilter != null)
            {
                if (filter.CalendarFilter.IncludedKeys != null && filter.CalendarFilter.ExcludedKeys == null)
                {
                    // Get schedule repeats of specified schedules
                    // Get schedule repeats that have any schedule-CL2_ScheduleCalendars
                    sqlBuilder.Append(string.Format(@"
            AND
			EXISTS
			(
                SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					WHERE ScheduleKey = r.ScheduleKey AND CalendarKey IN ({1})
			)
", base.ToTopExpression(1), DbHandler.ToInExpression(filter.CalendarFilter.IncludedKeys)));
                }

                if (filter.CalendarFilter.IncludedKeys != null && filter.CalendarFilter.ExcludedKeys != null)
                {
                    // Get schedule repeats of specified schedules
                    sqlBuilder.Append(string.Format(@"
            AND
            (
			    EXISTS
			    (
                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					    WHERE ScheduleKey = r.ScheduleKey AND CalendarKey IN ({1})
			    )
                OR
			    NOT EXISTS
			    (
                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					    WHERE ScheduleKey = r.ScheduleKey AND CalendarKey IN ({2})
			    )
            )
", base.ToTopExpression(1), DbHandler.ToInExpression(filter.CalendarFilter.IncludedKeys), DbHandler.ToInExpression(filter.CalendarFilter.ExcludedKeys)));
                }

                if (filter.CalendarFilter.IncludedKeys == null && filter.CalendarFilter.ExcludedKeys != null)
                {
                    // Get schedule repeats except specified schedules
                    sqlBuilder.Append(string.Format(@"
            AND
			NOT EXISTS
			(
                SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					WHERE ScheduleKey = r.ScheduleKey AND CalendarKey IN ({1})
			)
", base.ToTopExpression(1), DbHandler.ToInExpression(filter.CalendarFilter.ExcludedKeys)));
                }
            }

            // Apply security filter
            if (securityFilter != null)
            {
                // Get schedule repeats that can be readable
                if (securityFilter.CalendarKeys != null || securityFilter.GroupKeys != null || securityFilter.UserKey != null)
                {
                    // The always-false 1 <> 1 seed lets each optional clause below start with OR.
                    // The enclosing check makes sure at least one clause follows, so the group
                    // keeps a row when any access path matches.
                    sqlBuilder.Append(@"
            AND
            (
                1 <> 1
");
                    if (securityFilter.CalendarKeys != null)
                    {
                        // Get schedule repeats that their schdules have visible calendars to the user
                        sqlBuilder.Append(string.Format(@"
                OR
				EXISTS
				(
                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
						WHERE ScheduleKey = r.ScheduleKey AND CalendarKey IN ({1})
				)
", base.ToTopExpression(1), DbHandler.ToInExpression(securityFilter.CalendarKeys)));
                    }

                    if (securityFilter.GroupKeys != null)
                    {
                        // Get schedule repeats that their schdules have visible groups to the user
                        sqlBuilder.Append(string.Format(@"
                OR
				EXISTS
				(
                    SELECT {0} ScheduleKey FROM CL2_ScheduleSharedGroups
						WHERE ScheduleKey = r.ScheduleKey AND GroupKey IN ({1})
				)
", base.ToTopExpression(1), DbHandler.ToInExpression(securityFilter.GroupKeys)));
                    }

                    // A user sees repeats of schedules shared with them directly or owned by them.
                    // One parameter serves both tests.
                    if (securityFilter.UserKey != null)
                    {
                        // Get schedule repeats that their schdules have visible user to the user or proposer
                        sqlBuilder.Append(@"
                OR
				EXISTS
				(
					SELECT ScheduleKey FROM CL2_ScheduleSharedUsers
						WHERE ScheduleKey = r.ScheduleKey AND UserKey = @SecurityUserKey
			    )
                OR
                s.OwnerKey = @SecurityUserKey
");
                        command.Parameters.Add(DbHandler.CreateParameter(command, "@SecurityUserKey", DbType.Int32, securityFilter.UserKey.Value));
                    }

                    sqlBuilder.Append(@"
            )
");
                }
            }
            
            // Keeps repeats that start at or after the bound, or that start before it and are
            // infinite or end after it. Timed schedules are compared with the bound converted to
            // the server's local time, and all-day schedules with the bound's clock time with the
            // offset dropped.
            if (filter.StartDate != null)
            {
                sqlBuilder.Append(@"
            AND
            (
                (
                    s.IsAllDay = 0
                    AND
                    (
                        r.StartDate >= @StartLocalDate
                        OR
                        (r.StartDate < @StartLocalDate AND (r.IsInfinite = 1 OR r.EndDate > @StartLocalDate))
                    )
                )
                OR
                (
                    s.IsAllDay = 1
                    AND
                    (
                        r.StartDate >= @StartDate
                        OR
                        (r.StartDate < @StartDate AND (r.IsInfinite = 1 OR r.EndDate > @StartDate))
                    )
                )
            )
");
                // LocalDateTime converts the offset value into the local time zone of the process.
                // DateTime just strips the offset, keeping the wall-clock value the caller gave.
                command.Parameters.Add(DbHandler.CreateParameter(command, "@StartLocalDate", DbType.DateTime, filter.StartDate.Value.LocalDateTime));
                command.Parameters.Add(DbHandler.CreateParameter(command, "@StartDate", DbType.DateTime, filter.StartDate.Value.DateTime));
            }

            // Limits repeats to those starting before the end bound plus two days, then requires
            // each repeat either to be finite and end before the bound or to start before it and
            // run up to or past it. Timed and all-day schedules use local and wall-clock bounds as
            // in the start filter.
            if (filter.EndDate != null)
            {
                sqlBuilder.Append(@"
            AND
            (
                r.StartDate < @MinStartDate
            )
            AND
            (
                (
                    s.IsAllDay = 0
                    AND
                    (
                        (r.IsInfinite = 0 AND r.EndDate < @EndLocalDate)
                        OR
                        (r.StartDate < @EndLocalDate AND (r.IsInfinite = 1 OR r.EndDate >= @EndLocalDate))
                    )
                )
                OR
                (
                    s.IsAllDay = 1
                    AND
                    (
                        (r.IsInfinite = 0 AND r.EndDate < @EndDate)
                        OR
                        (r.StartDate < @EndDate AND (r.IsInfinite = 1 OR r.EndDate >= @EndDate))
                    )
                )
            )
");
                // Example: an end bound at 00:00 on some day gives MinStartDate at 00:00 two days
                // later, so a repeat starting one day after the bound still passes the first test.
                command.Parameters.Add(DbHandler.CreateParameter(command, "@MinStartDate", DbType.DateTime, filter.EndDate.Value.DateTime.AddDays(2)));
                command.Parameters.Add(DbHandler.CreateParameter(command, "@EndLocalDate", DbType.DateTime, filter.EndDate.Value.LocalDateTime));
                command.Parameters.Add(DbHandler.CreateParameter(command, "@EndDate", DbType.DateTime, filter.EndDate.Value.DateTime));
            }

            // A null IsInfinite filter matches both finite and infinite repeats.
            if (filter.IsInfinite != null)
            {
                sqlBuilder.Append(@"
            AND r.IsInfinite = @IsInfinite
");
                command.Parameters.Add(DbHandler.CreateParameter(command, "@IsInfinite", DbType.Boolean, filter.IsInfinite.Value));
            }
        }


        /// <summary>
        /// Counts non-null r.ScheduleKey values over the same JOIN and WHERE that the repeat read
        /// uses, so the count matches the rows that read returns before paging.
        /// </summary>
        public int GetScheduleRepeatCount(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null)
        {
            var command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT COUNT(r.ScheduleKey)
        FROM CL2_ScheduleRepeats r
");

            AppendGetScheduleRepeatGetScheduleRepeatCountWhere(command, sqlBuilder, filter, securityFilter);
            
            command.CommandText = sqlBuilder.ToString();
            return Convert.ToInt32(command.ExecuteScalar());
        }


        /// <summary>
        /// Reads repeat rows in the column order of the SELECT in
        /// GetScheduleRepeatForSqlServer2000. It first skips index rows with SkipRecord and then
        /// keeps at most count rows. Null index or count means no skip or no limit.
        /// </summary>
        private IList<RawScheduleRepeat> ReadCommandOfGetScheduleRepeat(IDbCommand command, int? index = null, int? count = null)
        {
            var result = new List<RawScheduleRepeat>();

            using (IDataReader reader = command.ExecuteReader())
            {
                if (index != null)
                {
                    // Skip first index record
                    DbHandler.SkipRecord(reader, index.Value);
                }
                
                int loadedCount = 0;
                while (reader.Read())
                {
                    loadedCount++;
                    // loadedCount is counted before the test, so with count 3 the fourth row stops the
                    // loop and exactly three rows are kept.
                    if (count != null && loadedCount > count)
                    {
                        break;
                    }
                    
                    result.Add(new RawScheduleRepeat(true)
                    {
                        StartDate = new DateTimeOffset(reader.GetDateTime(0)),
                        EndDate = reader.GetBoolean(1) ? (DateTimeOffset?)null : new DateTimeOffset(reader.GetDateTime(2)),
                        ScheduleKey = reader.GetInt32(3),
                        IntervalType = RepeatIntervalTypeHelper.ConvertFrom(reader.GetString(4)).Value,
                        IntervalSubtype = RepeatIntervalSubtypeHelper.ConvertFrom((reader.IsDBNull(5)) ? null : reader.GetString(5)),
                        IntervalDayOfWeeks = (reader.IsDBNull(6)) ? null : reader.GetString(6),
                        Interval = reader.GetInt32(7)
                    });
                }
            }

            return result;
        }


        /// <summary>
        /// Paging for SQL Server 2000 without ROW_NUMBER: TOP limits the result to index + count
        /// rows, and the reader then skips the first index rows. Example: index 20, count 10 gives
        /// TOP 30, skips 20 and returns rows 21 to 30. With no range, TOP is left out and every row
        /// is returned.
        /// </summary>
        protected IList<RawScheduleRepeat> GetScheduleRepeatForSqlServer2000(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleRepeatSortTarget> sort = null)
        {
            var command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendFormat(@"
    SELECT {0} r.StartDate, r.IsInfinite, r.EndDate, r.ScheduleKey, r.IntervalType, r.IntervalSubtype, r.IntervalDayOfWeeks, r.Interval
        FROM CL2_ScheduleRepeats r
", range != null ? base.ToTopExpression(range.Index + range.Count) : "");

            // The WHERE text and its parameters go in before ORDER BY, so the clauses appear in
            // valid SQL order.
            AppendGetScheduleRepeatGetScheduleRepeatCountWhere(command, sqlBuilder, filter, securityFilter);
            
            sqlBuilder.Append(@"
    ORDER BY
");
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case ScheduleRepeatSortTarget.Key:
                        sqlBuilder.Append("r.ScheduleKey ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        break;

                    case ScheduleRepeatSortTarget.StartDate:
                        sqlBuilder.Append("r.StartDate ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;

                    case ScheduleRepeatSortTarget.EndDate:
                        // EndDate ordering first groups by IsInfinite in the same direction, then
                        // sorts by EndDate, which is only meaningful for finite repeats.
                        sqlBuilder.Append("r.IsInfinite ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.EndDate ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;

                    case ScheduleRepeatSortTarget.IsInfinite:
                        sqlBuilder.Append("r.IsInfinite ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;

                    case ScheduleRepeatSortTarget.IntervalType:
                        sqlBuilder.Append("r.IntervalType ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;

                    default:
                        throw new InvalidOperationException("Unknown ScheduleRepeatSortTarget");
                }
            }
            else
            {
                // Default order when no sort is given: server, then start, then infinite flag, end
                // and key.
                sqlBuilder.Append(@"r.ServerKey, r.StartDate, r.IsInfinite, r.EndDate, r.ScheduleKey");
            }

            command.CommandText = sqlBuilder.ToString();
            // The reader applies the skip and count itself, on top of the TOP limit above.
            return ReadCommandOfGetScheduleRepeat(command, range == null ? (int?)null : range.Index, range == null ? (int?)null : range.Count);
        }
    }
}
