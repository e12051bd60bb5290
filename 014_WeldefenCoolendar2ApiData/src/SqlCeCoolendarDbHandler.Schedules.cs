/*
 * Reads and writes rows of the CL2_Schedules table. Reading comes in three dialect variants that
 * share the column list and filter helper and differ only in how they order and page: a TOP limit
 * for SQL Server 2000 and SQL CE 3.5, a ROW_NUMBER column for SQL Server 2005, and an appended
 * paging clause for SQL CE 4. In every variant, a request with neither sort nor range runs two
 * filtered queries on one command and returns the first query's rows ahead of the second's. Add
 * and edit both derive IsShort from the date span, so that column follows the dates on each write.
 * Key lookup and delete splice an IN list built by ToInExpression into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class SqlCeCoolendarDbHandler : SqlCeDbHandler, ICoolendarDbHandler
    {
        #region IScheduleDbHandler 멤버

        /// <summary>
        /// When a range is given, only the upper bound is enforced in SQL, through TOP. The index
        /// and count are handed to ReadCommandOfGetSchedule together with the command.
        /// </summary>
        protected IList<RawSchedule> GetScheduleForSqlServer2000NSqlCe3p5(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();
            StringBuilder builder = new StringBuilder();
            // The TOP size is Index + Count, so Index 20 and Count 10 give TOP 30. Without a range
            // the placeholder becomes an empty string and no limit applies.
            builder.AppendFormat(@"
    SELECT {0} s.StartDate, s.EndDate, s.ScheduleKey, s.Name, s.Description,
                s.OwnerKey, s.IsAllDay, s.IsAnniversary, s.IsHoliday, s.DefaultIsImportant, s.CreateDate
        FROM CL2_Schedules s
", range == null ? "" : ToTopExpression(range.Index + range.Count));

            // Any sort or range needs one ordered statement, so the filter is appended once with
            // null as the third argument, and the method returns from inside this branch.
            if (sort != null || range != null)
            {
                // 정렬
                AppendGetScheduleGetScheduleCountWhere(command, builder, null, filter, securityFilter);

                builder.Append(@"
    ORDER BY
");
                if (sort != null)
                {
                    // Every target except Key appends ScheduleKey DESC after its own column, so
                    // rows that tie on that column still come out in a fixed order and pages
                    // neither overlap nor skip rows. An unknown target throws before any query
                    // runs.
                    switch (sort.Target)
                    {
                        case ScheduleSortTarget.Key:
                            builder.Append("s.ScheduleKey ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            break;
                        case ScheduleSortTarget.StartDate:
                            builder.Append("s.StartDate ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        case ScheduleSortTarget.EndDate:
                            builder.Append("s.EndDate ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        case ScheduleSortTarget.IsAllDay:
                            builder.Append("s.IsAllDay ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        // IsAllDay DESC comes before the requested column, so the requested
                        // direction applies only within each IsAllDay group.
                        case ScheduleSortTarget.IsAnniversary:
                            builder.Append("s.IsAllDay DESC, s.IsAnniversary ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        // Two fixed descending keys, IsAllDay then IsAnniversary, precede
                        // IsHoliday, so the direction applies only inside those groups.
                        case ScheduleSortTarget.IsHoliday:
                            builder.Append("s.IsAllDay DESC, s.IsAnniversary DESC, s.IsHoliday ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        case ScheduleSortTarget.DefaultIsImportant:
                            builder.Append("s.DefaultIsImportant ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        default:
                            throw new InvalidOperationException("Unknown ScheduleSortTarget");
                    }
                }
                else
                {
                    // With a range but no sort, the default order is IsShort, StartDate, EndDate,
                    // ScheduleKey, all ascending.
                    builder.Append(@"
                s.IsShort, s.StartDate, s.EndDate, s.ScheduleKey
");
                }
                command.CommandText = builder.ToString();
                // Both arguments are null when there is no range, so the reader gets the full
                // sorted result.
                return ReadCommandOfGetSchedule(command, range == null ? null : (int?)range.Index, range == null ? null : (int?)range.Count);
            }

            // Remembers where the shared SELECT ends, so the builder can be cut back to it before
            // the second WHERE clause is written.
            int commonCommandStringLength = builder.Length;
            // The first pass uses the filter with true as its third argument, and its rows lead
            // the returned list.
            AppendGetScheduleGetScheduleCountWhere(command, builder, true, filter, securityFilter);
            command.CommandText = builder.ToString();
            IList<RawSchedule> shortSchedules = ReadCommandOfGetSchedule(command, null, null);

            // Truncating drops the first WHERE text and clearing drops the parameters it added.
            // The second call therefore starts from the bare SELECT with an empty parameter list,
            // and its parameter names cannot collide with those of the first pass.
            builder.Length = commonCommandStringLength;
            command.Parameters.Clear();
            AppendGetScheduleGetScheduleCountWhere(command, builder, false, filter, securityFilter);
            command.CommandText = builder.ToString();

            // The second read uses the reader overload without index and count. The two lists are
            // joined in order and copied into an array.
            return shortSchedules.Concat(ReadCommandOfGetSchedule(command)).ToArray();
        }

        /// <summary>
        /// Numbers every filtered row with ROW_NUMBER over the requested order, or over the default
        /// IsShort, StartDate, EndDate, ScheduleKey order when sort is null. The numbering is what
        /// the paging and the RowNum ordering below rely on.
        /// </summary>
        protected IList<RawSchedule> GetScheduleForSqlServer2005(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();
            StringBuilder builder = new StringBuilder();
            builder.Append(@"
    SELECT s.StartDate, s.EndDate, s.ScheduleKey, s.Name, s.Description,
	        s.OwnerKey, s.IsAllDay, s.IsAnniversary, s.IsHoliday, s.DefaultIsImportant, s.CreateDate,
        ROW_NUMBER() OVER
        (
            ORDER BY
");
            if (sort != null)
            {
                // These are the same sort keys as in the other variants. They are placed inside
                // the OVER clause, so the numbering carries the order rather than an outer ORDER
                // BY.
                switch (sort.Target)
                {
                    case ScheduleSortTarget.Key:
                        builder.Append("s.ScheduleKey ");
                        builder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    case ScheduleSortTarget.StartDate:
                        builder.Append("s.StartDate ");
                        builder.Append(ToSqlKeyword(sort.Direction));
                        builder.Append(", s.ScheduleKey DESC ");
                        break;
                    case ScheduleSortTarget.EndDate:
                        builder.Append("s.EndDate ");
                        builder.Append(ToSqlKeyword(sort.Direction));
                        builder.Append(", s.ScheduleKey DESC ");
                        break;
                    case ScheduleSortTarget.IsAllDay:
                        builder.Append("s.IsAllDay ");
                        builder.Append(ToSqlKeyword(sort.Direction));
                        builder.Append(", s.ScheduleKey DESC ");
                        break;
                    case ScheduleSortTarget.IsAnniversary:
                        builder.Append("s.IsAllDay DESC, s.IsAnniversary ");
                        builder.Append(ToSqlKeyword(sort.Direction));
                        builder.Append(", s.ScheduleKey DESC ");
                        break;
                    case ScheduleSortTarget.IsHoliday:
                        builder.Append("s.IsAllDay DESC, s.IsAnniversary DESC, s.IsHoliday ");
                        builder.Append(ToSqlKeyword(sort.Direction));
                        builder.Append(", s.ScheduleKey DESC ");
                        break;
                    case ScheduleSortTarget.DefaultIsImportant:
                        builder.Append("s.DefaultIsImportant ");
                        builder.Append(ToSqlKeyword(sort.Direction));
                        builder.Append(", s.ScheduleKey DESC ");
                        break;
                    default:
                        throw new InvalidOperationException("Unknown ScheduleSortTarget");
                }
            }
            else
            {
                builder.Append(@"
                s.IsShort, s.StartDate, s.EndDate, s.ScheduleKey
");
            }
            builder.Append(@"
        ) RowNum
     FROM CL2_Schedules s
");
            // The reader receives no index or count here, because all paging is done in the SQL
            // text.
            if (sort != null || range != null)
            {
                AppendGetScheduleGetScheduleCountWhere(command, builder, null, filter, securityFilter);
                // Without a range the numbered query runs ordered by RowNum. With a range it is
                // wrapped so that only the rows inside the page are returned.
                command.CommandText = range == null ? builder.ToString() + " ORDER BY RowNum" : CreatePagingQueryForSqlServer2005(command, builder.ToString(), range);
                return ReadCommandOfGetSchedule(command, null, null);
            }

            // The path with neither sort nor range matches the other variants: two filtered reads
            // from the same SELECT prefix, with true and then false. The RowNum column is still
            // selected, but no ORDER BY is applied to either read.
            int commonCommandStringLength = builder.Length;
            AppendGetScheduleGetScheduleCountWhere(command, builder, true, filter, securityFilter);
            command.CommandText = builder.ToString();
            IList<RawSchedule> shortSchedules = ReadCommandOfGetSchedule(command, null, null);

            builder.Length = commonCommandStringLength;
            command.Parameters.Clear();
            AppendGetScheduleGetScheduleCountWhere(command, builder, false, filter, securityFilter);
            command.CommandText = builder.ToString();

            return shortSchedules.Concat(ReadCommandOfGetSchedule(command)).ToArray();
        }

        /// <summary>
        /// Has the same query shape as the SQL Server 2000 and CE 3.5 variant but without TOP. The
        /// range is passed to AppendPagingQueryForSqlCe4 after the ORDER BY, and the reader gets no
        /// index or count.
        /// </summary>
        protected IList<RawSchedule> GetScheduleForSqlCe4(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();
            StringBuilder builder = new StringBuilder();
            builder.Append(@"
    SELECT s.StartDate, s.EndDate, s.ScheduleKey, s.Name, s.Description,
                s.OwnerKey, s.IsAllDay, s.IsAnniversary, s.IsHoliday, s.DefaultIsImportant, s.CreateDate
        FROM CL2_Schedules s
");

            if (sort != null || range != null)
            {
                // 정렬
                AppendGetScheduleGetScheduleCountWhere(command, builder, null, filter, securityFilter);
                builder.Append(@"
    ORDER BY
");
                if (sort != null)
                {
                    switch (sort.Target)
                    {
                        case ScheduleSortTarget.Key:
                            builder.Append("s.ScheduleKey ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            break;
                        case ScheduleSortTarget.StartDate:
                            builder.Append("s.StartDate ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        case ScheduleSortTarget.EndDate:
                            builder.Append("s.EndDate ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        case ScheduleSortTarget.IsAllDay:
                            builder.Append("s.IsAllDay ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        case ScheduleSortTarget.IsAnniversary:
                            builder.Append("s.IsAllDay DESC, s.IsAnniversary ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        case ScheduleSortTarget.IsHoliday:
                            builder.Append("s.IsAllDay DESC, s.IsAnniversary DESC, s.IsHoliday ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        case ScheduleSortTarget.DefaultIsImportant:
                            builder.Append("s.DefaultIsImportant ");
                            builder.Append(ToSqlKeyword(sort.Direction));
                            builder.Append(", s.ScheduleKey DESC ");
                            break;
                        default:
                            throw new InvalidOperationException("Unknown ScheduleSortTarget");
                    }
                }
                else
                {
                    builder.Append(@"
                s.IsShort, s.StartDate, s.EndDate, s.ScheduleKey
");
                }
                // The paging text depends on the ORDER BY before it, so it is appended last. It is
                // called even when range is null, which happens when only a sort is given.
                AppendPagingQueryForSqlCe4(command, builder, range);
                command.CommandText = builder.ToString();
                return ReadCommandOfGetSchedule(command, null, null);
            }

            // This is the two-pass read for the case with neither sort nor range. It truncates the
            // builder and clears parameters between passes exactly as the other variants do.
            int commonCommandStringLength = builder.Length;
            AppendGetScheduleGetScheduleCountWhere(command, builder, true, filter, securityFilter);
            command.CommandText = builder.ToString();
            IList<RawSchedule> shortSchedules = ReadCommandOfGetSchedule(command, null, null);
            
            builder.Length = commonCommandStringLength;
            command.Parameters.Clear();
            AppendGetScheduleGetScheduleCountWhere(command, builder, false, filter, securityFilter);
            command.CommandText = builder.ToString();

            return shortSchedules.Concat(ReadCommandOfGetSchedule(command)).ToArray();
        }

        /// <summary>
        /// Fetches the schedules for the given keys in one statement. The keys are formatted into
        /// the SQL text, so the command carries no parameters, and with no ORDER BY the row order
        /// is not specified.
        /// </summary>
        public IList<RawSchedule> GetSchedule(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(
@"
    SELECT StartDate, EndDate, ScheduleKey, Name, Description,
	        OwnerKey, IsAllDay, IsAnniversary, IsHoliday, DefaultIsImportant, CreateDate
        FROM CL2_Schedules
    WHERE
        ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return ReadCommandOfGetSchedule(command);
        }

        private int CreateScheduleKey()
        {
            // Keys come from a named identity source rather than from the table, so a key is known
            // before its INSERT runs.
            return CreateIdentity("CL2_Schedules_Identity");
        }

        public int AddSchedule(DateTime startDate, DateTime endDate, string name, string description,
            int ownerKey, bool isAllDay, bool isAnniversary, bool isHoliday, bool defaultIsImportant, DateTime createDate)
        {
            // The key is taken before the insert, so it can be written into the row and returned
            // to the caller.
            int scheduleKey = CreateScheduleKey();

            IDbCommand command = CreateCommand();
            command.CommandText =
@"
    INSERT INTO CL2_Schedules(IsShort, StartDate, EndDate, ScheduleKey, Name, Description, OwnerKey, IsAllDay, IsAnniversary, IsHoliday, DefaultIsImportant, CreateDate)
        VALUES(@IsShort, @StartDate, @EndDate, @ScheduleKey, @Name, @Description, @OwnerKey, @IsAllDay, @IsAnniversary, @IsHoliday, @DefaultIsImportant, @CreateDate)
";
            // IsShort uses the whole-day part of the span, which truncates. A start at 09:00 on
            // day 1 and an end at 08:00 on day 3 is 1 day 23 hours, so Days is 1 and is compared
            // with MaximumShortScheduleDays. An end before the start gives a negative Days, which
            // also passes the test.
            command.Parameters.Add(CreateParameter(command, "@IsShort", DbType.Boolean, (endDate - startDate).Days <= MaximumShortScheduleDays));
            command.Parameters.Add(CreateParameter(command, "@StartDate", DbType.DateTime, startDate));
            command.Parameters.Add(CreateParameter(command, "@EndDate", DbType.DateTime, endDate));
            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            // A null description is sent as DBNull.Value, because ADO.NET does not turn a
            // parameter whose value is null into SQL NULL.
            command.Parameters.Add(CreateParameter(command, "@Description", DbType.String, description ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(CreateParameter(command, "@IsAllDay", DbType.Boolean, isAllDay));
            command.Parameters.Add(CreateParameter(command, "@IsAnniversary", DbType.Boolean, isAnniversary));
            command.Parameters.Add(CreateParameter(command, "@IsHoliday", DbType.Boolean, isHoliday));
            command.Parameters.Add(CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, defaultIsImportant));
            command.Parameters.Add(CreateParameter(command, "@CreateDate", DbType.DateTime, createDate));
            command.ExecuteNonQuery();

            return scheduleKey;
        }

        /// <summary>
        /// Rewrites every column except ScheduleKey and CreateDate, recomputing IsShort the same
        /// way as AddSchedule. It returns false when no row has the key, and true when any row was
        /// affected.
        /// </summary>
        public bool EditSchedule(int scheduleKey, DateTime startDate, DateTime endDate, string name, string description,
            int ownerKey, bool isAllDay, bool isAnniversary, bool isHoliday, bool defaultIsImportant)
        {
            IDbCommand command = CreateCommand();
            command.CommandText =
@"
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
            command.Parameters.Add(CreateParameter(command, "@IsShort", DbType.Boolean, (endDate - startDate).Days <= MaximumShortScheduleDays));
            command.Parameters.Add(CreateParameter(command, "@StartDate", DbType.DateTime, startDate));
            command.Parameters.Add(CreateParameter(command, "@EndDate", DbType.DateTime, endDate));
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            command.Parameters.Add(CreateParameter(command, "@Description", DbType.String, description ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(CreateParameter(command, "@IsAllDay", DbType.Boolean, isAllDay));
            command.Parameters.Add(CreateParameter(command, "@IsAnniversary", DbType.Boolean, isAnniversary));
            command.Parameters.Add(CreateParameter(command, "@IsHoliday", DbType.Boolean, isHoliday));
            command.Parameters.Add(CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, defaultIsImportant));
            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Deletes the listed keys through a formatted IN list and returns how many rows were
        /// removed. Keys that have no row are simply not counted.
        /// </summary>
        public int DeleteSchedule(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = string.Format(
@"
    DELETE FROM CL2_Schedules
        WHERE ScheduleKey IN ({0})
", ToInExpression(scheduleKeys));

            return command.ExecuteNonQuery();
        }

        #endregion
    }
}
