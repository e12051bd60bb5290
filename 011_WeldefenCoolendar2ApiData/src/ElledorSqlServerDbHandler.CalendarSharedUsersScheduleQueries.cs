/*
 * Reads and writes rows of CL2_CalendarSharedUsers and CL2_Schedules for this partial database
 * handler. Each public method gets a command from base.CreateCommand, sets its SQL text and
 * parameters, runs it, and maps rows through a private reader method whose column ordinals match
 * that query's SELECT list. Schedule counting and listing share one WHERE builder that appends
 * clauses and adds the matching parameters to the command in the same step, so text and parameters
 * must be built on the command that is executed. Listing runs either one ordered, optionally
 * TOP-limited query, or, with no sort and no range, two queries split on IsShort whose results are
 * joined.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// ElledorSqlServerDbHandler abstract class.
    /// Subclass of Weldefen.CoolendarCommonApi.Data.SqlServerDbHandler class.
    /// Implements ICommunityDbHandler interface.
    /// </summary>
    public abstract partial class ElledorSqlServerDbHandler : Weldefen.CoolendarCommonApi.Data.SqlServerDbHandler, ICommunityDbHandler
    {
        /// <summary>
        /// Maps rows by ordinal: 0 is the calendar key, 1 the user key and 2 the authority code, so
        /// any query fed to this method must keep that column order. The reader is disposed on
        /// return or exception, and the list is empty when no rows match.
        /// </summary>
        private IList<RawCalendarSharedUser> ReadCommandOfGetCalendarSharedUser(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                List<RawCalendarSharedUser> calendarSharedUsers = new List<RawCalendarSharedUser>();

                while (reader.Read())
                {
                    // ConvertFrom yields a nullable value, and .Value throws
                    // InvalidOperationException when it has none, which ends the whole read with
                    // no partial list returned.
                    calendarSharedUsers.Add(new RawCalendarSharedUser(true)
                    {
                        CalendarKey = reader.GetInt32(0), 
                        UserKey = reader.GetInt32(1), 
                        Authority = CalendarAuthorityHelper.ConvertFrom(reader.GetString(2)).Value
                    });
                }

                return calendarSharedUsers;
            }
        }

        /// <summary>
        /// GetCalendarSharedUser method.
        /// Used by GetCommunity method.
        /// </summary>
        /// <param name="calendarKeys"></param>
        /// <returns>Return IList of RawCalendarSharedUser.</returns>
        public IList<RawCalendarSharedUser> GetCalendarSharedUser(IList<int> calendarKeys)
        {
            // The calendar keys are written into the SQL text by ToInExpression rather than bound
            // as parameters, so this command carries no parameters. With no ORDER BY, rows come
            // back in whatever order the database chooses.
            IDbCommand command = base.CreateCommand();

            command.CommandText = string.Format(@"
    SELECT CalendarKey, UserKey, Authority
        FROM CL2_CalendarSharedUsers
    WHERE CalendarKey IN ({0})
", DbHandler.ToInExpression(calendarKeys));

            return this.ReadCommandOfGetCalendarSharedUser(command);
        }

        /// <summary>
        /// Add calendar/user relation.
        /// </summary>
        /// <param name="calendarKey"></param>
        /// <param name="userKey"></param>
        /// <param name="authority"></param>
        public void AddCalendarSharedUser(int calendarKey, int userKey, CalendarAuthority authority)
        {
            // Inserts one relation row and returns nothing.
            IDbCommand command = base.CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_CalendarSharedUsers(CalendarKey, UserKey, Authority)
        VALUES(@CalendarKey, @UserKey, @Authority)
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            // Authority is stored as the character from ConvertToChar and read back through
            // CalendarAuthorityHelper.ConvertFrom, so those two conversions must stay consistent
            // with each other.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Authority", DbType.String,
                CalendarAuthorityHelper.ConvertToChar(authority)));

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Edit calendar/user relation.
        /// </summary>
        /// <param name="calendarKey"></param>
        /// <param name="userKey"></param>
        /// <param name="authority"></param>
        /// <returns></returns>
        public bool EditCalendarSharedUser(int calendarKey, int userKey, CalendarAuthority authority)
        {
            IDbCommand command = base.CreateCommand();

            command.CommandText = @"
    UPDATE CL2_CalendarSharedUsers
        SET Authority = @Authority
    WHERE CalendarKey = @CalendarKey
        AND UserKey = @UserKey
";
            // Parameters are matched by name, so the order they are added in does not need to
            // follow their order in the SQL text.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Authority", DbType.String,
                CalendarAuthorityHelper.ConvertToChar(authority)));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@UserKey", DbType.Int32, userKey));

            // True when at least one row matched the calendar/user pair; false means the relation
            // does not exist, and no row is created in that case.
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Delete calendar/user relation.
        /// </summary>
        /// <param name="calendarKeys"></param>
        /// <param name="userKeys"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Unknown is TODO")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes", MessageId = "command",
            Justification = "Reviewed.")]
        public int DeleteCalendarSharedUser(IList<int> calendarKeys, IList<int> userKeys)
        {
            IDbCommand command = base.CreateCommand();

            StringBuilder commandTextBuilder = new StringBuilder();

            // WHERE 1 <> 1 is always false, which lets every pair be appended with a leading OR;
            // with an empty calendarKeys list the statement matches nothing and 0 is returned.
            commandTextBuilder.Append(@"
    DELETE FROM CL2_CalendarSharedUsers
        WHERE 1 <> 1
");

            // The lists are paired by index: calendarKeys [3, 5] with userKeys [7, 9] yields OR
            // (CalendarKey = 3 AND UserKey = 7) OR (CalendarKey = 5 AND UserKey = 9). userKeys
            // must hold at least as many items as calendarKeys, and any extra user keys are
            // ignored.
            for (int index = 0; index < calendarKeys.Count; index++)
            {
                commandTextBuilder.AppendFormat(@"
        OR
        (CalendarKey = {0} AND UserKey = {1})
",
                    calendarKeys[index],
                    userKeys[index]);
            }


            command.CommandText = commandTextBuilder.ToString();

            // Returns the number of rows deleted, which is lower than the number of pairs when
            // some pairs had no row.
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Delete calendar/user relation.
        /// </summary>
        /// <param name="calendarKeys"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Unknown is TODO")]
        [SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes", MessageId = "command",
            Justification = "Reviewed.")]
        public int DeleteCalendarSharedUser(IList<int> calendarKeys)
        {
            IDbCommand command = base.CreateCommand();

            // Removes every shared-user row of the given calendars, whatever the user.
            command.CommandText = string.Format(@"
    DELETE FROM CL2_CalendarSharedUsers
        WHERE CalendarKey IN ({0})
", DbHandler.ToInExpression(calendarKeys));

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Appends the WHERE clause and adds each parameter it uses to command. isShort null adds
        /// no IsShort condition, true keeps only short schedules with an extra start bound, and
        /// false keeps only the rest. Called once per query; calling it twice on one command adds
        /// duplicate parameter names.
        /// </summary>
        private void AppendGetScheduleGetScheduleCountWhere(IDbCommand command, StringBuilder sqlBuilder,
            bool? isShort, ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null)
        {
            sqlBuilder.Append(@"
        WHERE s.ServerKey = @ServerKey
");
            // The server condition is always emitted first, so each query is limited to
            // this.ServerKey and every later clause can begin with AND.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ServerKey", DbType.Int32, this.ServerKey));

            if (filter.CalendarFilter != null)
            {
                // Exactly one of the three calendar branches applies when at least one key list is
                // set; with both lists null the calendar filter adds nothing.
                if (filter.CalendarFilter.IncludedKeys != null && filter.CalendarFilter.ExcludedKeys == null)
                {
                    // ToTopExpression(1) limits the subquery to one row, which is all that EXISTS
                    // needs.
                    sqlBuilder.Append(string.Format(@"
            AND
			EXISTS
			(
                SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					WHERE ScheduleKey = s.ScheduleKey AND CalendarKey IN ({1})
			)
",
                        this.ToTopExpression(1), DbHandler.ToInExpression(filter.CalendarFilter.IncludedKeys)));
                }

                // With both lists set, a schedule passes if it is in an included calendar or in
                // none of the excluded ones. With included {1} and excluded {2}, a schedule in
                // calendars 1 and 2 passes, one only in 2 fails, and one only in 3 passes.
                if (filter.CalendarFilter.IncludedKeys != null && filter.CalendarFilter.ExcludedKeys != null)
                {
                    sqlBuilder.Append(string.Format(@"
            AND
            (
			    EXISTS
			    (
                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					    WHERE ScheduleKey = s.ScheduleKey AND CalendarKey IN ({1})
			    )
                OR
			    NOT EXISTS
			    (
                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					    WHERE ScheduleKey = s.ScheduleKey AND CalendarKey IN ({2})
			    )
            )
",
                        this.ToTopExpression(1), DbHandler.ToInExpression(filter.CalendarFilter.IncludedKeys),
                        DbHandler.ToInExpression(filter.CalendarFilter.ExcludedKeys)));
                }

                if (filter.CalendarFilter.IncludedKeys == null && filter.CalendarFilter.ExcludedKeys != null)
                {
                    sqlBuilder.Append(string.Format(@"
            AND
			NOT EXISTS
			(
                SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					WHERE ScheduleKey = s.ScheduleKey AND CalendarKey IN ({1})
			)
",
                        this.ToTopExpression(1), DbHandler.ToInExpression(filter.CalendarFilter.ExcludedKeys)));
                }
            }

            // Short schedules get a lower bound on StartDate so the database can skip rows that
            // start far before the window yet could still overlap it.
            if (isShort.HasValue && isShort.Value)
            {
                sqlBuilder.Append(@"
            AND
            s.IsShort = 1
");
                if (filter.StartDate.HasValue)
                {
                    sqlBuilder.Append(@"
            AND
            s.StartDate > @MinStartDate
");
                    // The bound is the filter start in local time moved back by
                    // MaximumShortScheduleDays plus one day; with a limit of 7 and a start on day
                    // 10, rows must start after day 2.
                    command.Parameters.Add(DbHandler.CreateParameter(command, "@MinStartDate", DbType.DateTime,
                        filter.StartDate.Value.LocalDateTime.AddDays(-MaximumShortScheduleDays - 1)));
                }
            }

            if (isShort.HasValue && !isShort.Value)
            {
                sqlBuilder.Append(@"
            AND
            s.IsShort = 0
");
            }

            if (securityFilter != null)
            {
                // The block is emitted only when at least one of the three security keys is set; a
                // security filter with all three null restricts nothing.
                if (securityFilter.CalendarKeys != null || securityFilter.GroupKeys != null ||
                    securityFilter.UserKey != null)
                {
                    // The false seed 1 <> 1 lets each present condition join with OR, so a
                    // schedule is visible if any one of them holds.
                    sqlBuilder.Append(@"
            AND
            (
                1 <> 1
");

                    if (securityFilter.CalendarKeys != null)
                    {
                        // Visible through membership in one of the allowed calendars.
                        sqlBuilder.Append(string.Format(@"
                OR
				EXISTS
				(
                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
						WHERE ScheduleKey = s.ScheduleKey AND CalendarKey IN ({1})
				)
",
                            this.ToTopExpression(1), DbHandler.ToInExpression(securityFilter.CalendarKeys)));
                    }

                    if (securityFilter.GroupKeys != null)
                    {
                        // Visible through sharing with one of the allowed groups.
                        sqlBuilder.Append(string.Format(@"
                OR
				EXISTS
				(
                    SELECT {0} ScheduleKey FROM CL2_ScheduleSharedGroups
						WHERE ScheduleKey = s.ScheduleKey AND GroupKey IN ({1})
				)
",
                            this.ToTopExpression(1), DbHandler.ToInExpression(securityFilter.GroupKeys)));
                    }

                    if (securityFilter.UserKey != null)
                    {
                        // Visible to the user either through a direct share or as owner;
                        // @SecurityUserKey appears twice in the text but is one named parameter,
                        // added once.
                        sqlBuilder.Append(@"
                OR
				EXISTS
				(
					SELECT ScheduleKey FROM CL2_ScheduleSharedUsers
						WHERE ScheduleKey = s.ScheduleKey AND UserKey = @SecurityUserKey
			    )
                OR
                s.OwnerKey = @SecurityUserKey
");
                        command.Parameters.Add(DbHandler.CreateParameter(command, "@SecurityUserKey", DbType.Int32,
                            securityFilter.UserKey.Value));
                    }

                    sqlBuilder.Append(@"
            )
");
                }
            }

            // Keeps schedules that start at or after the filter start or are still running at that
            // moment.
            if (filter.StartDate != null)
            {
                sqlBuilder.Append(@"
            AND
            (
                (
                    s.IsAllDay = 0
                    AND
                    (s.StartDate >= @StartLocalDate OR (s.StartDate < @StartLocalDate AND s.EndDate > @StartLocalDate))
                )
                OR
                (
                    s.IsAllDay = 1
                    AND
                    (s.StartDate >= @StartDate OR (s.StartDate < @StartDate AND s.EndDate > @StartDate))
                )
            )
");
                // Timed schedules compare against the start converted to the machine's local time,
                // while all-day schedules use the clock value of the offset as given, so a date
                // near midnight can fall on different days for the two kinds.
                command.Parameters.Add(DbHandler.CreateParameter(command, "@StartLocalDate", DbType.DateTime,
                    filter.StartDate.Value.LocalDateTime));
                command.Parameters.Add(DbHandler.CreateParameter(command, "@StartDate", DbType.DateTime,
                    filter.StartDate.Value.DateTime));
            }

            if (filter.EndDate != null)
            {
                // Keeps schedules that end before the filter end or are running across that
                // moment; combined with the start clause this selects schedules overlapping the
                // window.
                sqlBuilder.Append(@"
            AND
            (
                (
                    s.IsAllDay = 0
                    AND
                    (s.EndDate < @EndLocalDate OR (s.StartDate < @EndLocalDate AND s.EndDate >= @EndLocalDate))
                )
                OR
                (
                    s.IsAllDay = 1
                    AND
                    (s.EndDate < @EndDate OR (s.StartDate < @EndDate AND s.EndDate >= @EndDate))
                )
            )
");
                command.Parameters.Add(DbHandler.CreateParameter(command, "@EndLocalDate", DbType.DateTime,
                    filter.EndDate.Value.LocalDateTime));
                command.Parameters.Add(DbHandler.CreateParameter(command, "@EndDate", DbType.DateTime,
                    filter.EndDate.Value.DateTime));
            }

            if (filter.OwnerKeys != null)
            {
                // Owner keys are written into the text by ToInExpression, not bound as parameters.
                sqlBuilder.AppendFormat(@"
            AND s.OwnerKey IN ({0})
", DbHandler.ToInExpression(filter.OwnerKeys));
            }

            if (filter.IsAllDay != null)
            {
                sqlBuilder.Append(@"
            AND s.IsAllDay = @IsAllDay
");
                command.Parameters.Add(DbHandler.CreateParameter(command, "@IsAllDay", DbType.Boolean,
                    filter.IsAllDay.Value));
            }

            if (filter.IsAnniversary != null)
            {
                // Filtering on IsAnniversary also forces IsAllDay = 1, so only all-day rows are
                // considered.
                sqlBuilder.Append(@"
            AND s.IsAllDay = 1 AND s.IsAnniversary = @IsAnniversary
");
                command.Parameters.Add(DbHandler.CreateParameter(command, "@IsAnniversary", DbType.Boolean,
                    filter.IsAnniversary.Value));
            }

            if (filter.IsHoliday != null)
            {
                // Filtering on IsHoliday also forces IsAllDay = 1 and IsAnniversary = 1, so
                // holidays are looked for only among all-day anniversaries.
                sqlBuilder.Append(@"
            AND s.IsAllDay = 1 AND s.IsAnniversary = 1 AND s.IsHoliday = @IsHoliday
");
                command.Parameters.Add(DbHandler.CreateParameter(command, "@IsHoliday", DbType.Boolean,
                    filter.IsHoliday.Value));
            }

            if (filter.DefaultIsImportant != null)
            {
                sqlBuilder.Append(@"
            AND s.DefaultIsImportant = @DefaultIsImportant
");
                command.Parameters.Add(DbHandler.CreateParameter(command, "@DefaultIsImportant", DbType.Boolean,
                    filter.DefaultIsImportant.Value));
            }

            // When ParseSearchWords returns null, no search clause is added at all.
            IList<string> searchWords = DbHandler.ParseSearchWords(filter.SearchWords);

            if (searchWords != null)
            {
                // Begin must come before any Add and End after them; with neither Name nor
                // Description in SearchTargets, Begin and End are still called with nothing
                // between them.
                BeginSearchConditionsForQuery(sqlBuilder, command, searchWords);

                if (filter.SearchTargets.HasFlag(ScheduleSearchTargets.Name))
                {
                    AddSearchConditionsForQuery(sqlBuilder, searchWords, "s.Name");
                }

                if (filter.SearchTargets.HasFlag(ScheduleSearchTargets.Description))
                {
                    AddSearchConditionsForQuery(sqlBuilder, searchWords, "s.Description");
                }

                EndSearchConditionsForQuery(sqlBuilder);
            }
        }

        /// <summary>
        /// Schedule 개수를 조회하는 메쏘드이다.
        /// ServerKey, ScheduleFilter, ScheduleSecurityFilter 등을 이용해서 조건별 개수를 조회한다.
        /// </summary>
        /// <param name="filter">Filter of ScheduleFilter</param>
        /// <param name="securityFilter">Filter of ScheduleSecurityFilter.</param>
        /// <returns>Int32 randed on condition</returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes", MessageId = "command",
            Justification = "Reviewd.")]
        public int GetScheduleCount(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null)
        {
            // Passes isShort as null, so the count covers short and non-short schedules in one
            // query.
            IDbCommand command = base.CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append(@"
    SELECT COUNT(s.ScheduleKey)
        FROM CL2_Schedules s
");
            this.AppendGetScheduleGetScheduleCountWhere(command, sqlBuilder, null, filter, securityFilter);

            command.CommandText = sqlBuilder.ToString();

            // Convert.ToInt32 turns the COUNT scalar into an int; with no matching rows COUNT
            // gives 0.
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Pages in memory: index rows are skipped first, then at most count rows are kept. Both
        /// null reads every row.
        /// </summary>
        private IList<RawSchedule> ReadCommandOfGetSchedule(IDbCommand command, int? index = null, int? count = null)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                if (index != null)
                {
                    // Skipping happens before the loop, so the skipped rows are not counted
                    // against count.
                    DbHandler.SkipRecord(reader, index.Value);
                }

                List<RawSchedule> schedules = new List<RawSchedule>();
                int counter = 0;

                while (reader.Read())
                {
                    // The counter rises before the check, so with count 10 the eleventh row makes
                    // counter 11 and stops the loop; count 0 returns an empty list.
                    counter++;
                    if (count != null)
                    {
                        if (counter > count)
                        {
                            break;
                        }
                    }

                    // Ordinals 0 to 10 follow the SELECT list in GetScheduleForSqlServer2000 and
                    // must change with it. Only Description may be NULL; a NULL in any other
                    // column makes its Get call throw.
                    schedules.Add(new RawSchedule(true)
                    {
                        StartDate = new DateTimeOffset(reader.GetDateTime(0)),
                        EndDate = new DateTimeOffset(reader.GetDateTime(1)),
                        Key = reader.GetInt32(2),
                        Name = reader.GetString(3),
                        Description = reader.IsDBNull(4) ? null : reader.GetString(4),
                        OwnerKey = reader.GetInt32(5),
                        IsAllDay = reader.GetBoolean(6),
                        IsAnniversary = reader.GetBoolean(7),
                        IsHoliday = reader.GetBoolean(8),
                        DefaultIsImportant = reader.GetBoolean(9),
                        CreateDate = new DateTimeOffset(reader.GetDateTime(10))
                    });
                }

                return schedules;
            }
        }

        /// <summary>
        /// Get IList of RawSchedule based on Filters.
        /// </summary>
        /// <param name="filter">Filter of ScheduleFilter.</param>
        /// <param name="securityFilter">Filter of ScheduleSecurityFilter.</param>
        /// <param name="range">Index and count in IList. If null, it's ignored.</param>
        /// <param name="sort">Sort method on IList</param>
        /// <returns>Return IList of RawSchedule</returns>
        /// <exception cref="System.InvalidOperationException">Occurs when ScheduleSortTarget is out of indication</exception>
        protected IList<RawSchedule> GetScheduleForSqlServer2000(ScheduleFilter filter,
            ScheduleSecurityFilter securityFilter = null,
            Range range = null, Sort<ScheduleSortTarget> sort = null)
        {
            IDbCommand command = base.CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();

            // With a range, TOP is set to Index plus Count, since the rows before Index are only
            // skipped on the client; Index 20 and Count 10 fetch 30 rows, skip 20 and keep 10.
            sqlBuilder.AppendFormat(@"
    SELECT {0} s.StartDate, s.EndDate, s.ScheduleKey, s.Name, s.Description,
                s.OwnerKey, s.IsAllDay, s.IsAnniversary, s.IsHoliday, s.DefaultIsImportant, s.CreateDate
        FROM CL2_Schedules s
",
                range != null ? this.ToTopExpression(range.Index + range.Count) : "");

            // A sort or a range needs one query in a fixed order, so paging lands on the same rows
            // from one call to the next.
            if (sort != null || range != null)
            {
                this.AppendGetScheduleGetScheduleCountWhere(command, sqlBuilder, null, filter, securityFilter);

                sqlBuilder.Append(@"
    ORDER BY
");

                // Each target except Key adds ScheduleKey DESC as a tie-breaker, so rows with
                // equal sort values keep a stable order across pages.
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
                            // Sorting by IsAnniversary lists all-day rows first, because
                            // anniversaries are only set among them in the filters above.
                            sqlBuilder.Append("s.IsAllDay DESC, s.IsAnniversary ");
                            sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                            sqlBuilder.Append(", s.ScheduleKey DESC ");
                            break;
                        case ScheduleSortTarget.IsHoliday:
                            // Sorting by IsHoliday nests under IsAllDay and IsAnniversary, in the
                            // same hierarchy the IsHoliday filter uses.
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
                            // An unknown target throws before the command is run.
                            throw new InvalidOperationException("Unknown ScheduleSortTarget");
                    }
                }
                else
                {
                    // A range without a sort still needs a fixed order, so this default order is
                    // used, ending in ScheduleKey to separate ties.
                    sqlBuilder.Append(@"
                s.ServerKey, s.IsShort, s.StartDate, s.EndDate, s.ScheduleKey
");
                }

                command.CommandText = sqlBuilder.ToString();

                // Index and Count are handed on only when a range exists; a sort alone reads every
                // row.
                return this.ReadCommandOfGetSchedule(command, range != null ? (int?)range.Index : null,
                    range != null ? (int?)range.Count : null);
            }
            else
            {
                // Fast mode (merge alternative)
                int length = sqlBuilder.Length;

                // With no sort and no range, short schedules are read first under their own
                // condition, including the early start bound.
                this.AppendGetScheduleGetScheduleCountWhere(command, sqlBuilder, true, filter, securityFilter);
                command.CommandText = sqlBuilder.ToString();

                IList<RawSchedule> shortResult = this.ReadCommandOfGetSchedule(command, null, null);

                // Truncating to the saved length removes the first WHERE clause and keeps the
                // SELECT prefix for the second query.
                sqlBuilder.Length = length;
                // Clearing is needed because the second WHERE re-adds @ServerKey and the other
                // names, which would otherwise be duplicated on the command.
                command.Parameters.Clear();

                // The second query selects the schedules with IsShort = 0, so each row comes from
                // exactly one of the two queries.
                this.AppendGetScheduleGetScheduleCountWhere(command, sqlBuilder, false, filter, securityFilter);
                command.CommandText = sqlBuilder.ToString();

                // Short schedules come first, then the others; neither query has ORDER BY, so
                // order within each part is left to the database.
                return shortResult.Concat(this.ReadCommandOfGetSchedule(command, null, null)).ToArray();
            }
        }
    }
}
