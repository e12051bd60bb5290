/*
 * Reads, counts and inserts rows of CL2_ScheduleRepeats, building the SQL text by hand for several
 * database dialects. One private builder adds the optional join to CL2_Schedules and the calendar,
 * access, date-window and IsInfinite clauses to a command, so the count query and every list query
 * filter the same rows. The three list methods differ mainly in paging: a TOP limit with rows
 * skipped while reading, a ROW_NUMBER query handed to a paging helper, or a paging clause appended
 * after ORDER BY. All list queries select the same eight columns in the same order, which one
 * reader turns into RawScheduleRepeat objects. Inserting a repeat with no end date stores
 * IsInfinite = true and copies the start date into EndDate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Linq;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarCommonApi.Data;

using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class SqlCeCoolendarDbHandler : SqlCeDbHandler, ICoolendarDbHandler
    {
        
        /// <summary>
        /// Shared WHERE builder for the count and list queries. The builder must end right after
        /// "FROM CL2_ScheduleRepeats r", because a JOIN may be appended before WHERE. Parameters
        /// are added to the command under fixed names, so it must run at most once per command.
        /// </summary>
        private void AppendGetScheduleRepeatGetScheduleRepeatCountWhere(IDbCommand command, StringBuilder sqlBuilder, ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null)
        {
            // The schedule table is joined only when a later clause reads from alias s: the owner
            // check needs it for a security user key, and the date clauses need it for s.IsAllDay.
            // A security filter with only calendar or group keys runs without the join.
            if (securityFilter != null && securityFilter.UserKey != null || filter.StartDate != null || filter.EndDate != null)
            {
                sqlBuilder.Append(@"
            INNER JOIN CL2_Schedules s ON s.ScheduleKey = r.ScheduleKey
");
            }

            // Starting with an always-true condition lets every optional clause below begin with
            // AND, whichever of them apply.
            sqlBuilder.Append(@"
        WHERE 1 = 1
");

            // Of the three calendar cases, at most one matches; when both key lists are null, no
            // calendar clause is added.
            if (filter.CalendarFilter != null)
            {
                if (filter.CalendarFilter.IncludedKeys != null && filter.CalendarFilter.ExcludedKeys == null)
                {
                    sqlBuilder.Append(
                        string.Format(@"
            AND
			EXISTS
			(
                SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					WHERE ScheduleKey = r.ScheduleKey AND CalendarKey IN ({1})
			)
", ToTopExpression(1), ToInExpression(filter.CalendarFilter.IncludedKeys)));
                }

                // With both lists set, a row passes if it is linked to any included calendar, or
                // if it is linked to none of the excluded ones.
                if (filter.CalendarFilter.IncludedKeys != null && filter.CalendarFilter.ExcludedKeys != null)
                {
                    sqlBuilder.Append(
                        string.Format(@"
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
", ToTopExpression(1), ToInExpression(filter.CalendarFilter.IncludedKeys), ToInExpression(filter.CalendarFilter.ExcludedKeys)));
                }

                // Only excluded keys: a row passes unless it is linked to one of them, so rows
                // with no calendar link at all also pass.
                if (filter.CalendarFilter.IncludedKeys == null && filter.CalendarFilter.ExcludedKeys != null)
                {
                    sqlBuilder.Append(
                        string.Format(@"
            AND
			NOT EXISTS
			(
                SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					WHERE ScheduleKey = r.ScheduleKey AND CalendarKey IN ({1})
			)
", ToTopExpression(1), ToInExpression(filter.CalendarFilter.ExcludedKeys)));
                }
            }

            // The access clause is a disjunction: a row passes if any granted route matches. A
            // security filter whose three members are all null adds nothing and leaves every row
            // visible.
            if (securityFilter != null)
            {
                if (securityFilter.CalendarKeys != null ||
                    securityFilter.GroupKeys != null ||
                    securityFilter.UserKey != null)
                {
                    // "1 <> 1" is always false, so every granted route can be appended as "OR ..."
                    // without special-casing the first one. The guard above ensures at least one
                    // OR follows.
                    sqlBuilder.Append(@"
            AND
            (
                1 <> 1
");
                    if (securityFilter.CalendarKeys != null)
                    {
                        sqlBuilder.Append(
                            string.Format(@"
                OR
				EXISTS
				(
                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
						WHERE ScheduleKey = r.ScheduleKey AND CalendarKey IN ({1})
				)
", ToTopExpression(1), ToInExpression(securityFilter.CalendarKeys)));
                    }

                    if (securityFilter.GroupKeys != null)
                    {
                        sqlBuilder.Append(
                            string.Format(@"
                OR
				EXISTS
				(
                    SELECT {0} ScheduleKey FROM CL2_ScheduleSharedGroups
						WHERE ScheduleKey = r.ScheduleKey AND GroupKey IN ({1})
				)
", ToTopExpression(1), ToInExpression(securityFilter.GroupKeys)));
                    }

                    // A user sees repeats of schedules shared with them directly or owned by them;
                    // the owner test uses the joined schedule row.
                    if (securityFilter.UserKey != null)
                    {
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
                        // The parameter is added once even though the SQL text refers to it twice.
                        command.Parameters.Add(CreateParameter(command, "@SecurityUserKey", DbType.Int32, securityFilter.UserKey.Value));
                    }

                    sqlBuilder.Append(@"
            )
");
                }
            }

            // Keeps repeats still running at the window start: those starting at or after it, or
            // starting before it and either infinite or ending after it. Timed schedules compare
            // against the start converted to the machine's local clock, while all-day schedules
            // compare against the clock time as given, ignoring its offset.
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
                // Example: a start of 09:00 at offset +09:00 on a machine set to UTC gives
                // @StartLocalDate 00:00 and @StartDate 09:00.
                command.Parameters.Add(CreateParameter(command, "@StartLocalDate", DbType.DateTime, filter.StartDate.Value.LocalDateTime));
                command.Parameters.Add(CreateParameter(command, "@StartDate", DbType.DateTime, filter.StartDate.Value.DateTime));
            }

            // Upper bound of the window. The first clause rejects repeats that begin too late. The
            // second keeps finite repeats that end before the window end, and repeats that begin
            // before it and either never end or end at or after it. Combined with the start
            // clause, this selects repeats overlapping the window.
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
                // The start bound is the end's own clock time plus two days, e.g. an end at 10:00
                // allows repeats starting up to 10:00 two days later.
                command.Parameters.Add(CreateParameter(command, "@MinStartDate", DbType.DateTime, filter.EndDate.Value.DateTime.AddDays(2)));        // maxRepeatingDays
                command.Parameters.Add(CreateParameter(command, "@EndLocalDate", DbType.DateTime, filter.EndDate.Value.LocalDateTime));
                command.Parameters.Add(CreateParameter(command, "@EndDate", DbType.DateTime, filter.EndDate.Value.DateTime));
            }

            // An optional exact match on the flag; null means both finite and infinite repeats are
            // returned.
            if (filter.IsInfinite != null)
            {
                sqlBuilder.Append(@"
            AND r.IsInfinite = @IsInfinite
");
                command.Parameters.Add(CreateParameter(command, "@IsInfinite", DbType.Boolean, filter.IsInfinite.Value));
            }
        }


        /// <summary>
        /// Counts the same rows the list methods would return for these filters, ignoring paging
        /// and sort.
        /// </summary>
        public int GetScheduleRepeatCount(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append(@"
    SELECT COUNT(r.ScheduleKey)
        FROM CL2_ScheduleRepeats r
");
            // The filter builder also adds this command's parameters, so it must run on the same
            // command that is executed.
            AppendGetScheduleRepeatGetScheduleRepeatCountWhere(command, sqlBuilder, filter, securityFilter);

            command.CommandText = sqlBuilder.ToString();

            // ExecuteScalar returns the single COUNT value, which is converted to int.
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Maps rows by column position, so every query passed here must select StartDate,
        /// IsInfinite, EndDate, ScheduleKey, IntervalType, IntervalSubtype, IntervalDayOfWeeks,
        /// Interval in that order; extra trailing columns are ignored. With index set, that many
        /// rows are skipped first; with count set, at most count rows are kept.
        /// </summary>
        private IList<RawScheduleRepeat> ReadCommandOfGetScheduleRepeat(IDbCommand command, int? index = null, int? count = null)
        {
            var results = new List<RawScheduleRepeat>();
            using (var reader = command.ExecuteReader())
            {
                if (index != null)
                {
                    DbHandler.SkipRecord(reader, index.Value);
                }

                int i = 0;
                while (reader.Read() == true)
                {
                    // The counter is raised before the test, so with count = 3 the fourth row read
                    // ends the loop, and count = 0 returns an empty list.
                    i++;
                    if (count != null && i > count)
                    {
                        break;
                    }
                    // EndDate is read only when IsInfinite is false; for infinite rows the stored
                    // EndDate is ignored. The IntervalType conversion result is unwrapped with
                    // .Value, while a null subtype or day-of-week string is passed through as
                    // null.
                    results.Add(new RawScheduleRepeat(true)
                    {
                        StartDate = new System.DateTimeOffset(reader.GetDateTime(0)),
                        EndDate = reader.GetBoolean(1) == false ? new System.DateTimeOffset(reader.GetDateTime(2)) : (System.DateTimeOffset?)null,
                        ScheduleKey = reader.GetInt32(3),
                        IntervalType = RepeatIntervalTypeHelper.ConvertFrom(reader.GetString(4)).Value,
                        IntervalSubtype = RepeatIntervalSubtypeHelper.ConvertFrom(reader.IsDBNull(5) == true ? null : reader.GetString(5)),
                        IntervalDayOfWeeks = reader.IsDBNull(6) == true ? null : reader.GetString(6),
                        Interval = reader.GetInt32(7),
                    });
                }
            }

            return results;
        }

        /// <summary>
        /// Pages by asking the database for the first Index + Count rows and then skipping Index of
        /// them while reading. Example: Index 20, Count 10 gives a limit of 30, skips 20 and
        /// returns the next 10. Without a range, there is no limit and every matching row is
        /// returned.
        /// </summary>
        protected IList<RawScheduleRepeat> GetScheduleRepeatForSqlServer2000NSqlCe3p5(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Sort<ScheduleRepeatSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();

            // 데이터 페이지닝.
            sqlBuilder.AppendFormat(@"
    SELECT {0} r.StartDate, r.IsInfinite, r.EndDate, r.ScheduleKey, r.IntervalType, r.IntervalSubtype, r.IntervalDayOfWeeks, r.Interval
        FROM CL2_ScheduleRepeats r
", range == null ? "" : ToTopExpression(range.Index + range.Count));

            AppendGetScheduleRepeatGetScheduleRepeatCountWhere(command, sqlBuilder, filter, securityFilter);

            // ORDER BY follows the WHERE clause, so the limit above applies to rows already
            // sorted.
            sqlBuilder.Append(@"
    ORDER BY
");
            if (sort != null)
            {
                // Every target except Key adds ScheduleKey DESC as a tie-breaker, so rows with
                // equal sort values keep a fixed order across pages. An unknown target throws
                // before any SQL runs.
                switch (sort.Target)
                {
                    case ScheduleRepeatSortTarget.Key:
                    {
                        sqlBuilder.Append("r.ScheduleKey ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    }
                    case ScheduleRepeatSortTarget.StartDate:
                    {
                        sqlBuilder.Append("r.StartDate ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    // EndDate sorting orders by IsInfinite first. Infinite rows store their start
                    // date in EndDate, so sorting on EndDate alone would mix them in among finite
                    // rows.
                    case ScheduleRepeatSortTarget.EndDate:
                    {
                        sqlBuilder.Append("r.IsInfinite ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.EndDate ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    case ScheduleRepeatSortTarget.IsInfinite:
                    {
                        sqlBuilder.Append("r.IsInfinite ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    case ScheduleRepeatSortTarget.IntervalType:
                    {
                        sqlBuilder.Append("r.IntervalType ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    default:
                    {
                        throw new InvalidOperationException("Unknown ScheduleRepeatSortTarget");
                    }
                }
            }
            else
            {
                // The default order is start date, then the infinite flag, end date and key, all
                // ascending.
                sqlBuilder.Append("r.StartDate, r.IsInfinite, r.EndDate, r.ScheduleKey");
            }
    
            command.CommandText = sqlBuilder.ToString();


            // Index and count are passed through so that the skipping and limiting happen in the
            // reader.
            return ReadCommandOfGetScheduleRepeat(command, range?.Index, range?.Count);
        }

        /// <summary>
        /// Numbers the filtered rows with ROW_NUMBER, using the same orderings as the other list
        /// methods. Paging is left to CreatePagingQueryForSqlServer2005, so the reader is called
        /// without index or count.
        /// </summary>
        protected IList<RawScheduleRepeat> GetScheduleRepeatForSqlServer2005(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Sort<ScheduleRepeatSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append(@"
    SELECT r.StartDate, r.IsInfinite, r.EndDate, r.ScheduleKey, r.IntervalType, r.IntervalSubtype, r.IntervalDayOfWeeks, r.Interval,
        ROW_NUMBER() OVER
        (
            ORDER BY
");
            // This switch produces the same orderings as the other two list methods; a change to
            // one must be repeated in all three.
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case ScheduleRepeatSortTarget.Key:
                    {
                        sqlBuilder.Append("r.ScheduleKey ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    }
                    case ScheduleRepeatSortTarget.StartDate:
                    {
                        sqlBuilder.Append("r.StartDate ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    case ScheduleRepeatSortTarget.EndDate:
                    {
                        sqlBuilder.Append("r.IsInfinite ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.EndDate ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    case ScheduleRepeatSortTarget.IsInfinite:
                    {
                        sqlBuilder.Append("r.IsInfinite ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    case ScheduleRepeatSortTarget.IntervalType:
                    {
                        sqlBuilder.Append("r.IntervalType ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    default:
                    {
                        throw new InvalidOperationException("Unknown ScheduleRepeatSortTarget");
                    }
                }
            }
            else
            {
                sqlBuilder.Append("r.StartDate, r.IsInfinite, r.EndDate, r.ScheduleKey");
            }

            // RowNum is a ninth column; the reader maps only the first eight.
            sqlBuilder.Append(@"
        ) RowNum
     FROM CL2_ScheduleRepeats r
");
            AppendGetScheduleRepeatGetScheduleRepeatCountWhere(command, sqlBuilder, filter, securityFilter);


            command.CommandText = sqlBuilder.ToString();
            // Without a range, the rows are simply sorted by RowNum. With a range, the finished
            // text and the command go to the paging helper, and its result replaces the command
            // text.
            command.CommandText = range == null ? command.CommandText + " ORDER BY RowNum" : CreatePagingQueryForSqlServer2005(command, command.CommandText, range);

            return ReadCommandOfGetScheduleRepeat(command);
        }

        /// <summary>
        /// Builds filter and ORDER BY as usual, then lets AppendPagingQueryForSqlCe4 append its
        /// paging text after the ORDER BY. Because that helper receives the command, the paging
        /// must be appended before the text is copied into CommandText.
        /// </summary>
        protected IList<RawScheduleRepeat> GetScheduleRepeatForSqlCe4(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Sort<ScheduleRepeatSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT r.StartDate, r.IsInfinite, r.EndDate, r.ScheduleKey, r.IntervalType, r.IntervalSubtype, r.IntervalDayOfWeeks, r.Interval
        FROM CL2_ScheduleRepeats r
");
            AppendGetScheduleRepeatGetScheduleRepeatCountWhere(command, sqlBuilder, filter, securityFilter);

            sqlBuilder.Append(@"
    ORDER BY
");
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case ScheduleRepeatSortTarget.Key:
                    {
                        sqlBuilder.Append("r.ScheduleKey ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    }
                    case ScheduleRepeatSortTarget.StartDate:
                    {
                        sqlBuilder.Append("r.StartDate ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    case ScheduleRepeatSortTarget.EndDate:
                    {
                        sqlBuilder.Append("r.IsInfinite ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.EndDate ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    case ScheduleRepeatSortTarget.IsInfinite:
                    {
                        sqlBuilder.Append("r.IsInfinite ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    case ScheduleRepeatSortTarget.IntervalType:
                    {
                        sqlBuilder.Append("r.IntervalType ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", r.ScheduleKey DESC ");
                        break;
                    }
                    default:
                    {
                        throw new InvalidOperationException("Unknown ScheduleRepeatSortTarget");
                    }
                }
            }
            else
            {
                sqlBuilder.Append("r.StartDate, r.IsInfinite, r.EndDate, r.ScheduleKey");
            }

            // Called even when range is null; what the helper appends in that case depends on the
            // helper.
            AppendPagingQueryForSqlCe4(command, sqlBuilder, range);

            command.CommandText = sqlBuilder.ToString();

            // No index or count is passed, so the reader returns every row the query yields.
            return ReadCommandOfGetScheduleRepeat(command);
        }

        /// <summary>
        /// Fetches the repeats of the given schedules with no ordering, paging, security or
        /// calendar filter. The column list matches the reader's positional mapping.
        /// </summary>
        public IList<RawScheduleRepeat> GetScheduleRepeat(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT StartDate, IsInfinite, EndDate, ScheduleKey, IntervalType, IntervalSubtype, IntervalDayOfWeeks, Interval
        FROM CL2_ScheduleRepeats
    WHERE
        ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return ReadCommandOfGetScheduleRepeat(command);
        }

        /// <summary>
        /// Inserts one repeat row. A null endDate marks the repeat as infinite, and the enum values
        /// are stored as strings through the helper converters.
        /// </summary>
        public void AddScheduleRepeat(int scheduleKey, DateTime startDate, DateTime? endDate, RepeatIntervalType intervalType, RepeatIntervalSubtype? intervalSubtype, string intervalDayOfWeeks, int interval)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ScheduleRepeats
                (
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

            command.Parameters.Add(CreateParameter(command, "@StartDate", DbType.DateTime, startDate));
            // IsInfinite is derived rather than passed in, so it always agrees with whether
            // endDate was supplied.
            command.Parameters.Add(CreateParameter(command, "@IsInfinite", DbType.Boolean, endDate == null));
            // For infinite repeats the start date fills EndDate, which is why EndDate sorting
            // orders by IsInfinite first and why the reader ignores EndDate when IsInfinite is
            // set.
            command.Parameters.Add(CreateParameter(command, "@EndDate", DbType.DateTime, endDate ?? startDate));      // 5.1 버전에서는 IsInfinite모드에서는 EndDate가 자동으로 초기화 됨. 그 모드를 재현해서 EndDate에 StartDate넣어줌.
            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(CreateParameter(command, "@IntervalType", DbType.String, RepeatIntervalTypeHelper.ConvertToString(intervalType)));
            // A null subtype, or a converter result of null, is stored as DBNull, which the reader
            // turns back into a null subtype.
            command.Parameters.Add(CreateParameter(command, "@IntervalSubtype", DbType.String, (object)RepeatIntervalSubtypeHelper.ConvertToString(intervalSubtype) ?? DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@IntervalDayOfWeeks", DbType.String, (object)intervalDayOfWeeks ?? DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@Interval", DbType.Int32, interval));

            // The statement runs on the command from CreateCommand; no result is checked.
            command.ExecuteNonQuery();
        }
    }
}
