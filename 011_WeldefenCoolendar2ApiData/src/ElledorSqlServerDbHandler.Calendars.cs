/*
 * Reads and writes calendar rows, each calendar's per-user settings and its group shares in the
 * CL2_ tables for one part of the partial handler class. Listing and counting share one WHERE
 * builder, so a count and a page of calendars apply the same server, security, owner, flag and
 * search filters. Two list variants build different paging SQL: one caps the rows and skips
 * leading records in the reader, the other numbers rows with ROW_NUMBER and hands paging to a SQL
 * wrapper. Commands are created per call through CreateCommand and run at once, and result records
 * are filled from fixed column positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Data;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class ElledorSqlServerDbHandler : SqlServerDbHandler, ICommunityDbHandler, ICoolendarDbHandler
    {
        #region Calendar

        /// <summary>
        /// Implementations supply the list query. The protected GetCalendarForSqlServer2000 and
        /// GetCalendarForSqlServer2005 below accept the same parameters and build it two ways.
        /// </summary>
        public abstract IList<RawCalendar> GetCalendar(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null, Sort<CalendarSortTarget> sort = null);

        /// <summary>
        /// Appends the WHERE clause and adds its parameters to the same command, so the SQL text
        /// and the parameter collection always match. GetCalendarCount and both list variants call
        /// it, which keeps a count consistent with the rows a list returns for the same filter.
        /// Each optional filter is skipped when its value is null, leaving only the server
        /// condition.
        /// </summary>
        private void AppendGetCalendarGetCalendarCountWhere(IDbCommand command, StringBuilder sqlBuilder, CalendarFilter filter, CalendarSecurityFilter securityFilter = null)
        {
            // Every query is scoped to this handler's ServerKey, the same value AddCalendar stamps
            // on new rows.
            sqlBuilder.Append(@"
        WHERE c.ServerKey = @ServerKey
");
            command.Parameters.Add(CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));
            // The security block is added only when at least one of GroupKeys or UserKey is set. A
            // filter object with both unset leaves results unrestricted.
            if (securityFilter != null && (securityFilter.GroupKeys != null || securityFilter.UserKey.HasValue))
            {
                // Starting the group with the always-false 1 <> 1 lets each following branch be
                // joined with a plain OR. The calendar passes if any one branch holds.
                sqlBuilder.Append(@"
            AND
            (
                1 <> 1
");
                if (securityFilter.GroupKeys != null)
                {
                    // A calendar passes this branch when it is shared with any of the listed
                    // groups. The key list is written into the SQL text rather than sent as a
                    // parameter.
                    sqlBuilder.Append(String.Format(@"
                OR
				EXISTS
				(
					SELECT {0} CalendarKey FROM CL2_CalendarSharedGroups
						WHERE CalendarKey = c.CalendarKey AND GroupKey IN ({1})
				)
", ToTopExpression(1), ToInExpression(securityFilter.GroupKeys)));
                }
                if (securityFilter.UserKey.HasValue)
                {
                    // With a user key, a calendar also passes when it is shared directly with that
                    // user or when that user owns it. Both tests reuse the single @SecurityUserKey
                    // parameter.
                    sqlBuilder.Append(@"
                OR
				EXISTS
				(
					SELECT CalendarKey FROM CL2_CalendarSharedUsers
						WHERE CalendarKey = c.CalendarKey AND UserKey = @SecurityUserKey
			    )
                OR
                c.OwnerKey = @SecurityUserKey
");
                    command.Parameters.Add(CreateParameter(command, "@SecurityUserKey", DbType.Int32, securityFilter.UserKey.Value));
                }

                sqlBuilder.Append(@"
            )
");
            }
            // Owner keys are written inline, as the group keys above are. A null list means no
            // owner restriction.
            if (filter.OwnerKeys != null)
            {
                sqlBuilder.AppendFormat(@"
            AND c.OwnerKey IN ({0})
", ToInExpression(filter.OwnerKeys));
            }
            // This filter is applied only when the nullable flag has a value. Either true or false
            // then narrows the result.
            if (filter.DefaultIsImportant != null)
            {
                sqlBuilder.Append(@"
            AND c.DefaultIsImportant = @DefaultIsImportant
");
                command.Parameters.Add(CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, filter.DefaultIsImportant.Value));
            }

            // The search block is added only when ParseSearchWords returns a non-null word set.
            // Name and Description are each added as a target only when its flag is set in
            // SearchTargets, and the Begin, Add and End calls must stay in that order around the
            // targets.
            var words = ParseSearchWords(filter.SearchWords);
            if (words != null)
            {
                BeginSearchConditionsForQuery(sqlBuilder, command, words);
                if (filter.SearchTargets.HasFlag(CalendarSearchTargets.Name))
                {
                    AddSearchConditionsForQuery(sqlBuilder, words, "c.Name");
                }
                if (filter.SearchTargets.HasFlag(CalendarSearchTargets.Description))
                {
                    AddSearchConditionsForQuery(sqlBuilder, words, "c.Description");
                }
                EndSearchConditionsForQuery(sqlBuilder);
            }
        }

        /// <summary>
        /// Gets the count of calendars.
        /// </summary>
        /// <param name="filter">Specifies to filter a result.</param>
        /// <param name="securityFilter">Specifies to filter a result for security.</param>
        /// <returns>The count of calendars.</returns>
        public int GetCalendarCount(CalendarFilter filter, CalendarSecurityFilter securityFilter = null)
        {
            // Builds the query text in the same order as the list variants, SELECT then the shared
            // WHERE, but with no ORDER BY or paging.
            var command = CreateCommand();

            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT COUNT(c.CalendarKey)
        FROM CL2_Calendars c
");
            AppendGetCalendarGetCalendarCountWhere(command, sqlBuilder, filter, securityFilter);
            command.CommandText = sqlBuilder.ToString();

            // Convert.ToInt32 turns the scalar COUNT result into the returned int.
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Reads RawCalendar records by column position. Every SELECT that feeds it must list
        /// CalendarKey, OwnerKey, Name, Description, DefaultIsImportant, DefaultColor and
        /// CreateDate in that order, and any extra trailing column, such as RowNum, is ignored.
        /// With index 20 and count 10, SkipRecord passes the first 20 records and the loop stops
        /// when i reaches 11, so 10 records are returned. With both null, every row is read.
        /// </summary>
        private IList<RawCalendar> ReadCommandOfGetCalendar(IDbCommand command, int? index = null, int? count = null)
        {
            using (var reader = command.ExecuteReader())
            {
                if (index != null)
                {
                    SkipRecord(reader, index.Value);
                }
                var result = new List<RawCalendar>();
                var i = 0;
                while (reader.Read())
                {
                    i++;
                    // The counter is raised before the test, so the record that would be number
                    // count + 1 ends the loop without being added.
                    if (count != null && i > count.Value)
                    {
                        break;
                    }
                    // Only Description may be NULL and becomes null. DefaultColor is stored as a
                    // string, converted back by ColorHelper.ConvertFrom and unwrapped with .Value.
                    result.Add(new RawCalendar(true)
                    {
                        Key = reader.GetInt32(0),
                        OwnerKey = reader.GetInt32(1),
                        Name = reader.GetString(2),
                        Description = reader.IsDBNull(3) ? null : reader.GetString(3),
                        DefaultIsImportant = reader.GetBoolean(4),
                        DefaultColor = ColorHelper.ConvertFrom(reader.GetString(5)).Value,
                        CreateDate = reader.GetDateTime(6),
                    });
                }
                return result;
            }
        }

        /// <summary>
        /// Gets a list of calendars depended on SQL Server 2000.
        /// </summary>
        /// <param name="filter">Specifies to filter a query.</param>
        /// <param name="securityFilter">Specifies to filter a query for security.</param>
        /// <param name="range">If you specifies, the paging function is performed with this parameter.</param>
        /// <param name="sort">If you specifies, the result is sorted by this.</param>
        /// <returns>A list of calendars.</returns>
        protected IList<RawCalendar> GetCalendarForSqlServer2000(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null, Sort<CalendarSortTarget> sort = null)
        {
            // This variant pages in the reader: the SELECT is capped and ReadCommandOfGetCalendar
            // skips Index rows, then keeps Count rows.
            var command = CreateCommand();

            var sqlBuilder = new StringBuilder();
            // The value handed to ToTopExpression is Index + Count, for example 20 + 10 = 30, so
            // the cap covers both the rows to be skipped and the page itself. Without a range no
            // cap is written.
            sqlBuilder.AppendFormat(@"
    SELECT {0} c.CalendarKey, c.OwnerKey, c.Name, c.Description, c.DefaultIsImportant, c.DefaultColor, c.CreateDate
        FROM CL2_Calendars c
", range != null ? ToTopExpression(range.Index + range.Count) : "");
            AppendGetCalendarGetCalendarCountWhere(command, sqlBuilder, filter, securityFilter);
            sqlBuilder.Append(@"
    ORDER BY
");
            // Key is the only sort target handled. Any other target throws
            // InvalidOperationException before the command runs. A stable ORDER BY matters here
            // because skipping rows in the reader assumes the same order on every call.
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case CalendarSortTarget.Key:
                        sqlBuilder.Append("c.CalendarKey ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    default:
                        throw new InvalidOperationException("Unknown CalendarSortTarget");
                }
            }
            else
            {
                // The default order is server, then owner, then calendar key.
                sqlBuilder.Append("c.ServerKey, c.OwnerKey, c.CalendarKey ");
            }
            command.CommandText = sqlBuilder.ToString();

            // The range's Index and Count are passed as nullable ints so that a null range reads
            // all rows.
            return ReadCommandOfGetCalendar(command, range != null ? new Nullable<int>(range.Index) : null, range != null ? new Nullable<int>(range.Count) : null);
        }

        /// <summary>
        /// Gets a list of calendars based on SQL Server 2005.
        /// </summary>
        /// <param name="filter">Specifies to filter a query.</param>
        /// <param name="securityFilter">Specifies to filter a query for security.</param>
        /// <param name="range">If you specifies, the paging function is performed with this parameter.</param>
        /// <param name="sort">If you specifies, the result is sorted by this.</param>
        /// <returns>A list of calendars.</returns>
        protected IList<RawCalendar> GetCalendarForSqlServer2005(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null, Sort<CalendarSortTarget> sort = null)
        {
            // This variant pages in SQL: ROW_NUMBER numbers the filtered rows, and the reader is
            // called without index or count.
            var command = CreateCommand();

            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT c.CalendarKey, c.OwnerKey, c.Name, c.Description, c.DefaultIsImportant, c.DefaultColor, c.CreateDate,
        ROW_NUMBER() OVER
        (
            ORDER BY
");
            // The OVER clause takes the same sort choice as the 2000 variant, and an unknown
            // target throws InvalidOperationException in the same way.
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case CalendarSortTarget.Key:
                        sqlBuilder.Append("c.CalendarKey ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    default:
                        throw new InvalidOperationException("Unknown CalendarSortTarget");
                }

            }
            else
            {
                sqlBuilder.Append("c.ServerKey, c.OwnerKey, c.CalendarKey ");
            }
            sqlBuilder.Append(@"
        ) RowNum
     FROM CL2_Calendars c
");
            // The WHERE is appended after FROM, so ROW_NUMBER numbers only the rows that pass the
            // filters, and numbering follows the chosen order.
            AppendGetCalendarGetCalendarCountWhere(command, sqlBuilder, filter, securityFilter);
            // With a range, CreatePagingQueryForSqlServer2005 receives the command together with
            // the assembled SQL and the range, and its result becomes the command text. Without a
            // range, rows are returned in RowNum order.
            command.CommandText = range != null ? CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range) : sqlBuilder.ToString() + @"
    ORDER BY RowNum
";

            return ReadCommandOfGetCalendar(command);
        }

        /// <summary>
        /// Gets a list of calendars specified a set of keys.
        /// </summary>
        /// <param name="calendarKeys">A set of calendar keys.</param>
        /// <returns>A list of calendars.</returns>
        public IList<RawCalendar> GetCalendar(IList<int> calendarKeys)
        {
            // Looks up by key alone, with no ServerKey or security condition. Keys that match no
            // row are left out of the result and produce no error.
            var command = CreateCommand();
            command.CommandText = String.Format(@"
    SELECT CalendarKey, OwnerKey, Name, Description, DefaultIsImportant, DefaultColor, CreateDate
        FROM CL2_Calendars
    WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

            return ReadCommandOfGetCalendar(command);
        }

        /// <summary>
        /// Takes a new key from the CL2_Calendars_Identity source through CreateIdentity, apart
        /// from the INSERT itself.
        /// </summary>
        private int CreateCalendarKey()
        {
            return CreateIdentity("CL2_Calendars_Identity");
        }

        /// <summary>
        /// Reserves the key first so it can be written into the INSERT and returned to the caller.
        /// </summary>
        public int AddCalendar(int ownerKey, string name, string description, bool defaultIsImportant, Color defaultColor, DateTime createDate)
        {
            var calendarKey = CreateCalendarKey();

            var command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_Calendars(ServerKey, CalendarKey, OwnerKey, Name, Description, DefaultIsImportant, DefaultColor, CreateDate)
        VALUES(@ServerKey, @CalendarKey, @OwnerKey, @Name, @Description, @DefaultIsImportant, @DefaultColor, @CreateDate)
";
            // ServerKey comes from the handler rather than a parameter, so the new row is visible
            // to this handler's filtered queries.
            command.Parameters.Add(CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));
            command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            command.Parameters.Add(CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            // A null description is stored as NULL, which ReadCommandOfGetCalendar reads back as
            // null.
            command.Parameters.Add(CreateParameter(command, "@Description", DbType.String, (object)description ?? DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, defaultIsImportant));
            // The color is stored in the string form produced by ColorHelper.ConvertToString, the
            // form ColorHelper.ConvertFrom parses when rows are read.
            command.Parameters.Add(CreateParameter(command, "@DefaultColor", DbType.String, ColorHelper.ConvertToString(defaultColor)));
            command.Parameters.Add(CreateParameter(command, "@CreateDate", DbType.DateTime, createDate));
            command.ExecuteNonQuery();

            return calendarKey;
        }

        /// <summary>
        /// Edits a calendar.
        /// </summary>
        /// <param name="calendarKey">The key of a calendar.</param>
        public bool EditCalendar(int calendarKey, int ownerKey, string name, string description, bool defaultIsImportant, Color defaultColor)
        {
            // Rewrites every editable column but leaves ServerKey and CreateDate unchanged. The
            // row is matched by CalendarKey only.
            var command = CreateCommand();
            command.CommandText = @"
    UPDATE CL2_Calendars
        SET OwnerKey = @OwnerKey,
            Name = @Name,
            Description = @Description,
            DefaultIsImportant = @DefaultIsImportant,
            DefaultColor = @DefaultColor
    WHERE CalendarKey = @CalendarKey
";
            command.Parameters.Add(CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            command.Parameters.Add(CreateParameter(command, "@Description", DbType.String, (object)description ?? DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, defaultIsImportant));
            command.Parameters.Add(CreateParameter(command, "@DefaultColor", DbType.String, ColorHelper.ConvertToString(defaultColor)));
            command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            // Returns true when at least one row was updated, and false when no calendar has that
            // key.
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Deletes calendars on specified keys.
        /// </summary>
        /// <param name="calendarKeys">A set of key of calendars.</param>
        /// <returns>The count of affected rows in database.</returns>
        public int DeleteCalendar(IList<int> calendarKeys)
        {
            // Removes only the CL2_Calendars rows. The DeleteCalendarUserSetting and
            // DeleteCalendarSharedGroup overloads that take a key list clear the related rows for
            // the same keys.
            var command = CreateCommand();
            command.CommandText = String.Format(@"
    DELETE FROM CL2_Calendars
        WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads settings by column position in the order CalendarKey, UserKey, IsImportant, Color,
        /// IsInUse. IsImportant and Color stay null when the column is NULL, while IsInUse is
        /// always read as a boolean.
        /// </summary>
        private IList<RawCalendarUserSetting> ReadCommandOfGetCalendarUserSetting(IDbCommand command)
        {
            using (var reader = command.ExecuteReader())
            {
                var result = new List<RawCalendarUserSetting>();
                while (reader.Read())
                {
                    result.Add(new RawCalendarUserSetting(true)
                    {
                        CalendarKey = reader.GetInt32(0),
                        UserKey = reader.GetInt32(1),
                        IsImportant = reader.IsDBNull(2) ? (bool?)null : reader.GetBoolean(2),
                        Color = reader.IsDBNull(3) ? (Color?)null : ColorHelper.ConvertFrom(reader.GetString(3)),
                        IsInUse = reader.GetBoolean(4),
                    });
                }
                return result;
            }
        }

        /// <summary>
        /// Gets a set of user's setting with specified keys.
        /// </summary>
        /// <param name="calendarKeys">A set of calendar key.</param>
        /// <param name="userKeys">A set of user key.</param>
        /// <returns>A list of user's setting.</returns>
        public IList<RawCalendarUserSetting> GetCalendarUserSetting(IList<int> calendarKeys, IList<int> userKeys)
        {
            // The two lists are paired by position: entry i of calendarKeys goes with entry i of
            // userKeys, and the loop length comes from userKeys.
            var command = CreateCommand();
            var sqlBuilder = new StringBuilder();
            // Each pair adds one OR branch after the always-false 1 <> 1. With no pairs the query
            // returns nothing. For example, calendar keys [5, 7] and user keys [2, 3] select the
            // rows (5, 2) and (7, 3), not every combination.
            sqlBuilder.Append(@"
    SELECT CalendarKey, UserKey, IsImportant, Color, IsInUse
        FROM CL2_CalendarUserSettings
    WHERE 1 <> 1
");
            for (int i = 0; i < userKeys.Count; i++)
            {
                sqlBuilder.AppendFormat(@"
    OR
    (CalendarKey = {0} AND UserKey = {1})
", calendarKeys[i], userKeys[i]);
            }
            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfGetCalendarUserSetting(command);
        }

        /// <summary>
        /// Adds user's setting.
        /// </summary>
        public void AddCalendarUserSetting(int calendarKey, int userKey, bool? isImportant, Color? color, bool isInUse)
        {
            // Inserts one setting row. A null isImportant or color is stored as NULL, and the
            // color otherwise uses the ColorHelper string form.
            var command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_CalendarUserSettings(CalendarKey, UserKey, IsImportant, Color, IsInUse)
        VALUES(@CalendarKey, @UserKey, @IsImportant, @Color, @IsInUse)
";
            command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.Parameters.Add(CreateParameter(command, "@IsImportant", DbType.Boolean, isImportant ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@Color", DbType.String, color.HasValue ? (object)ColorHelper.ConvertToString(color.Value) : DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@IsInUse", DbType.Boolean, isInUse));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Edits user's setting.
        /// </summary>
        public bool EditCalendarUserSetting(int calendarKey, int userKey, bool? isImportant, Color? color, bool isInUse)
        {
            // Updates the row for the exact calendar and user pair and returns true when one was
            // changed. Nulls are written as NULL, so passing null clears a stored value.
            var command = CreateCommand();
            command.CommandText = @"
    UPDATE CL2_CalendarUserSettings
        SET IsImportant = @IsImportant,
            Color = @Color,
            IsInUse = @IsInUse
    WHERE CalendarKey = @CalendarKey
        AND UserKey = @UserKey
";
            command.Parameters.Add(CreateParameter(command, "@IsImportant", DbType.Boolean, isImportant ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@Color", DbType.String, color.HasValue ? (object)ColorHelper.ConvertToString(color.Value) : DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@IsInUse", DbType.Boolean, isInUse));
            command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Deletes calendar user's setting on specified keys.
        /// </summary>
        /// <param name="calendarKeys">A set of calendar key.</param>
        /// <param name="userKeys">A set of user key.</param>
        /// <returns>The count of affected rows in database.</returns>
        public int DeleteCalendarUserSetting(IList<int> calendarKeys, IList<int> userKeys)
        {
            // Uses the same position-paired OR list as GetCalendarUserSetting, with the count
            // taken from userKeys. No pairs means nothing is deleted.
            var command = CreateCommand();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    DELETE FROM CL2_CalendarUserSettings
        WHERE 1 <> 1
");
            for (int i = 0; i < userKeys.Count; i++)
            {
                sqlBuilder.AppendFormat(@"
        OR
        (CalendarKey = {0} AND UserKey = {1})
", calendarKeys[i], userKeys[i]);
            }
            command.CommandText = sqlBuilder.ToString();

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes calendar user's setting on specified calendars.
        /// </summary>
        /// <param name="calendarKeys">A set of calendar key.</param>
        /// <returns>The count of affected rows in database.</returns>
        public int DeleteCalendarUserSetting(IList<int> calendarKeys)
        {
            // Removes every user's settings for the given calendars, regardless of user key.
            var command = CreateCommand();
            command.CommandText = String.Format(@"
    DELETE FROM CL2_CalendarUserSettings
        WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads share rows as CalendarKey, GroupKey and Authority. Authority is stored as text and
        /// is turned back into a CalendarAuthority by CalendarAuthorityHelper.ConvertFrom, then
        /// unwrapped with .Value.
        /// </summary>
        private IList<RawCalendarSharedGroup> ReadCommandOfGetCalendarSharedGroup(IDbCommand command)
        {
            using (var reader = command.ExecuteReader())
            {
                var result = new List<RawCalendarSharedGroup>();
                while (reader.Read())
                {
                    result.Add(new RawCalendarSharedGroup(true)
                    {
                        CalendarKey = reader.GetInt32(0),
                        GroupKey = reader.GetInt32(1),
                        Authority = CalendarAuthorityHelper.ConvertFrom(reader.GetString(2)).Value,
                    });
                }
                return result;
            }
        }

        /// <summary>
        /// Returns every group share of the listed calendars, with the keys written inline.
        /// </summary>
        public IList<RawCalendarSharedGroup> GetCalendarSharedGroup(IList<int> calendarKeys)
        {
            var command = CreateCommand();
            command.CommandText = String.Format(@"
    SELECT CalendarKey, GroupKey, Authority
        FROM CL2_CalendarSharedGroups
    WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

            return ReadCommandOfGetCalendarSharedGroup(command);
        }

        /// <summary>
        /// Stores the authority in the form given by CalendarAuthorityHelper.ConvertToChar, the
        /// column the security filter's group test and the share reader both use.
        /// </summary>
        public void AddCalendarSharedGroup(int calendarKey, int groupKey, CalendarAuthority authority)
        {
            var command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_CalendarSharedGroups(CalendarKey, GroupKey, Authority)
        VALUES(@CalendarKey, @GroupKey, @Authority)
";
            command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            command.Parameters.Add(CreateParameter(command, "@GroupKey", DbType.Int32, groupKey));
            command.Parameters.Add(CreateParameter(command, "@Authority", DbType.String, CalendarAuthorityHelper.ConvertToChar(authority)));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Changes only the authority of an existing share. Returns false when that calendar and
        /// group pair has no row.
        /// </summary>
        public bool EditCalendarSharedGroup(int calendarKey, int groupKey, CalendarAuthority authority)
        {
            var command = CreateCommand();
            command.CommandText = @"
    UPDATE CL2_CalendarSharedGroups
        SET Authority = @Authority
    WHERE CalendarKey = @CalendarKey
        AND GroupKey = @GroupKey
";
            command.Parameters.Add(CreateParameter(command, "@Authority", DbType.String, CalendarAuthorityHelper.ConvertToChar(authority)));
            command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            command.Parameters.Add(CreateParameter(command, "@GroupKey", DbType.Int32, groupKey));
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Pairs keys by position like the user-setting delete, but the loop length here comes from
        /// calendarKeys. An empty list deletes nothing because of the 1 &lt;&gt; 1 seed.
        /// </summary>
        public int DeleteCalendarSharedGroup(IList<int> calendarKeys, IList<int> groupKeys)
        {
            var command = CreateCommand();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    DELETE FROM CL2_CalendarSharedGroups
        WHERE 1 <> 1
");
            for (int i = 0; i < calendarKeys.Count; i++)
            {
                sqlBuilder.AppendFormat(@"
        OR
        (CalendarKey = {0} AND GroupKey = {1})
", calendarKeys[i], groupKeys[i]);
            }
            command.CommandText = sqlBuilder.ToString();

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes all group shares of the listed calendars, so afterwards those calendars no
        /// longer pass the group branch of the security filter.
        /// </summary>
        public int DeleteCalendarSharedGroup(IList<int> calendarKeys)
        {
            var command = CreateCommand();
            command.CommandText = String.Format(@"
    DELETE FROM CL2_CalendarSharedGroups
        WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

            return command.ExecuteNonQuery();
        }

        #endregion Calendar
    }
}
