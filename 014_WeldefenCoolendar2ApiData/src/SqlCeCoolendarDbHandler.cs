/*
 * Reads and writes Coolendar calendars, per-user calendar settings and metadata by building SQL
 * text in a StringBuilder and registering parameters on the same IDbCommand, so each builder and
 * its command must be filled together before CommandText is set. Calendar listing comes in three
 * SQL dialect variants (TOP with client-side skipping, a ROW_NUMBER wrapper, and OFFSET/FETCH);
 * all three share one WHERE builder with the count query, so counts and pages see the same filter.
 * Derived classes choose a variant through the abstract GetCalendar. New calendar keys come from
 * inserting into a separate identity table and reading the scope identity before the real row is
 * inserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data.SqlServerCe;
using System.Data;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// SQL Server, SQL Compact Edition용 Coolendar 데이터 핸들러 기본 클래스
    /// </summary>
    public abstract partial class SqlCeCoolendarDbHandler : SqlCeDbHandler, ICoolendarDbHandler
    {
        private const int RootFolderParentKey = -1;
        private const int MaximumShortScheduleDays = 10;
        private const string SearchWordParamNamePrefix = "@SearchWord";   // 파라미터 이름 겹침을 방지하기 위해 Prefix를 좀 종다르게 붙여줌

        /// <summary>
        /// 일정 정보를 가져옵니다.
        /// </summary>
        public abstract IList<RawCalendar> GetCalendar(CalendarFilter filter, CalendarSecurityFilter securityFilter = null,
            Range range = null, Sort<CalendarSortTarget> sort = null);

        /// <summary>
        /// 일정 목록을 가져옵니다.
        /// </summary>
        public abstract IList<RawSchedule> GetSchedule(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleSortTarget> sort = null);

        /// <summary>
        /// 반복 일정 목록을 가져옵니다.
        /// </summary>
        public abstract IList<RawScheduleRepeat> GetScheduleRepeat(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleRepeatSortTarget> sort = null);

        /// <summary>
        /// 할 일 정보를 가져옵니다.
        /// </summary>
        public abstract IList<RawTask> GetTask(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null);

        /// <summary>
        /// 폴더 정보를 가져옵니다.
        /// </summary>
        public abstract IList<RawFolder> GetFolder(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null);

        /// <summary>
        /// 파일 정보를 가져옵니다.
        /// </summary>
        public abstract IList<FileInfo> GetFileInfo(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Range range = null, Sort<FileInfoSortTarget> sort = null);

        /// <summary>
        ///  SqlCeCoolendarDbHandler 클래스의 새 인스턴스를 초기화 합니다.
        /// </summary>
        /// <param name="connectionString">SqlConnection에 설정할 ConnectionString</param>
        public SqlCeCoolendarDbHandler(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Inserts a default row into the given identity table and returns the identity value it
        /// generated; callers use that number as the key of the row they insert next. The table
        /// name is formatted straight into the SQL, so it must be a fixed table name such as
        /// "CL2_Calendars_Identity", and a null name throws ArgumentNullException.
        /// </summary>
        private int CreateIdentity(string tableName)
        {
            if (tableName == null) { throw new ArgumentNullException("tableName"); }
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO {0}(Dummy) VALUES(DEFAULT)
", tableName);
            command.ExecuteNonQuery();
            // The identity is read only after the insert has run, so it reflects the row just
            // created.
            return GetScopeIdentity();
        }

        private void BeginSearchConditionsForQuery(StringBuilder builder, IDbCommand command, IList<string> parsedSearchWords)
        {
            for (int i = 0; i < parsedSearchWords.Count; i++)
            {
                command.Parameters.Add(CreateParameter(command, SearchWordParamNamePrefix + i, DbType.String, "%" + ToLikeLiteral(parsedSearchWords[i]) + "%"));
            }
            builder.Append(@"
    AND
    (
        1 <> 1
");
        }

        private void AddSearchConditionsForQuery(StringBuilder builder, IList<string> parsedSearchWords, string dbFieldName)
        {
            builder.Append(@"
            OR
            (
                1 = 1
");
            for (int i = 0; i < parsedSearchWords.Count; i++)
            {
                builder.AppendFormat(@"
                AND
                {0} LIKE {1} {2}
", dbFieldName, SearchWordParamNamePrefix + i, GetLikeEscapeExpression());
            }
            builder.Append(@"
            )
");
        }

        /// <summary>
        /// Closes the parenthesis opened by BeginSearchConditionsForQuery; the two calls must
        /// always be paired.
        /// </summary>
        private void EndSearchConditionsForQuery(StringBuilder builder)
        {
            builder.Append(@"
    )
");
        }

        /// <summary>
        /// Wraps a query that must expose a RowNum column, numbered from 1, and keeps rows with
        /// RowNum from Index + 1 through Index + Count. For example, Index 20 and Count 10 return
        /// RowNum 21 to 30. The range must not be null, because its fields are read
        /// unconditionally.
        /// </summary>
        private string CreatePagingQueryForSqlServer2005(IDbCommand command, string sqlWithRowNum, Range range)
        {
            // RowNum은 1부터 시작함.
            string sql = @"
SELECT
	MasterRowNums.*
FROM
(
" + sqlWithRowNum +
")\r\n\tMasterRowNums\r\n" +
@"WHERE
	RowNum BETWEEN @RangeIndex + 1 AND @RangeIndex + @RangeCount
ORDER BY
	RowNum
";

            command.Parameters.Add(CreateParameter(command, "@RangeIndex", DbType.Int32, range.Index));
            command.Parameters.Add(CreateParameter(command, "@RangeCount", DbType.Int32, range.Count));

            return sql;
        }

        /// <summary>
        /// Adds nothing when range is null, so the full result is returned. It must be called after
        /// ORDER BY has been appended, because OFFSET/FETCH follows the sort clause. For example,
        /// Index 20 and Count 10 skip 20 rows and fetch the next 10.
        /// </summary>
        private void AppendPagingQueryForSqlCe4(IDbCommand command, StringBuilder sqlBuilder, Range range = null)
        {
            if (range != null)
            {
                sqlBuilder.AppendFormat(@"
    OFFSET @Offset ROWS FETCH NEXT @Fetch ROW ONLY
", new object[0]);

                command.Parameters.Add(CreateParameter(command, "@Offset", DbType.Int32, range.Index));
                command.Parameters.Add(CreateParameter(command, "@Fetch", DbType.Int32, range.Count));
            }
        }

        /// <summary>
        /// Maps column 0 to Name and column 1 to Value for every row, in reader order.
        /// </summary>
        private IList<NameValue> ReadCommandOfGetMetadata(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                List<NameValue> metadatas = new List<NameValue>();
                while (reader.Read())
                {
                    metadatas.Add(new NameValue(true) { Name = reader.GetString(0), Value = reader.GetString(1) });
                }
                return metadatas;
            }
        }

        /// <summary>
        /// 메타데이타를 가져옵니다.
        /// </summary>
        /// <param name="names">가져올 메타데이타의 이름 목록</param>
        /// <returns>메타데이타</returns>
        public IList<NameValue> GetMetadata(IList<string> names)
        {
            // Starts from "WHERE 1 <> 1" and ORs in "Name = @NameN" for each name, so an empty
            // list returns no rows. For example, ["a","b"] produces @Name0 and @Name1.
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT Name, Value
        FROM CL2_Metadatas
    WHERE 1 <> 1
");

            for (int i = 0; i < names.Count; i++)
            {
                string paramName = "@Name" + i;
                sqlBuilder.AppendFormat(@"
        OR
        Name = {0}
", paramName);
                command.Parameters.Add(DbHandler.CreateParameter(command, paramName, DbType.String, names[i]));
            }

            command.CommandText = sqlBuilder.ToString();
            return ReadCommandOfGetMetadata(command);
        }

        /// <summary>
        /// Appends the WHERE clause shared by GetCalendarCount and the three list variants; it
        /// expects the calendar table aliased as c. Starting with "1 = 1" lets every optional
        /// filter be appended as "AND ...". The security block is ORed, so a calendar passes if it
        /// is shared with any listed group, shared with the user, or owned by the user.
        /// </summary>
        private void AppendGetCalendarGetCalendarCountWhere(IDbCommand command, StringBuilder sqlBuilder,
            CalendarFilter filter, CalendarSecurityFilter securityFilter = null)
        {
            sqlBuilder.Append(@"
        WHERE 1 = 1
");

            if (securityFilter != null && (securityFilter.GroupKeys != null || securityFilter.UserKey != null))
            {
                sqlBuilder.Append(@"
            AND
            (
                1 <> 1
");
                if (securityFilter.GroupKeys != null)
                {
                    // Group keys are inlined through ToInExpression rather than passed as
                    // parameters. ToTopExpression(1) limits the existence subquery to one row.
                    sqlBuilder.Append(string.Format(@"
                OR
				EXISTS
				(
					SELECT {0} CalendarKey FROM CL2_CalendarSharedGroups
						WHERE CalendarKey = c.CalendarKey AND GroupKey IN ({1})
				)
", ToTopExpression(1), ToInExpression(securityFilter.GroupKeys)));
                }

                if (securityFilter.UserKey != null)
                {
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
                    // @SecurityUserKey appears twice in the SQL but is registered once, and both
                    // occurrences bind to it.
                    command.Parameters.Add(CreateParameter(command, "@SecurityUserKey", DbType.Int32, securityFilter.UserKey.Value));
                }

                sqlBuilder.Append(@"
            )
");
            }

            // Owner keys are inlined into an IN list through ToInExpression.
            if (filter.OwnerKeys != null)
            {
                sqlBuilder.AppendFormat(@"
            AND c.OwnerKey IN ({0})
", ToInExpression(filter.OwnerKeys));
            }

            if (filter.DefaultIsImportant != null)
            {
                sqlBuilder.Append(@"
            AND c.DefaultIsImportant = @DefaultIsImportant
");
                command.Parameters.Add(CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, filter.DefaultIsImportant.Value));
            }

            // A null result from ParseSearchWords skips the whole search block. If the block runs
            // but neither Name nor Description is among SearchTargets, the group contains only "1
            // <> 1" and nothing matches.
            IList<string> parsedSearchWords = ParseSearchWords(filter.SearchWords);
            if (parsedSearchWords != null)
            {
                BeginSearchConditionsForQuery(sqlBuilder, command, parsedSearchWords);
                if (filter.SearchTargets.HasFlag(CalendarSearchTargets.Name))
                {
                    AddSearchConditionsForQuery(sqlBuilder, parsedSearchWords, "c.Name");
                }
                if (filter.SearchTargets.HasFlag(CalendarSearchTargets.Description))
                {
                    AddSearchConditionsForQuery(sqlBuilder, parsedSearchWords, "c.Description");
                }
                EndSearchConditionsForQuery(sqlBuilder);
            }
        }

        /// <summary>
        /// 일정 개수를 가져옵니다.
        /// </summary>
        public int GetCalendarCount(CalendarFilter filter, CalendarSecurityFilter securityFilter = null)
        {
            // Counts rows under the same WHERE as the list queries, without sorting or paging, and
            // converts the scalar with Convert.ToInt32.
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT COUNT(c.CalendarKey)
        FROM CL2_Calendars c
");
            AppendGetCalendarGetCalendarCountWhere(command, sqlBuilder, filter, securityFilter);
            command.CommandText = sqlBuilder.ToString();
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Expects the columns in the order CalendarKey, OwnerKey, Name, Description,
        /// DefaultIsImportant, DefaultColor, CreateDate, and ignores any extra trailing column. A
        /// non-null index skips that many records before reading. Because readCount is incremented
        /// before the check, the loop breaks on row count + 1. For example, index 20 and count 10
        /// skip 20 rows, add 10, and stop at the 11th.
        /// </summary>
        private IList<RawCalendar> ReadCommandOfGetCalendar(IDbCommand command, int? index = null, int? count = null)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                if (index != null) { DbHandler.SkipRecord(reader, index.Value); }
                List<RawCalendar> calendars = new List<RawCalendar>();
                int readCount = 0;
                while (reader.Read())
                {
                    readCount++;
                    if (count != null && readCount > count.Value) { break; }

                    // Description maps NULL to null. DefaultColor takes .Value of the nullable
                    // color that ColorHelper returns. CreateDate is wrapped with the
                    // DateTimeOffset(DateTime) constructor, whose offset depends on the DateTime's
                    // Kind.
                    calendars.Add(new RawCalendar(true)
                    {
                        Key = reader.GetInt32(0), OwnerKey = reader.GetInt32(1), Name = reader.GetString(2),
                        Description = reader.IsDBNull(3) ? null : reader.GetString(3), DefaultIsImportant = reader.GetBoolean(4),
                        DefaultColor = ColorHelper.ConvertFrom(reader.GetString(5)).Value,
                        CreateDate = new DateTimeOffset(reader.GetDateTime(6))
                    });
                }
                return calendars;
            }
        }

        /// <summary>
        /// 일정 정보를 가져옵니다. Sql Server 2000에서도 수행할 수 있는 쿼리를 사용합니다.
        /// </summary>
        protected IList<RawCalendar> GetCalendarForSqlServer2000NSqlCe3p5(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null, Sort<CalendarSortTarget> sort = null)
        {
            // The server returns at most Index + Count rows through TOP, and
            // ReadCommandOfGetCalendar then drops the first Index rows on the client. For example,
            // Index 20 and Count 10 give TOP 30, skip 20 and return 10. Without a range there is
            // no TOP and no skipping.
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendFormat(@"
    SELECT {0} c.CalendarKey, c.OwnerKey, c.Name, c.Description, c.DefaultIsImportant, c.DefaultColor, c.CreateDate
        FROM CL2_Calendars c
", range != null ? ToTopExpression(range.Index + range.Count) : "");
            AppendGetCalendarGetCalendarCountWhere(command, sqlBuilder, filter, securityFilter);
            sqlBuilder.Append(@"
    ORDER BY
");
            // Only CalendarSortTarget.Key is supported, and any other target throws
            // InvalidOperationException. Without a sort, rows are ordered by OwnerKey and then
            // CalendarKey.
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case CalendarSortTarget.Key:
                        sqlBuilder.Append("c.CalendarKey ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        break;
                    default:
                        throw new InvalidOperationException("Unknown CalendarSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append("c.OwnerKey, c.CalendarKey ");
            }

            command.CommandText = sqlBuilder.ToString();
            return ReadCommandOfGetCalendar(command, range != null ? (int?)range.Index : null, range != null ? (int?)range.Count : null);
        }

        /// <summary>
        /// 일정 정보를 가져옵니다. SqLServer 2005
        /// </summary>
        protected IList<RawCalendar> GetCalendarForSqlServer2005(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null, Sort<CalendarSortTarget> sort = null)
        {
            // The ROW_NUMBER ordering is written before the WHERE clause because it sits inside
            // the SELECT list, and it decides which rows fall into each page. The same sort rules
            // apply as in the other variants.
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT c.CalendarKey, c.OwnerKey, c.Name, c.Description, c.DefaultIsImportant, c.DefaultColor, c.CreateDate,
        ROW_NUMBER() OVER
        (
            ORDER BY
");
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case CalendarSortTarget.Key:
                        sqlBuilder.Append("c.CalendarKey ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        break;
                    default:
                        throw new InvalidOperationException("Unknown CalendarSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append("c.OwnerKey, c.CalendarKey ");
            }

            sqlBuilder.Append(@"
        ) RowNum
     FROM CL2_Calendars c
");
            AppendGetCalendarGetCalendarCountWhere(command, sqlBuilder, filter, securityFilter);

            // Paging
            command.CommandText = range != null ? CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range) : sqlBuilder.ToString() + " ORDER BY RowNum";

            // Paging has already been applied in SQL, so no index or count is passed; the reader
            // ignores the extra RowNum column.
            return ReadCommandOfGetCalendar(command);
        }

        /// <summary>
        /// 일정 정보를 가져옵니다. SQL Server Compact Edition 4.0
        /// </summary>
        protected IList<RawCalendar> GetCalendarForSqlCe4(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null, Sort<CalendarSortTarget> sort = null)
        {
            // Builds the same SELECT and WHERE as the other variants. The ORDER BY must come
            // before AppendPagingQueryForSqlCe4 adds OFFSET/FETCH.
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT c.CalendarKey, c.OwnerKey, c.Name, c.Description, c.DefaultIsImportant, c.DefaultColor, c.CreateDate
        FROM CL2_Calendars c
");
            AppendGetCalendarGetCalendarCountWhere(command, sqlBuilder, filter, securityFilter);
            sqlBuilder.Append(@"
    ORDER BY
");
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case CalendarSortTarget.Key:
                        sqlBuilder.Append("c.CalendarKey ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        break;
                    default:
                        throw new InvalidOperationException("Unknown CalendarSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append("c.OwnerKey, c.CalendarKey ");
            }
            AppendPagingQueryForSqlCe4(command, sqlBuilder, range);
            command.CommandText = sqlBuilder.ToString();
            return ReadCommandOfGetCalendar(command);
        }

        /// <summary>
        /// 일정 정보를 가져옵니다.
        /// </summary>
        public IList<RawCalendar> GetCalendar(IList<int> calendarKeys)
        {
            // Keys are inlined through ToInExpression. The query has no ORDER BY, so it sets no
            // row order.
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT CalendarKey, OwnerKey, Name, Description, DefaultIsImportant, DefaultColor, CreateDate
        FROM CL2_Calendars
    WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));
            return ReadCommandOfGetCalendar(command);
        }

        private int CreateCalendarKey()
        {
            return CreateIdentity("CL2_Calendars_Identity");
        }

        /// <summary>
        /// 일정을 추가 합니다.
        /// </summary>
        public int AddCalendar(int ownerKey, string name, string description, bool defaultIsImportant, System.Windows.Media.Color defaultColor, DateTime createDate)
        {
            // The key is taken from the identity table in a separate insert before the calendar
            // row is written. The same number is returned to the caller.
            int calendarKey = CreateCalendarKey();

            IDbCommand command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_Calendars(CalendarKey, OwnerKey, Name, Description, DefaultIsImportant, DefaultColor, CreateDate)
        VALUES(@CalendarKey, @OwnerKey, @Name, @Description, @DefaultIsImportant, @DefaultColor, @CreateDate)
";
            command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            command.Parameters.Add(CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            // A null description is stored as DBNull.
            command.Parameters.Add(CreateParameter(command, "@Description", DbType.String, description == null ? DBNull.Value : (object)description));
            command.Parameters.Add(CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, defaultIsImportant));
            // The color is stored as the string produced by ColorHelper.ConvertToString, which
            // ReadCommandOfGetCalendar reads back through ColorHelper.ConvertFrom.
            command.Parameters.Add(CreateParameter(command, "@DefaultColor", DbType.String, ColorHelper.ConvertToString(defaultColor)));
            command.Parameters.Add(CreateParameter(command, "@CreateDate", DbType.DateTime, createDate));
            command.ExecuteNonQuery();

            return calendarKey; 
        }

        /// <summary>
        /// 일정을 수정 합니다.
        /// </summary>
        public bool EditCalendar(int calendarKey, int ownerKey, string name, string description, bool defaultIsImportant, System.Windows.Media.Color defaultColor)
        {
            // Updates every editable column except CreateDate. It returns false when no row has
            // the given key.
            IDbCommand command = CreateCommand();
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
            command.Parameters.Add(CreateParameter(command, "@Description", DbType.String, description == null ? DBNull.Value : (object)description));
            command.Parameters.Add(CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, defaultIsImportant));
            command.Parameters.Add(CreateParameter(command, "@DefaultColor", DbType.String, ColorHelper.ConvertToString(defaultColor)));
            command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// 일정을 삭제 합니다.
        /// </summary>
        public int DeleteCalendar(IList<int> calendarKeys)
        {
            // Keys are inlined through ToInExpression, and the number of deleted rows is returned.
            IDbCommand command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_Calendars
        WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Expects the columns in the order CalendarKey, UserKey, IsImportant, Color, IsInUse. A
        /// NULL IsImportant or Color is kept as null, while IsInUse is read as a non-null boolean.
        /// </summary>
        private IList<RawCalendarUserSetting> ReadCommandOfGetCalendarUserSetting(IDbCommand command)
        {
            using (IDataReader r = command.ExecuteReader())
            {
                List<RawCalendarUserSetting> result = new List<RawCalendarUserSetting>();
                while (r.Read())
                {
                    result.Add(new RawCalendarUserSetting(true)
                    {
                        CalendarKey = r.GetInt32(0), UserKey = r.GetInt32(1),
                        IsImportant = r.IsDBNull(2) ? (bool?)null: (bool?)r.GetBoolean(2),
                        Color = r.IsDBNull(3) ? (System.Windows.Media.Color?)null : ColorHelper.ConvertFrom(r.GetString(3)),
                        IsInUse = r.GetBoolean(4),
                    });
                }
                return result;
            }
        }

        /// <summary>
        /// 일정별 사용자 설정 정보를 가져옵니다.
        /// </summary>
        public IList<RawCalendarUserSetting> GetCalendarUserSetting(IList<int> calendarKeys, IList<int> userKeys)
        {
            // Pairs the two lists by position, so calendarKeys[i] goes with userKeys[i]. The loop
            // runs over userKeys.Count, so calendarKeys needs at least that many items. For
            // example, calendar keys [3,5] with user keys [1,2] give (3,1) OR (5,2). Empty lists
            // leave only "1 <> 1", so no rows are returned.
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT CalendarKey, UserKey, IsImportant, Color, IsInUse
        FROM CL2_CalendarUserSettings
    WHERE 1 <> 1
");

            // (CalendarKey, UserKey) IN ((0, 3), (1, 5), (4, 6)) 구문의 SQL Server Compact Edition 4.0 버전
            for (int i = 0; i < userKeys.Count; i++)
            {
                // The integer keys are formatted directly into the SQL text instead of being bound
                // as parameters.
                sqlBuilder.AppendFormat(@"
    OR
    (CalendarKey = {0} AND UserKey = {1})
", calendarKeys[i], userKeys[i]);
            }
            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfGetCalendarUserSetting(command);
        }
    }
}
