/*
 * Builds and runs SQL against the CD_Group, CD_Rank, CD_Member and CD_Relation tables to count,
 * list and look up groups, ranks and users, and turns member birthdays into calendar topics. Each
 * kind of list has three query forms: one uses TOP and skips rows on the client, one uses a
 * ROW_NUMBER() wrapper, and one uses OFFSET/FETCH. The abstract GetGroup, GetRank and GetUser are
 * left to derived classes, which choose a form. Each count method shares its WHERE builder with
 * the matching list methods, so totals agree with what the lists return. The guest status of the
 * current SessionContext narrows group and user results and suppresses real topics.
 */
namespace Weldefen.Coolendar2Api.Data
{
    using Weldefen.CoolendarCommonApi;
    using Weldefen.CoolendarCommonApi.Collections;
    using Weldefen.CoolendarCommonApi.Data;
    using Weldefen.CoolendarCommonApi.DataContracts;
    using Weldefen.Coolendar2Api.DataContracts;
    using Weldefen.Coolendar2Api.WcfServices;
    using LunisolarDate;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Data access object management Cool Messenger service data types.
    /// </summary>
    public abstract class CoolMessengerSqlCeCommunityDbHandler : SqlCeDbHandler, ICommunityDbHandler
    {
        private const int CoolMessengerRootGroupParentKey = -1;
        /// <summary>
        /// Guest-side counterpart of the member root marker. IsCoolMessengerRootGroupParentKey
        /// treats both markers as "no parent".
        /// </summary>
        private const int CoolMessengerRootGuestGroupParentKey = -100;
        private const string SearchWordParamNamePrefix = "@SearchWord";

        /// <summary>
        /// Initializes a new instance of the CoolMessengerSqlCeCommunityDbHandler class.
        /// </summary>
        /// <param name="connectionString">The string used to open a database.</param>
        public CoolMessengerSqlCeCommunityDbHandler(string connectionString)
            : base(connectionString)
        {
        }

        #region [ Seach ]

        /// <summary>
        /// Opens the user search block. It adds one parameter per word and writes "AND ( 1 &lt;&gt;
        /// 1", a false seed, so the block is true only when some later OR branch matches. It must
        /// run before AddSearchConditionsForQuery, whose branches refer to these parameters.
        /// EndSearchConditionsForQuery must close it. If no branch is added, the block reduces to
        /// AND (1 &lt;&gt; 1) and no row passes.
        /// </summary>
        private void BeginSearchConditionsForQuery(StringBuilder builder, IDbCommand command, IList<string> parsedSearchWords)
        {
            for (int i = 0; i < parsedSearchWords.Count; i++)
            {
                // Each word is passed through ToLikeLiteral and wrapped in %, so it matches
                // anywhere within the field.
                command.Parameters.Add(
                    CreateParameter(
                        command,
                        string.Concat(SearchWordParamNamePrefix, i),
                        DbType.String,
                        "%" + ToLikeLiteral(parsedSearchWords[i]) + "%"));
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
                // The text from GetLikeEscapeExpression follows each LIKE, the same as in the
                // group and rank search conditions.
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
        /// Closes the parenthesis opened by BeginSearchConditionsForQuery. Without it the query
        /// text is unbalanced.
        /// </summary>
        private void EndSearchConditionsForQuery(StringBuilder builder)
        {
            builder.Append(@"
    )
");
        }
        #endregion

        #region [ Group ]

        /// <summary>
        /// Gets groups matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result groups.</returns>
        public abstract IList<Group> GetGroup(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null);

        /// <summary>
        /// True for either root marker, so top-level groups from both the member tree and the guest
        /// tree read back without a parent.
        /// </summary>
        private static bool IsCoolMessengerRootGroupParentKey(int groupKey)
        {
            return groupKey == CoolMessengerRootGroupParentKey
                || groupKey == CoolMessengerRootGuestGroupParentKey;
        }

        /// <summary>
        /// Decides whether the caller is treated as a guest. The answer chooses the root marker and
        /// IsGuestGroup value for groups, limits users to guest members, and empties real topics.
        /// With no session context at all the caller counts as a non-guest.
        /// </summary>
        private bool IsGuestMember()
        {
            if (SessionContext.Current == null)
            {
                return false;
            }

            // A session that exists but is not authenticated is a guest, and no database lookup is
            // made.
            if (!SessionContext.Current.IsAuthenticated)
            {
                return true;
            }

            // An authenticated user is judged by the IsGuestMember flag on their CD_Member row. If
            // no row has that key, ExecuteScalar returns null and the user is treated as a guest.
            using (var command = CreateCommand())
            {
                command.CommandText = @"
    SELECT IsGuestMember FROM CD_Member
        WHERE K_MemberID = @K_MemberID
";
                command.Parameters.Add(CreateParameter(command, "@K_MemberID", DbType.Int32, SessionContext.Current.UserKey));
                var scalar = command.ExecuteScalar();
                return scalar == null || Convert.ToBoolean(scalar);
            }
        }

        /// <summary>
        /// Wraps a finished query that exposes a RowNum column from ROW_NUMBER() and keeps one
        /// window of it. RowNum starts at 1 while Range.Index is zero-based, hence the + 1: Index
        /// 20 and Count 10 keep RowNum 21 to 30. The outer ORDER BY RowNum restores the order
        /// chosen in the inner OVER clause.
        /// </summary>
        private string CreatePagingQueryForSqlServer2005(IDbCommand command, string sqlWithRowNum, Range range)
        {
            var builder = new StringBuilder();
            builder.Append(@"
SELECT
	MasterRowNums.*
FROM
(
" + sqlWithRowNum + @")
	MasterRowNums
WHERE
	RowNum BETWEEN @RangeIndex + 1 AND @RangeIndex + @RangeCount
ORDER BY
	RowNum
");
            // The parameters go on the passed command, so the returned text must be assigned to
            // that same command.
            command.Parameters.Add(CreateParameter(command, "@RangeIndex", DbType.Int32, range.Index));
            command.Parameters.Add(CreateParameter(command, "@RangeCount", DbType.Int32, range.Count));

            return builder.ToString();
        }

        /// <summary>
        /// Appends the OFFSET/FETCH window: Index 20 and Count 10 skip 20 rows and return the next
        /// 10. The caller must already have written ORDER BY, because OFFSET is only valid after
        /// it. A null range appends nothing, and every matching row is returned.
        /// </summary>
        private void AppendPagingQueryForSqlCe4(IDbCommand command, StringBuilder sqlBuilder, Range range = null)
        {
            if (range == null)
            {
                return;
            }

            sqlBuilder.AppendFormat(@"
    OFFSET @Offset ROWS FETCH NEXT @Fetch ROW ONLY
");
            command.Parameters.Add(CreateParameter(command, "@Offset", DbType.Int32, range.Index));
            command.Parameters.Add(CreateParameter(command, "@Fetch", DbType.Int32, range.Count));
        }

        /// <summary>
        /// Writes the WHERE clause used by GetGroupCount and all three GetGroup forms. WHERE 1 = 1
        /// lets every later condition start with AND. Parameters are added to the command it is
        /// given, so that command must be the one that runs the built text.
        /// </summary>
        private void AppendGetGroupGetGroupCountWhere(IDbCommand command, StringBuilder sqlBuilder, GroupFilter filter)
        {
            sqlBuilder.Append(@"
    WHERE 1 = 1
");

            // With a ParentKey the filter selects one level of the tree. Without one, the caller's
            // guest status selects groups at every depth.
            if (filter.ParentKey != null)
            {
                if (!filter.IsRootParentKey)
                {
                    sqlBuilder.Append(@"
        AND
        K_GroupID_P = @ParentKey
");
                    command.Parameters.Add(CreateParameter(command, "@ParentKey", DbType.Int32, filter.ParentKey.Value));
                }
                else
                {
                    // For a root request the stored marker depends on the caller: -100 for guests
                    // and -1 otherwise. Guests and members therefore see different top-level
                    // groups for the same filter.
                    sqlBuilder.Append(@"
        AND
        K_GroupID_P = @ParentKey
");
                    command.Parameters.Add(CreateParameter(command, "@ParentKey", DbType.Int32, IsGuestMember() ? CoolMessengerRootGuestGroupParentKey : CoolMessengerRootGroupParentKey));
                }
            }
            else
            {
                // With no parent key, only groups whose IsGuestGroup equals the caller's status (1
                // for guest, 0 otherwise) are kept.
                sqlBuilder.Append(@"
        AND
        IsGuestGroup = @IsGuestGroup
");
                command.Parameters.Add(CreateParameter(command, "@IsGuestGroup", DbType.Byte, IsGuestMember() ? 1 : 0));
            }

            // Each parsed word adds its own AND … LIKE, so a group name must contain every word.
            // When ParseSearchWords returns null, no search condition is written.
            var parsedSearchWords = ParseSearchWords(filter.SearchWords);
            if (parsedSearchWords != null)
            {
                for (int i = 0; i < parsedSearchWords.Count; i++)
                {
                    var paramName = SearchWordParamNamePrefix + i;
                    sqlBuilder.AppendFormat(@"
        AND
        GroupName LIKE {0} {1}
", paramName, GetLikeEscapeExpression());
                    command.Parameters.Add(CreateParameter(command, paramName, DbType.String, "%" + ToLikeLiteral(parsedSearchWords[i]) + "%"));
                }
            }
        }

        /// <summary>
        /// Obtains the count of matching groups in data store.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <returns>The count of matching groups.</returns>
        public int GetGroupCount(GroupFilter filter)
        {
            // Counts with the same WHERE as the group lists but without range or sort, so the
            // total covers all pages.
            var command = CreateCommand();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT COUNT(K_GroupID) FROM CD_Group
");
            AppendGetGroupGetGroupCountWhere(command, sqlBuilder, filter);
            command.CommandText = sqlBuilder.ToString();

            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Maps rows to Groups by column position: 0 is the key, 1 the parent key, 2 the name and 3
        /// the position. With an index, DbHandler.SkipRecord skips that many rows on the client,
        /// for queries that have no server-side offset. With a count, reading stops after that many
        /// rows. For a TOP 30 query with index 20 and count 10, rows 21 to 30 are returned.
        /// </summary>
        private IList<Group> ReadCommandOfGetGroup(IDbCommand command, int? index = null, int? count = null)
        {
            using (var reader = command.ExecuteReader())
            {
                if (index != null)
                {
                    DbHandler.SkipRecord(reader, index.Value);
                }

                var result = new List<Group>();
                int readCount = 0;
                while (reader.Read())
                {
                    ++readCount;
                    // readCount exceeds count only after one more Read succeeded. That extra row
                    // is discarded and the loop ends.
                    if (count != null && readCount > count)
                    {
                        break;
                    }

                    // Priority inverts Position: Position 0 gives int.MaxValue and Position 5
                    // gives int.MaxValue - 5, so a larger Position means a lower Priority. Both
                    // root markers become a null ParentKey.
                    result.Add(new Group(true)
                    {
                        Key = reader.GetInt32(0),
                        ParentKey = !IsCoolMessengerRootGroupParentKey(reader.GetInt32(1)) ? reader.GetInt32(1) : (int?)null,
                        Name = reader.GetString(2),
                        Priority = int.MaxValue - reader.GetInt32(3),
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Gets a group matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result groups.</returns>
        protected IList<Group> GetGroupForSqlServer2000NSqlCe3p5(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null)
        {
            // This form only has TOP, so it asks for Index + Count rows and lets
            // ReadCommandOfGetGroup drop the first Index. Index 20 with Count 10 requests TOP 30
            // and returns rows 21 to 30.
            var command = CreateCommand();

            var sqlBuilder = new StringBuilder();
            // The TOP text sits directly after SELECT. It is empty when no range is given, so all
            // rows are read.
            sqlBuilder.AppendFormat(@"
    SELECT {0} K_GroupID, K_GroupID_P, GroupName, Position
        FROM CD_Group
", range != null ? ToTopExpression(range.Index + range.Count) : "");

            AppendGetGroupGetGroupCountWhere(command, sqlBuilder, filter);

            sqlBuilder.Append(@"
    ORDER BY
");

            // A name sort adds K_GroupID as a tie-breaker, which keeps rows with equal names in a
            // fixed order across pages. An unknown target throws before any query runs. With no
            // sort, rows come in key order.
            if (sort != null)
            {
                switch (sort.Target)
                {
                case GroupSortTarget.Name:
                    sqlBuilder.Append(@"GroupName ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", K_GroupID ");
                    break;
                default:
                    throw new InvalidOperationException("Unknown GroupSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append(@"K_GroupID ");
            }

            command.CommandText = sqlBuilder.ToString();

            if (range != null)
            {
                return ReadCommandOfGetGroup(command, range.Index, range.Count);
            }

            return ReadCommandOfGetGroup(command);
        }

        /// <summary>
        /// Gets a group matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result groups.</returns>
        protected IList<Group> GetGroupForSqlServer2005(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null)
        {
            // Numbers the rows with ROW_NUMBER(), placing the sort inside OVER so the WHERE can
            // follow FROM. The RowNum column (position 4) is not read by ReadCommandOfGetGroup.
            var command = CreateCommand();

            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT K_GroupID, K_GroupID_P, GroupName, Position,
        ROW_NUMBER() OVER
        (
            ORDER BY
");

            if (sort != null)
            {
                switch (sort.Target)
                {
                case GroupSortTarget.Name:
                    sqlBuilder.Append(@"GroupName ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", K_GroupID ");
                    break;
                default:
                    throw new InvalidOperationException("Unknown GroupSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append(@"K_GroupID ");
            }

            sqlBuilder.Append(@"
        ) RowNum
     FROM CD_Group
");

            AppendGetGroupGetGroupCountWhere(command, sqlBuilder, filter);
            // The WHERE must already be appended, because the wrapper takes the complete inner
            // text. Without a range, ORDER BY RowNum alone orders the result.
            command.CommandText = range != null
                ? CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range)
                : sqlBuilder.ToString() + " ORDER BY RowNum";

            return ReadCommandOfGetGroup(command);
        }

        /// <summary>
        /// Gets a group matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result groups.</returns>
        protected IList<Group> GetGroupForSqlCe4(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null)
        {
            // Clauses are built in the order WHERE, ORDER BY, then the OFFSET/FETCH window,
            // because the window must follow ORDER BY. Rows arrive already windowed, so the reader
            // skips nothing.
            var command = CreateCommand();

            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT K_GroupID, K_GroupID_P, GroupName, Position
        FROM CD_Group
");

            AppendGetGroupGetGroupCountWhere(command, sqlBuilder, filter);

            sqlBuilder.Append(@"
    ORDER BY
");

            if (sort != null)
            {
                switch (sort.Target)
                {
                case GroupSortTarget.Name:
                    sqlBuilder.Append(@"GroupName ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", K_GroupID ");
                    break;
                default:
                    throw new InvalidOperationException("Unknown GroupSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append(@"K_GroupID ");
            }

            AppendPagingQueryForSqlCe4(command, sqlBuilder, range);
            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfGetGroup(command);
        }

        /// <summary>
        /// Fetches groups by key in one IN query. The list text comes from ToInExpression, not from
        /// parameters. Rows follow database order, not the order of groupKeys, and keys with no row
        /// are simply absent.
        /// </summary>
        public IList<Group> GetGroup(IList<int> groupKeys)
        {
            var command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT K_GroupID, K_GroupID_P, GroupName, Position
        FROM CD_Group
    WHERE K_GroupID IN ({0})
", ToInExpression(groupKeys));
            return ReadCommandOfGetGroup(command);
        }
        #endregion

        #region [ Rank ]

        /// <summary>
        /// Gets ranks matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result ranks.</returns>
        public abstract IList<Rank> GetRank(RankFilter filter, Range range = null, Sort<RankSortTarget> sort = null);

        /// <summary>
        /// Rank counterpart of the group WHERE builder, shared by GetRankCount and all GetRank
        /// forms. It adds no guest condition.
        /// </summary>
        private void AppendGetRankGetRankCountWhere(IDbCommand command, StringBuilder sqlBuilder, RankFilter filter)
        {
            sqlBuilder.Append(@"
    WHERE 1 = 1
");

            // CD_Rank don't have fields R_Key R_Parent
            if (filter.ParentKey != null && !filter.IsRootParentKey)
            {
                // A request for the children of a specific parent gets an always-false condition,
                // so it returns no ranks. A root or absent parent key adds no condition.
                sqlBuilder.Append(@"
        AND
        1 <> 1
");
            }

            // Every word must appear in RankName, with each word bound as its own %word%
            // parameter.
            var parsedSearchWords = ParseSearchWords(filter.SearchWords);
            if (parsedSearchWords != null)
            {
                for (int i = 0; i < parsedSearchWords.Count; i++)
                {
                    var paramName = SearchWordParamNamePrefix + i;
                    sqlBuilder.AppendFormat(@"
        AND
        RankName LIKE {0} {1}
", paramName, GetLikeEscapeExpression());
                    command.Parameters.Add(CreateParameter(command, paramName, DbType.String, "%" + ToLikeLiteral(parsedSearchWords[i]) + "%"));
                }
            }
        }

        /// <summary>
        /// Obtains the count of matching ranks in data store.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <returns>The count of matching ranks.</returns>
        public int GetRankCount(RankFilter filter)
        {
            // Uses the same WHERE as the rank lists, with no range or sort applied.
            var command = CreateCommand();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT COUNT(K_RankID) FROM CD_Rank
");
            AppendGetRankGetRankCountWhere(command, sqlBuilder, filter);
            command.CommandText = sqlBuilder.ToString();

            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Reads column 0 as the key and column 1 as the name. Ranks always get a null ParentKey
        /// and Priority 0. Skipping and counting work the same way as in ReadCommandOfGetGroup.
        /// </summary>
        private IList<Rank> ReadCommandOfGetRank(IDbCommand command, int? index = null, int? count = null)
        {
            using (var reader = command.ExecuteReader()) 
            {
                if (index != null) 
                {
                    DbHandler.SkipRecord(reader, index.Value);
                }

                var result = new List<Rank>();
                int readCount = 0;
                while (reader.Read())
                {
                    ++readCount;
                    if (count != null && readCount > count)
                    {
                        break;
                    }
                    result.Add(new Rank(true)
                    {
                        Key = reader.GetInt32(0),
                        ParentKey = null,
                        Name = reader.GetString(1),
                        Priority = 0,
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Gets a rank matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result ranks.</returns>
        protected IList<Rank> GetRankForSqlServer2000NSqlCe3p5(RankFilter filter, Range range = null, Sort<RankSortTarget> sort = null)
        {
            // TOP form for ranks: it requests Index + Count rows and drops the first Index on the
            // client.
            var command = CreateCommand();

            var sqlBuilder = new StringBuilder();
            sqlBuilder.AppendFormat(@"
    SELECT {0} K_RankID, RankName
        FROM CD_Rank
", range != null ? ToTopExpression(range.Index + range.Count) : "");

            AppendGetRankGetRankCountWhere(command, sqlBuilder, filter);

            sqlBuilder.Append(@"
    ORDER BY
");

            // The name sort breaks ties on K_RankID so paging stays stable. An unknown target
            // throws.
            if (sort != null)
            {
                switch (sort.Target)
                {
                case RankSortTarget.Name:
                    sqlBuilder.Append(@"RankName ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", K_RankID ");
                    break;
                default:
                    throw new InvalidOperationException("Unknown RankSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append(@"K_RankID ");
            }

            command.CommandText = sqlBuilder.ToString();

            if (range != null)
            {
                return ReadCommandOfGetRank(command, range.Index, range.Count);
            }

            return ReadCommandOfGetRank(command);
        }

        /// <summary>
        /// Gets a rank matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result ranks.</returns>
        protected IList<Rank> GetRankForSqlServer2005(RankFilter filter, Range range = null, Sort<RankSortTarget> sort = null)
        {
            // ROW_NUMBER() form for ranks. The ordering lives inside OVER, and the range is
            // applied by the outer wrapper.
            var command = CreateCommand();
            var sqlBuilder = new StringBuilder();

            sqlBuilder.Append(@"
    SELECT K_RankID, RankName,
        ROW_NUMBER() OVER
        (
            ORDER BY
");

            if (sort != null)
            {
                switch (sort.Target)
                {
                case (RankSortTarget.Name):
                    sqlBuilder.Append(@"RankName ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", K_RankID ");
                    break;
                default:
                    throw new InvalidOperationException("Unknown RankSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append(@"K_RankID ");
            }

            sqlBuilder.Append(@"
        ) RowNum
     FROM CD_Rank
");
            AppendGetRankGetRankCountWhere(command, sqlBuilder, filter);
            command.CommandText = range != null
                ? CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range)
                : sqlBuilder.ToString() + " ORDER BY RowNum";

            return ReadCommandOfGetRank(command);
        }

        /// <summary>
        /// Gets a rank matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result ranks.</returns>
        protected IList<Rank> GetRankForSqlCe4(RankFilter filter, Range range = null, Sort<RankSortTarget> sort = null)
        {
            // OFFSET/FETCH form for ranks. The window is appended after ORDER BY.
            var command = CreateCommand();

            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT K_RankID, RankName
        FROM CD_Rank
");

            AppendGetRankGetRankCountWhere(command, sqlBuilder, filter);

            sqlBuilder.Append(@"
    ORDER BY
");

            if (sort != null)
            {
                switch (sort.Target)
                {
                case RankSortTarget.Name:
                    sqlBuilder.Append(@"RankName ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", K_RankID ");
                    break;
                default:
                    throw new InvalidOperationException("Unknown RankSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append(@"K_RankID ");
            }

            AppendPagingQueryForSqlCe4(command, sqlBuilder, range);
            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfGetRank(command);
        }

        /// <summary>
        /// Gets ranks matching specified keys.
        /// </summary>
        /// <param name="rankKeys">The keys to filter the results.</param>
        /// <returns>The result ranks.</returns>
        public IList<Rank> GetRank(IList<int> rankKeys)
        {
            // A null list throws. An empty list returns the shared empty array without touching
            // the database.
            if (rankKeys == null)
            {
                throw new ArgumentNullException("rankKeys");
            }

            if (rankKeys.Count == 0)
            {
                return EmptyArray<Rank>.Value;
            }

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT K_RankID, RankName
        FROM CD_Rank
    WHERE K_RankID IN ({0})
", ToInExpression(rankKeys));
            return ReadCommandOfGetRank(command);
        }
        #endregion

        #region [ User ]

        /// <summary>
        /// Gets users matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result users.</returns>
        public abstract IList<User> GetUser(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null);

        /// <summary>
        /// Gets a user key with user ID.
        /// </summary>
        /// <param name="userId">The user ID to search.</param>
        /// <returns>The user key with user ID.</returns>
        public int? GetUserKey(string userId)
        {
            // Maps a login ID to its key. ExecuteScalar returns null when no member has that ID,
            // and the method then returns null.
            var command = CreateCommand();
            command.CommandText = @"
    SELECT K_MemberID
	    FROM CD_Member
    WHERE MemberID = @UserId
";
            command.Parameters.Add(CreateParameter(command, "@UserId", DbType.String, userId));

            var scalar = command.ExecuteScalar();
            if (scalar == null)
            {
                return null;
            }

            // The cast unboxes the scalar, so K_MemberID must come back as an Int32.
            return (int?)scalar;
        }

        /// <summary>
        /// Builds the user filter for GetUserCount and all GetUser forms. Unlike the group and rank
        /// builders, it may write a JOIN before WHERE. It must therefore be called directly after
        /// FROM CD_Member m and before any ORDER BY or paging text.
        /// </summary>
        private void AppendGetUserGetUserCountWhere(IDbCommand command, StringBuilder sqlBuilder, UserFilter filter)
        {
            if (filter.GroupKey != null)
            {
                // The inner join keeps only members that have a CD_Relation row for the requested
                // group.
                sqlBuilder.Append(@"
		    INNER JOIN CD_Relation r
			    ON r.K_GroupID = @GroupKey AND r.K_MemberID = m.K_MemberID
");
                command.Parameters.Add(CreateParameter(command, "@GroupKey", DbType.Int32, filter.GroupKey));
            }

            sqlBuilder.Append(@"
    WHERE 1 = 1
");

            // Guest callers see only guest members. Other callers get no guest condition.
            if (IsGuestMember())
            {
                sqlBuilder.Append(@"
        AND m.IsGuestMember = 1
");
            }

            if (filter.IsAdmin != null)
            {
                sqlBuilder.Append(@"
        AND m.bAdmin = @IsAdmin
");
                command.Parameters.Add(CreateParameter(command, "@IsAdmin", DbType.Byte, filter.IsAdmin.Value ? 1 : 0));
            }

            // Available means the member has at least one CD_Relation row, and false turns the
            // test into NOT EXISTS. ReadCommandOfGetUser sets IsAvailable by the same rule.
            if (filter.IsAvailable != null)
            {
                sqlBuilder.Append(@"
        AND
");

                if (!filter.IsAvailable.Value)
                {
                    sqlBuilder.Append(@"
            NOT
");
                }

                sqlBuilder.AppendFormat(@"
            EXISTS
            (
			    SELECT {0} K_MemberID FROM CD_Relation
				    WHERE K_MemberID = m.K_MemberID
            )
", ToTopExpression(1));
            }

            // IsMan true matches Gender 0 and false matches Gender 1. ReadCommandOfGetUser
            // reverses this mapping when reading.
            if (filter.IsMan != null)
            {
                sqlBuilder.Append(@"
        AND m.Gender = @Gender
");
                command.Parameters.Add(CreateParameter(command, "@Gender", DbType.Byte, filter.IsMan.Value ? 0 : 1));
            }

            // A member passes the search when one targeted column contains every word. A match in
            // any targeted column is enough. If SearchTargets has neither Id nor Name, the false
            // seed leaves no rows.
            var parsedSearchWords = ParseSearchWords(filter.SearchWords);
            if (parsedSearchWords != null)
            {
                BeginSearchConditionsForQuery(sqlBuilder, command, parsedSearchWords);

                if (filter.SearchTargets.HasFlag(UserSearchTargets.Id))
                {
                    AddSearchConditionsForQuery(sqlBuilder, parsedSearchWords, "m.MemberID");
                }

                if (filter.SearchTargets.HasFlag(UserSearchTargets.Name))
                {
                    AddSearchConditionsForQuery(sqlBuilder, parsedSearchWords, "m.MemberName");
                }

                EndSearchConditionsForQuery(sqlBuilder);
            }
        }

        /// <summary>
        /// Obtains the count of matching users in data store.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <returns>The count of matching users.</returns>
        public int GetUserCount(UserFilter filter)
        {
            // Counts members under the same join and WHERE as the lists.
            var command = CreateCommand();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT COUNT(m.K_MemberID)
        FROM CD_Member m
");
            AppendGetUserGetUserCountWhere(command, sqlBuilder, filter);
            command.CommandText = sqlBuilder.ToString();

            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Reads users in two steps. First it reads rows by position: key, ID, name, nullable
        /// description, bAdmin, Gender. Then it marks IsAvailable from a second query. Skipping and
        /// counting match ReadCommandOfGetGroup.
        /// </summary>
        private IList<User> ReadCommandOfGetUser(IDbCommand command, int? index = null, int? count = null)
        {
            var result = new List<User>();

            using (var reader = command.ExecuteReader())
            {
                if (index != null)
                {
                    DbHandler.SkipRecord(reader, index.Value);
                }

                int readCount = 0;
                while (reader.Read())
                {
                    ++readCount;
                    if (count != null && readCount > count)
                    {
                        break;
                    }

                    // bAdmin and Gender go through Convert.ToBoolean, so any nonzero value is
                    // true. Gender 0 therefore reads as IsMan true.
                    result.Add(new User(true)
                    {
                        Key = reader.GetInt32(0),
                        Id = reader.GetString(1),
                        Name = reader.GetString(2),
                        Description = reader.IsDBNull(3) ? null : reader.GetString(3),
                        IsAdmin = Convert.ToBoolean(reader.GetValue(4)),
                        IsAvailable = false, // set later
                        IsMan = !Convert.ToBoolean(reader.GetValue(5)),
                    });
                }
            }

            // A user is available when any CD_Relation row carries their key. The second query
            // runs only when rows were read, so its IN list always has keys. The first reader has
            // been closed by then.
            if (result.Any())
            {
                var relationCommand = CreateCommand();
                relationCommand.CommandText = string.Format(@"
    SELECT DISTINCT K_MemberID
        FROM CD_Relation
    WHERE K_MemberID IN ({0})
", ToInExpression(result.Select(p => p.Key)));
                var belongUserKeys = new List<int>();

                using (var reader = relationCommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        belongUserKeys.Add(reader.GetInt32(0));
                    }
                }

                // Each user is matched against the list by a linear search, so the cost grows with
                // users times related keys.
                foreach (var user in result)
                {
                    user.IsAvailable = belongUserKeys.Any(p => p == user.Key);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a user matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result users.</returns>
        protected IList<User> GetUserForSqlServer2000NSqlCe3p5(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null)
        {
            // TOP form for users: it requests Index + Count rows and drops the first Index on the
            // client.
            var command = CreateCommand();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.AppendFormat(@"
    SELECT {0} m.K_MemberID, m.MemberID, m.MemberName, m.Description, m.bAdmin, m.Gender
        FROM CD_Member m
", range != null ? ToTopExpression(range.Index + range.Count) : "");

            AppendGetUserGetUserCountWhere(command, sqlBuilder, filter);

            sqlBuilder.Append(@"
    ORDER BY
");

            // ID and name sorts both break ties on m.K_MemberID so pages stay stable. An unknown
            // target throws.
            if (sort != null)
            {
                switch (sort.Target)
                {
                case UserSortTarget.Id:
                    sqlBuilder.Append(@"m.MemberID ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", m.K_MemberID ");
                    break;
                case UserSortTarget.Name:
                    sqlBuilder.Append(@"m.MemberName ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", m.K_MemberID ");
                    break;
                default:
                    throw new InvalidOperationException("Unknown UserSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append(@"m.K_MemberID ");
            }

            command.CommandText = sqlBuilder.ToString();

            if (range != null)
            {
                return ReadCommandOfGetUser(command, range.Index, range.Count);
            }

            return ReadCommandOfGetUser(command);
        }

        /// <summary>
        /// Gets a user matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result users.</returns>
        protected IList<User> GetUserForSqlServer2005(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null)
        {
            // ROW_NUMBER() form for users. The join and WHERE follow FROM CD_Member m, and the
            // range is applied by the outer wrapper.
            var command = CreateCommand();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT m.K_MemberID, m.MemberID, m.MemberName, m.Description, m.bAdmin, m.Gender,
        ROW_NUMBER() OVER
        (
            ORDER BY
");

            if (sort != null)
            {
                switch (sort.Target)
                {
                case UserSortTarget.Id:
                    sqlBuilder.Append(@"m.MemberID ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", m.K_MemberID ");
                    break;
                case UserSortTarget.Name:
                    sqlBuilder.Append(@"m.MemberName ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", m.K_MemberID ");
                    break;
                default:
                    throw new InvalidOperationException("Unknown UserSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append(@"m.K_MemberID ");
            }

            sqlBuilder.Append(@"
        ) RowNum
     FROM CD_Member m
");
            AppendGetUserGetUserCountWhere(command, sqlBuilder, filter);
            command.CommandText = range != null
                ? CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range)
                : sqlBuilder.ToString() + " ORDER BY RowNum";

            return ReadCommandOfGetUser(command);
        }

        /// <summary>
        /// Gets a user matching specified filter.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <param name="range">The range of returning results.</param>
        /// <param name="sort">The sorting conditions.</param>
        /// <returns>The result users.</returns>
        protected IList<User> GetUserForSqlCe4(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null)
        {
            // OFFSET/FETCH form for users. The window is appended after ORDER BY.
            var command = CreateCommand();

            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT m.K_MemberID, m.MemberID, m.MemberName, m.Description, m.bAdmin, m.Gender
        FROM CD_Member m
");

            AppendGetUserGetUserCountWhere(command, sqlBuilder, filter);

            sqlBuilder.Append(@"
    ORDER BY
");

            if (sort != null)
            {
                switch (sort.Target)
                {
                case UserSortTarget.Id:
                    sqlBuilder.Append(@"m.MemberID ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", m.K_MemberID ");
                    break;
                case UserSortTarget.Name:
                    sqlBuilder.Append(@"m.MemberName ");
                    sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                    sqlBuilder.Append(@", m.K_MemberID ");
                    break;
                default:
                    throw new InvalidOperationException("Unknown UserSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append(@"m.K_MemberID ");
            }

            AppendPagingQueryForSqlCe4(command, sqlBuilder, range);
            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfGetUser(command);
        }

        /// <summary>
        /// Gets users matching specified Keys.
        /// </summary>
        /// <param name="userKeys">The keys to filter the results.</param>
        /// <returns>The result users.</returns>
        public IList<User> GetUser(IList<int> userKeys)
        {
            // Looks users up by key in one IN query. IsAvailable is filled by
            // ReadCommandOfGetUser. Row order follows the database.
            var command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT K_MemberID, MemberID, MemberName, Description, bAdmin, Gender
        FROM CD_Member
    WHERE K_MemberID IN ({0})
", ToInExpression(userKeys));
            return ReadCommandOfGetUser(command);
        }

        /// <summary>
        /// Gets a user.
        /// </summary>
        /// <param name="userKey">A value that indicates user key to authenticate.</param>
        /// <param name="password">A value that indicates the password.</param>
        /// <returns>A User instance with authentication state. Return null when no user has specified user ID.</returns>
        public User GetUser(int userKey, string password)
        {
            // The password is compared in SQL exactly as given. Null is returned both when nothing
            // matches and when the matching user has no CD_Relation row, so a caller cannot tell
            // the two apart.
            var command = CreateCommand();
            command.CommandText = @"
    SELECT K_MemberID, MemberID, MemberName, Description, bAdmin, Gender
        FROM CD_Member
    WHERE K_MemberID = @UserKey AND Passwd = @Password
";
            command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.Parameters.Add(CreateParameter(command, "@Password", DbType.String, password));

            var result = ReadCommandOfGetUser(command);
            if (!result.Any() || !result[0].IsAvailable)
            {
                return null;
            }

            return result[0];
        }

        /// <summary>
        /// Gets a user.
        /// </summary>
        /// <param name="userId">A value that indicates user ID to authenticate.</param>
        /// <param name="password">A value that indicates the password.</param>
        /// <returns>A User instance with authentication state. Return null when no user has specified user ID.</returns>
        public User GetUser(string userId, string password)
        {
            // Same check by login ID. If several rows match, only the first is returned.
            var command = CreateCommand();
            command.CommandText = @"
    SELECT K_MemberID, MemberID, MemberName, Description, bAdmin, Gender
        FROM CD_Member
    WHERE MemberID = @UserId AND Passwd = @Password
";
            command.Parameters.Add(CreateParameter(command, "@UserId", DbType.String, userId));
            command.Parameters.Add(CreateParameter(command, "@Password", DbType.String, password));

            var result = ReadCommandOfGetUser(command);
            if (!result.Any() || !result[0].IsAvailable)
            {
                return null;
            }

            return result[0];
        }

        /// <summary>
        /// Gets users standing matching specified Keys.
        /// </summary>
        /// <param name="userKeys">The keys to filter the results.</param>
        /// <returns>The result users standing.</returns>
        public IList<RawUserStanding> GetUserStanding(IList<int> userKeys)
        {
            // Returns one entry per CD_Relation row, so a user in three groups yields three
            // standings. Priority is always 0 and no order is imposed.
            var command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT K_GroupID, K_RankID, K_MemberID
	    FROM CD_Relation
    WHERE K_MemberID IN ({0})
", ToInExpression(userKeys));
            var result = new List<RawUserStanding>();
            using (var reader = command.ExecuteReader()) {
                while (reader.Read()) {
                    result.Add(new RawUserStanding(true)
                    {
                        GroupKey = reader.GetInt32(0),
                        RankKey = reader.GetInt32(1),
                        UserKey = reader.GetInt32(2),
                        Priority = 0,
                    });
                }
            }

            return result;
        }
        #endregion

        #region [ Real Topic ]

        /// <summary>
        /// Collapses topics that compareFunc deems equal into the earliest one, pooling their user
        /// keys. Each topic from index 1 onward is compared with every topic before it. The first
        /// match absorbs it and it is removed. For example, with A (user 1, day X), B (user 2, day
        /// X) and C (user 3, day Y), B folds into A and the result is A with users 1 and 2,
        /// followed by C.
        /// </summary>
        private static void MergeDuplicatedTopics(List<Topic> topics, Func<Topic, Topic, bool> compareFunc)
        {
            if (topics == null)
            {
                throw new ArgumentNullException("topics");
            }

            if (compareFunc == null)
            {
                throw new ArgumentNullException("compareFunc");
            }

            for (int i = 1; i < topics.Count; i++)
            {
                var currentTopic = topics[i];
                for (int j = 0; j < i; j++)
                {
                    var comparableTopic = topics[j];
                    if (!compareFunc(currentTopic, comparableTopic))
                    {
                        continue;
                    }

                    // UserKeys may be a fixed-size array, and birthday topics are built with
                    // int[]. Adding to one would fail, so the keys are first copied into a List.
                    if (!(comparableTopic.UserKeys is List<int>))
                    {
                        var newUserKeys = new List<int>();
                        foreach (var userKey in comparableTopic.UserKeys)
                        {
                            newUserKeys.Add(userKey);
                        }
                        comparableTopic.UserKeys = newUserKeys;
                    }

                    foreach (var userKey in currentTopic.UserKeys)
                    {
                        comparableTopic.UserKeys.Add(userKey);
                    }

                    // The surviving CreateDate becomes the later of the two. If the survivor's is
                    // null it takes the other's. If the absorbed one's is null, the survivor's is
                    // kept.
                    if (comparableTopic.CreateDate == null)
                    {
                        comparableTopic.CreateDate = currentTopic.CreateDate;
                    }
                    else if (currentTopic.CreateDate != null)
                    {
                        comparableTopic.CreateDate = comparableTopic.CreateDate > currentTopic.CreateDate
                            ? comparableTopic.CreateDate
                            : currentTopic.CreateDate;
                    }

                    // Removal shifts later topics down one place. The decrement makes the loop
                    // revisit this index, and break stops after the first match.
                    topics.Remove(currentTopic);
                    --i;
                    break;
                }
            }
        }

        /// <summary>
        /// Gets birthday topics for the CD_Member data using with specified period.
        /// </summary>
        /// <param name="startDate">The start date of period to include.</param>
        /// <param name="endDate">The end date of period to exclude.</param>
        /// <returns>Birthday topics for the CD_Member data using with specified period.</returns>
        private IList<Topic> GetBirthdayTopic(DateTimeOffset? startDate, DateTimeOffset? endDate)
        {
            // Without both ends of the period there is nothing to scan, so an empty result is
            // returned.
            if (startDate == null || endDate == null)
            {
                return EmptyArray<Topic>.Value;
            }

            var command = CreateCommand();
            var sqlBuilder = new StringBuilder();
            sqlBuilder.AppendFormat(@"
    SELECT m.K_MemberID, m.bSolar, m.BirthDay
        FROM CD_Member m
    WHERE m.BirthDay IS NOT NULL
        AND
        EXISTS
        (
			SELECT {0} K_MemberID FROM CD_Relation
				WHERE K_MemberID = m.K_MemberID
        )
", ToTopExpression(1));
            DateTimeOffset? widenedStartDate = null;
            // A start with a time of day moves to the next midnight, so a partly covered first day
            // is excluded.
            if (startDate.Value != startDate.Value.Date)
            {
                startDate = new DateTimeOffset(startDate.Value.Date.AddDays(1), startDate.Value.Offset);
            }
            // The widened start is used only in the SQL prefilter, while the per-day loop still
            // begins at startDate. Going back two months lets lunar birthdays, whose stored month
            // and day can precede the solar window, reach the lunar check in C#.
            widenedStartDate = startDate.Value.AddMonths(-2);    // 평은/음력(최대 2달 후 날짜 역산)

            // An end with a time of day moves to the next midnight, so the partly covered last day
            // is included in the exclusive range.
            if (endDate.Value != endDate.Value.Date)
            {
                endDate = new DateTimeOffset(endDate.Value.Date.AddDays(1), endDate.Value.Offset);
            }

            // If the widened span covers every month and day, no MMdd filter is written. This is
            // the case when the span is at least 366 days, or exactly 365 days with the same month
            // and day at both ends.
            var isWidenedWholeYearPeriod = (endDate.Value - widenedStartDate.Value).Days >= 366
                || ((endDate.Value - widenedStartDate.Value).Days == 365 && endDate.Value.Month == widenedStartDate.Value.Month && endDate.Value.Day == widenedStartDate.Value.Day);

            // Crossing a year boundary means the window wraps past year end. Such a window needs
            // an OR of "from start" and "before end", while a window inside one year needs an AND.
            // For example, a widened start of MMdd 1101 and an end of 0210 keep birthdays at or
            // after 1101 or before 0210.
            var isWidenedYearCrossing = !isWidenedWholeYearPeriod && endDate.Value.Year != widenedStartDate.Value.Year;

            if (!isWidenedWholeYearPeriod)
            {
                if (isWidenedYearCrossing)
                {
                    // CONVERT style 12 yields yymmdd, and the last four characters are mmdd.
                    // Zero-padded mmdd strings compare as text in calendar order.
                    sqlBuilder.Append(@"
        AND
        (
            SUBSTRING(CONVERT(NVARCHAR, m.BirthDay, 12), LEN(CONVERT(NVARCHAR, m.BirthDay, 12)) - 3, 4) >= @StartDate
            OR
            SUBSTRING(CONVERT(NVARCHAR, m.BirthDay, 12), LEN(CONVERT(NVARCHAR, m.BirthDay, 12)) - 3, 4) < @EndDate
        )
");
                    command.Parameters.Add(CreateParameter(command, "@StartDate", DbType.String, widenedStartDate.Value.ToString("MMdd")));
                    command.Parameters.Add(CreateParameter(command, "@EndDate", DbType.String, endDate.Value.ToString("MMdd")));
                }
                else
                {
                    sqlBuilder.Append(@"
        AND SUBSTRING(CONVERT(NVARCHAR, m.BirthDay, 12), LEN(CONVERT(NVARCHAR, m.BirthDay, 12)) - 3, 4) >= @StartDate
");
                    command.Parameters.Add(CreateParameter(command, "@StartDate", DbType.String, widenedStartDate.Value.ToString("MMdd")));
                    sqlBuilder.Append(@"
        AND SUBSTRING(CONVERT(NVARCHAR, m.BirthDay, 12), LEN(CONVERT(NVARCHAR, m.BirthDay, 12)) - 3, 4) < @EndDate
");
                    command.Parameters.Add(CreateParameter(command, "@EndDate", DbType.String, endDate.Value.ToString("MMdd")));
                }
            }

            command.CommandText = sqlBuilder.ToString();
            var result = new List<Topic>();

            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var userKey = reader.GetInt32(0);
                    // A null bSolar counts as solar. Lunar birthdays get a "(-) " prefix on their
                    // description.
                    var isSolar = reader.IsDBNull(1) || Convert.ToBoolean(reader.GetValue(1));
                    var birthDay = reader.GetDateTime(2).Date;
                    string description = null;
                    if (isSolar)
                    {
                        // The description is the full birth date in the culture's short format,
                        // year included.
                        description = birthDay.ToString("d");
                    }
                    else
                    {
                        description = "(-) " + birthDay.ToString("d");
                    }

                    // Each day in [startDate, endDate) is tested. A solar birthday matches on its
                    // month and day directly, so 29 February appears only in leap years. For a
                    // lunar birthday, each day is converted to a lunar date and compared.
                    for (var dt = startDate.Value; dt < endDate.Value; dt = dt.AddDays(1))
                    {
                        if (isSolar)
                        {
                            if (birthDay.Month != dt.Month)
                            {
                                continue;
                            }

                            if (birthDay.Day != dt.Day)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            var converted = LunisolarDate.ConvertFromSolarDate(dt.Date);
                            if (birthDay.Month != converted.Month || birthDay.Day != converted.Day)
                            {
                                continue;
                            }
                        }

                        var dtDate = dt.Date;
                        // Every match becomes an all-day topic that spans exactly one day and
                        // carries a single user key.
                        result.Add(new Topic(true)
                        {
                            Type = TopicType.Birthday,
                            UserKeys = new int[] { userKey },
                            StartDate = dtDate,
                            EndDate = dtDate.AddDays(1),
                            Description = description,
                            IsAllDay = true,
                        });
                    }
                }
            }

            // Merges topics with the same day and the same description. The description includes
            // the full birth date and the lunar marker, so only users who share an exact birth
            // date and calendar kind end up in one topic.
            MergeDuplicatedTopics(result, (left, right) =>
            {
                return left.StartDate == right.StartDate && left.EndDate == right.EndDate
                    && left.Description == right.Description;
            });

            return result;
        }

        /// <summary>
        /// Gets real topics for the external data using with specified period.
        /// </summary>
        /// <param name="filter">The conditions to filter the results.</param>
        /// <returns>Real topics for the external data using with specified period.</returns>
        public IList<Topic> GetRealTopic(RealTopicFilter filter)
        {
            // Guests get no real topics at all, whatever the filter says.
            if (IsGuestMember())
            {
                return EmptyArray<Topic>.Value;
            }

            var topics = new List<Topic>();

            // A null Types means every type. Birthday is the only type this method produces.
            if (filter.Types == null || filter.Types.Value.HasFlag(TopicTypes.Birthday))
            {
                foreach (var birthdayTopic in GetBirthdayTopic(filter.StartDate, filter.EndDate))
                {
                    topics.Add(birthdayTopic);
                }
            }

            return topics;
        }

        public int GetCryptType()
        {
            // Checks INFORMATION_SCHEMA for a CD_Server table first. When the table is missing, 0
            // is returned and CD_Server is never queried, so a database without it does not raise
            // an error.
            var command = CreateCommand();
            command.CommandText = @"
SELECT TABLE_NAME 
FROM INFORMATION_SCHEMA.TABLES 
WHERE TABLE_NAME = 'CD_Server'
";
            using (var reader = command.ExecuteReader())
            {
                if (!reader.Read())
                {
                    return 0;
                }
                if (reader.IsDBNull(0))
                {
                    return 0;
                }
            }

            // The same command is reused with new text. It has no parameters, so nothing carries
            // over. Only the first row's CryptType is used, and a missing row or NULL gives 0.
            command.CommandText = @"
    SELECT CryptType
	    FROM CD_Server
";
            using (var reader = command.ExecuteReader())
            {
                if (!reader.Read())
                {
                    return 0;
                }
                else if (reader.IsDBNull(0))
                {
                    return 0;
                }
                else
                {
                    return reader.GetInt32(0);
                }
            }
        }
        #endregion
    }
}
