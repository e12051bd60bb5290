/*
 * Reads groups, ranks and users for the server identified by ServerKey from a SQL Server database,
 * turning rows into Group, Rank and User objects. For rank and user lists, a shared helper appends
 * the server join and the filter conditions to a query the caller has started. The count methods
 * use the same helper, so counts and lists apply identical conditions. Each list has two paging
 * variants: one fetches TOP Index + Count rows and skips rows on the client, the other numbers
 * rows with ROW_NUMBER and pages in SQL. Rows whose record has no integer key yet are queued as
 * GUIDs in a list kept index-aligned with the results, and a later CreateOrGet…Key call writes
 * integer keys back through a callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.Collections;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class ElledorSqlServerDbHandler : SqlServerDbHandler, ICommunityDbHandler, ICoolendarDbHandler
    {
        #region グループ取得

        /// <summary>
        /// Filtered, ranged and sorted group listing whose body a derived class supplies; only the
        /// key-list overload below is implemented here.
        /// </summary>
        public abstract IList<Group> GetGroup
        (
            GroupFilter filter,
            Range range = null,
            Sort<GroupSortTarget> sort = null
        );

        #endregion

        #region コンテンツ取得

        /// <summary>
        /// <paramref name="groupKeys"/> で指定したグループの情報を取得する
        /// </summary>
        /// <param name="groupKeys">
        /// グループキー
        /// </param>
        /// <exception cref="DataAccessException">
        /// データへのアクセス中にエラーが発生しました
        /// </exception>
        /// <returns>
        /// <paramref name="groupKeys"/> で指定したグループの情報
        /// </returns>
        public IList<Group> GetGroup(IList<int> groupKeys)
        {
            IDbCommand command = CreateCommand();
            // The keys are inlined through ToInExpression rather than bound as parameters. The
            // INNER JOIN drops keys with no CD_Group row, so fewer groups than keys can come back.
            // With no ORDER BY, rows follow the database's order, not the order of groupKeys. The
            // LEFT JOIN to k2 gives a NULL ParentKey either when the parent has no integer key row
            // yet or when there is no parent.
            command.CommandText = string.Format(@"
    SELECT k.GroupKey, k2.GroupKey ParentKey, g.K_GroupID_P, g.GroupName, g.Position
        FROM KM_GroupKeys k
            INNER JOIN CD_Group g
                ON g.K_GroupID = k.K_GroupID
			LEFT OUTER JOIN KM_GroupKeys k2
				ON k2.K_GroupID = g.K_GroupID_P
    WHERE k.GroupKey IN ({0})
", ToInExpression(groupKeys));
            // parentKeys gets exactly one entry per group, in the same order, so an index into it
            // is also an index into groups; a GUID entry means the parent still needs an integer
            // key, null means there is nothing to resolve.
            List<Group> groups = new List<Group>();
            List<Guid?> parentKeys = new List<Guid?>();
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    #region データの読み出し
                    // Position is stored inverted, as Priority = Int32.MaxValue - Position:
                    // Position 0 gives 2147483647 and Position 5 gives 2147483642, so a larger
                    // Position means a lower Priority.
                    Group group = new Group
                    (
                        true
                    )
                    {
                        Key = reader.GetInt32(0),
                        ParentKey = null,
                        Name = reader.GetString(3),
                        Priority = Int32.MaxValue - reader.GetInt32(4),
                    };
                    groups.Add(group);
                    // There are three cases: a parent key exists (set it and queue null), a parent
                    // GUID exists without a key (queue the GUID), or there is no parent because
                    // K_GroupID_P is NULL (queue null and leave ParentKey null).
                    if (reader.IsDBNull(1))
                        parentKeys.Add(reader.IsDBNull(2) ? null : new Guid?(reader.GetGuid(2)));
                    else
                    {
                        group.ParentKey = reader.GetInt32(1);
                        parentKeys.Add(null);
                    }
                    #endregion
                }
            }
            // This runs after the reader is disposed. The callback receives an index into
            // parentKeys and writes the key to the group at that same index, which is why the two
            // lists must stay aligned.
            CreateOrGetGroupKey
            (
                new SortedList<Guid, int>(),
                parentKeys,
                (index, key) => groups[index].ParentKey = key
            );
            return groups;
        }

        #endregion

        #region ランク取得

        /// <summary>
        /// Filtered, ranged and sorted rank listing for a derived class to implement; the protected
        /// GetRankForSqlServer2000 and GetRankForSqlServer2005 below take the same parameters.
        /// </summary>
        public abstract IList<Rank> GetRank
        (
            RankFilter filter,
            Range range = null,
            Sort<RankSortTarget> sort = null
        );

        /// <summary>
        /// Appends everything between FROM CD_Rank r and ORDER BY and adds the matching parameters
        /// to command. The caller must already have written the FROM clause with alias r and must
        /// add ordering only afterwards. GetRankCount and both listing methods share it, which
        /// keeps counts and pages consistent.
        /// </summary>
        private void AppendGetRankGetRankCountWhere(IDbCommand command, StringBuilder sqlBuilder, RankFilter filter)
        {
            // Restricts ranks to the current server: the INNER JOIN matches only when
            // KM_ServerKeys maps @ServerKey to the rank's K_ServerID.
            sqlBuilder.Append(@"
            INNER JOIN KM_ServerKeys s
                ON s.ServerKey = @ServerKey AND s.K_ServerID = r.K_ServerID
");
            command.Parameters.Add(CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));
            // With no ParentKey, ranks at every level are returned. A non-root ParentKey is
            // applied as a join on the parent's key row and opens no WHERE; the root case opens
            // WHERE with the IS NULL test instead.
            if (filter.ParentKey != null)
            {
                if (!filter.IsRootParentKey)
                {
                    sqlBuilder.Append(@"
            INNER JOIN KM_RankKeys k
                ON k.RankKey = @ParentKey AND k.K_RankID = r.K_RankID_P
");
                    command.Parameters.Add(CreateParameter(command, "@ParentKey", DbType.Int32, filter.ParentKey.Value));
                }
                else
                {
                    sqlBuilder.Append(@"
    WHERE r.K_RankID_P IS NULL
");
                }
            }

            // A null result means no search condition is added at all.
            IList<string> searchWords = ParseSearchWords(filter.SearchWords);

            if (searchWords != null)
            {
                // The choice between WHERE and AND looks only at IsRootParentKey: AND continues
                // the WHERE r.K_RankID_P IS NULL written above for the root case. The 1 = 1 lets
                // every word's condition start with AND.
                if (!filter.IsRootParentKey)
                    sqlBuilder.Append(@"
    WHERE
    (
        1 = 1
");
                else
                    sqlBuilder.Append(@"
    AND
    (
        1 = 1
");
                // Every word must match. For example, the words "red" and "team" add two
                // r.RankName LIKE conditions named SearchWordParamNamePrefix + 0 and + 1, bound to
                // "%red%" and "%team%" after ToLikeLiteral, each followed by the clause from
                // GetLikeEscapeExpression.
                for (int i = 0; i < searchWords.Count; i++)
                {
                    string paramName = SearchWordParamNamePrefix + i;
                    sqlBuilder.AppendFormat(@"
        AND
        r.RankName LIKE {0} {1}
",
                            paramName,
                            GetLikeEscapeExpression()
                        );
                    command.Parameters.Add(CreateParameter
                    (
                        command,
                        paramName,
                        DbType.String,
                        "%" + ToLikeLiteral(searchWords[i]) + "%"
                    ));
                }
                sqlBuilder.Append(@"
    )
");
            }
        }

        /// <summary>
        /// Counts ranks under the same server, parent and search-word conditions as the listing
        /// methods; the ExecuteScalar result is converted to int.
        /// </summary>
        public int GetRankCount(RankFilter filter)
        {
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT COUNT(r.K_RankID) FROM CD_Rank r
");
            AppendGetRankGetRankCountWhere(command, sqlBuilder, filter);
            command.CommandText = sqlBuilder.ToString();
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Paging without ROW_NUMBER: the query asks for the first Index + Count rows with TOP, and
        /// the reader then skips Index of them. For example, Index 20 and Count 10 give TOP 30,
        /// skip 20 and keep rows 21 to 30.
        /// </summary>
        protected IList<Rank> GetRankForSqlServer2000
        (
            RankFilter filter,
            Range range = null,
            Sort<RankSortTarget> sort = null
        )
        {
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            #region クエリ構築
            // The LEFT JOINs keep ranks that have no KM_RankKeys row yet (k2.RankKey NULL) and
            // ranks whose parent has none (k3.RankKey NULL). K_RankID and K_RankID_P are selected
            // so those GUIDs can be resolved afterwards.
            sqlBuilder.AppendFormat(@"
    SELECT {0} k2.RankKey, r.K_RankID, k3.RankKey ParentKey, r.K_RankID_P, r.RankName, r.Position
        FROM CD_Rank r
            LEFT OUTER JOIN KM_RankKeys k2
                ON k2.K_RankID = r.K_RankID
            LEFT OUTER JOIN KM_RankKeys k3
                ON k3.K_RankID = r.K_RankID_P
",
                range == null ? "" : ToTopExpression(range.Index + range.Count)
            );

            // The filter goes after the joins and before ORDER BY; its aliases s and k do not
            // clash with r, k2 and k3 here.
            AppendGetRankGetRankCountWhere(command, sqlBuilder, filter);

            sqlBuilder.Append(@"
    ORDER BY
");
            // K_RankID is added after the sort column as a tiebreaker, so ranks with equal names
            // keep a fixed order and TOP plus skip cut the same pages on each call. Any Target
            // other than Name throws InvalidOperationException before the query runs. Without a
            // sort, rows are ordered by server, then by rank ID.
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case RankSortTarget.Name:
                        sqlBuilder.Append(@"r.RankName ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(@", r.K_RankID ");
                        break;
                    default: throw new InvalidOperationException("Unknown RankSortTarget");
                }
            }
            else
                sqlBuilder.Append(@"r.K_ServerID, r.K_RankID ");

            command.CommandText = sqlBuilder.ToString();
            #endregion

            // personalKeys and parentKeys each get one entry per kept rank, in rank order; a GUID
            // entry marks a key still to resolve, and null marks one already set or absent.
            List<Rank> ranks = new List<Rank>();
            List<Guid?> personalKeys = new List<Guid?>();
            List<Guid?> parentKeys = new List<Guid?>();
            using (IDataReader reader = command.ExecuteReader())
            {
                // Skipping must happen before the read loop, so that fetchCount counts only the rows
                // that are returned.
                if (range != null)
                    SkipRecord(reader, range.Index);
                int fetchCount = 0;
                while (reader.Read())
                {
                    fetchCount++;
                    // fetchCount is raised before the check, so the loop stops at row Count + 1, and
                    // exactly Count rows are kept.
                    if (range != null && fetchCount > range.Count)
                        break;

                    #region データの読み出し
                    Rank rank = new Rank
                    {
                        Name = reader.GetString(4),
                        Priority = Int32.MaxValue - reader.GetInt32(5)
                    };
                    // When the rank has no key row, its GUID K_RankID is queued and Key stays
                    // unset until CreateOrGetRankKey fills it in.
                    if (reader.IsDBNull(0))
                        personalKeys.Add(reader.GetGuid(1));
                    else
                    {
                        rank.Key = reader.GetInt32(0);
                        personalKeys.Add(null);
                    }
                    // Same three-way parent handling as in GetGroup: a known key, a GUID to
                    // resolve, or no parent.
                    if (reader.IsDBNull(2))
                        parentKeys.Add(reader.IsDBNull(3) ? null : new Guid?(reader.GetGuid(3)));
                    else
                    {
                        rank.ParentKey = reader.GetInt32(2);
                        parentKeys.Add(null);
                    }
                    ranks.Add(rank);
                    #endregion
                }
            }
            {
                // One SortedList instance is passed to both calls, so any entries the first call
                // leaves in it are visible to the second; Key is resolved first, ParentKey second.
                var addingKeys = new SortedList<Guid, int>();
                CreateOrGetRankKey(addingKeys, personalKeys, (index, key) => ranks[index].Key = key); // ※ メソッドの有効範囲にはアノニマスメソッドが含まれているため、ranks は取り込まれる
                CreateOrGetRankKey(addingKeys, parentKeys, (index, key) => ranks[index].ParentKey = key);
                return ranks;
            }
        }

        /// <summary>
        /// Paging is done in SQL: the ordering is written into ROW_NUMBER() OVER, and the finished
        /// query goes with range to CreatePagingQueryForSqlServer2005, so no rows are skipped on
        /// the client.
        /// </summary>
        protected IList<Rank> GetRankForSqlServer2005
        (
            RankFilter filter,
            Range range = null,
            Sort<RankSortTarget> sort = null
        )
        {
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            #region クエリ構築
            sqlBuilder.Append(@"
    SELECT k2.RankKey, r.K_RankID, k3.RankKey ParentKey, r.K_RankID_P, r.RankName, r.Position,
        ROW_NUMBER() OVER
        (
            ORDER BY
");
            // The sort switch sits inside the OVER clause, before FROM, because ROW_NUMBER needs
            // its ORDER BY there. It applies the same K_RankID tiebreaker and the same exception
            // for unknown targets as the SQL Server 2000 variant.
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case RankSortTarget.Name:
                        sqlBuilder.Append(@"r.RankName ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(@", r.K_RankID ");
                        break;
                    default: throw new InvalidOperationException("Unknown RankSortTarget");
                }
            }
            else
                sqlBuilder.Append(@"r.K_ServerID, r.K_RankID ");

            // Closes the OVER clause and names the row number RowNum, which both the plain ORDER
            // BY and the paging query below rely on.
            sqlBuilder.Append(@"
        ) RowNum
     FROM CD_Rank r
        LEFT OUTER JOIN KM_RankKeys k2
            ON k2.K_RankID = r.K_RankID
        LEFT OUTER JOIN KM_RankKeys k3
            ON k3.K_RankID = r.K_RankID_P
");

            // The filter adds its joins and WHERE after these joins. Without a range, ORDER BY
            // RowNum makes the output follow the chosen ordering. With a range, the SQL, command
            // and range go to CreatePagingQueryForSqlServer2005.
            AppendGetRankGetRankCountWhere(command, sqlBuilder, filter);

            // ページング
            command.CommandText = range == null ?
                sqlBuilder.ToString() + " ORDER BY RowNum" :
                CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range);
            #endregion

            // These are the same index-aligned key lists as in the SQL Server 2000 variant; every
            // row the reader returns is kept, since paging already happened in the query.
            var ranks = new List<Rank>();
            var personalKeys = new List<Guid?>();
            var parentKeys = new List<Guid?>();
            #region データの読み出し
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    #region データの読み出し
                    Rank rank = new Rank
                    (
                        true
                    )
                    {
                        Name = reader.GetString(4),
                        Priority = Int32.MaxValue - reader.GetInt32(5)
                    };
                    if (reader.IsDBNull(0))
                        personalKeys.Add(reader.GetGuid(1));
                    else
                    {
                        rank.Key = reader.GetInt32(0);
                        personalKeys.Add(null);
                    }
                    if (reader.IsDBNull(2))
                        parentKeys.Add(reader.IsDBNull(3) ? null : new Guid?(reader.GetGuid(3)));
                    else
                    {
                        rank.ParentKey = reader.GetInt32(2);
                        parentKeys.Add(null);
                    }
                    ranks.Add(rank);
                    #endregion
                }
            }
            #endregion

            {
                // As above, one SortedList serves both resolution passes, Key first and ParentKey
                // second.
                var addingKeys = new SortedList<Guid, int>();
                CreateOrGetRankKey(addingKeys, personalKeys, (index, key) => ranks[index].Key = key); // ※ メソッドの有効範囲にはアノニマスメソッドが含まれているため、ranks は取り込まれる
                CreateOrGetRankKey(addingKeys, parentKeys, (index, key) => ranks[index].ParentKey = key);
                return ranks;
            }
        }

        /// <summary>
        /// <paramref name="rankKeys"/> で指定したランクの情報を取得する
        /// </summary>
        /// <param name="rankKeys">
        /// ランクキー
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="rankKeys"/> に <b>null</b> が指定されています
        /// </exception>
        /// <exception cref="DataAccessException">
        /// データへのアクセス中にエラーが発生しました
        /// </exception>
        /// <returns>
        /// <paramref name="rankKeys"/> で指定したランクの情報
        /// </returns>
        public IList<Rank> GetRank(IList<int> rankKeys)
        {
            // Null and empty inputs are settled before any query: null throws, and an empty list
            // returns EmptyArray<Rank>.Value without touching the database.
            if (rankKeys == null)
                throw new ArgumentNullException("rankKeys");
            if (rankKeys.Count == 0)
                return EmptyArray<Rank>.Value;
            
            IDbCommand command = CreateCommand();
            // Keys with no CD_Rank row are dropped by the INNER JOIN, so the result can be shorter
            // than rankKeys. It follows the database's row order, not the order of rankKeys.
            command.CommandText = string.Format(@"
    SELECT k.RankKey, k2.RankKey ParentKey, r.K_RankID_P, r.RankName, r.Position
        FROM KM_RankKeys k
            INNER JOIN CD_Rank r
                ON r.K_RankID = k.K_RankID
			LEFT OUTER JOIN KM_RankKeys k2
				ON k2.K_RankID = r.K_RankID_P
    WHERE k.RankKey IN ({0})
", ToInExpression(rankKeys));
            List<Rank> ranks = new List<Rank>();
            List<Guid?> parentKeys = new List<Guid?>();
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    #region データの読み出し
                    // Priority is the inverted Position, as in GetGroup; Key comes straight from
                    // the IN match, so only ParentKey can need resolving.
                    Rank rank = new Rank
                    (
                        true
                    )
                    {
                        Key = reader.GetInt32(0),
                        ParentKey = null,
                        Name = reader.GetString(3),
                        Priority = Int32.MaxValue - reader.GetInt32(4)
                    };
                    ranks.Add(rank);
                    if (reader.IsDBNull(1))
                        parentKeys.Add(reader.IsDBNull(2) ? null : new Guid?(reader.GetGuid(2)));
                    else
                    {
                        rank.ParentKey = reader.GetInt32(1);
                        parentKeys.Add(null);
                    }
                    #endregion
                }
            }
            // Fills in ParentKey for ranks whose parent had only a GUID; the callback's index
            // points into both parentKeys and ranks.
            CreateOrGetRankKey
            (
                new SortedList<Guid, int>(),
                parentKeys,
                (index, key) => ranks[index].ParentKey = key
            );
            return ranks;
        }

        #endregion

        #region ユーザ取得

        /// <summary>
        /// Maps a login ID to an integer user key. It returns null if no member with Status 1 and
        /// that MemberID exists on this server, the stored UserKey if there is one, and otherwise
        /// the result of CreateOrGetUserKey for the member's GUID.
        /// </summary>
        public int? GetUserKey(string userId)
        {
            IDbCommand command = CreateCommand();
            // Status = 1 matches how IsAvailable is read elsewhere in this class (Status == 1);
            // only the first returned row is read.
            command.CommandText = @"
    SELECT m.K_MemberID, k.UserKey
	    FROM CD_Member m
		    LEFT OUTER JOIN KM_UserKeys k
			    ON k.K_MemberID = m.K_MemberID
		    INNER JOIN KM_ServerKeys s
			    ON s.K_ServerID = m.K_ServerID AND s.ServerKey = @ServerKey
    WHERE m.Status = 1 AND m.MemberID = @UserId
";
            command.Parameters.Add(CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));
            command.Parameters.Add(CreateParameter(command, "@UserId", DbType.String, userId));

            Guid memberId;
            // CreateOrGetUserKey is called only after the using block has disposed the reader.
            using (IDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                    return null;
                if (!reader.IsDBNull(1))
                    return reader.GetInt32(1);
                memberId = reader.GetGuid(0);
            }
            return CreateOrGetUserKey(memberId);
        }

        /// <summary>
        /// Appends joins and a WHERE clause after FROM CD_Member m and adds their parameters;
        /// GetUserCount and both listing methods share it. WHERE 1 = 1 lets each optional condition
        /// start with AND.
        /// </summary>
        private void AppendGetUserGetUserCountWhere(IDbCommand command, StringBuilder sqlBuilder, UserFilter filter)
        {
            sqlBuilder.Append(@"
            INNER JOIN KM_ServerKeys s
                ON s.ServerKey = @ServerKey AND s.K_ServerID = m.K_ServerID
");
            command.Parameters.Add(CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));

            if (filter.GroupKey != null)
            {
                // The subquery turns the public GroupKey into K_GroupID. If no such key exists it
                // yields NULL, the join condition is never true, and no users match. Only members
                // with a CD_Relation row for that group pass.
                sqlBuilder.Append(@"
		    INNER JOIN CD_Relation r
			    ON r.K_GroupID = 
                    (
                        SELECT K_GroupID
                            FROM KM_GroupKeys
                        WHERE GroupKey = @GroupKey
                    )
				    AND r.K_MemberID = m.K_MemberID
");
                command.Parameters.Add(CreateParameter(command, "@GroupKey", DbType.Int32, filter.GroupKey.Value));
            }

            sqlBuilder.Append(@"
    WHERE 1 = 1
");

            if (filter.IsAdmin != null)
            {
                sqlBuilder.Append(@"
        AND m.bAdmin = @IsAdmin
");
                command.Parameters.Add(CreateParameter(command, "@IsAdmin", DbType.Boolean, filter.IsAdmin.Value));
            }
            // IsAvailable maps to Status 1 or 0, so true selects Status 1 and false selects only
            // Status 0, not other Status values.
            if (filter.IsAvailable != null)
            {
                sqlBuilder.Append(@"
        AND m.Status = @IsAvailable
");
                command.Parameters.Add(CreateParameter(command, "@IsAvailable", DbType.Int32, filter.IsAvailable.Value ? 1 : 0));
            }
            // Gender is stored inverted relative to IsMan: IsMan true binds @Gender false, and the
            // readers set IsMan = !Gender, so both directions agree.
            if (filter.IsMan != null)
            {
                sqlBuilder.Append(@"
        AND m.Gender = @Gender
");
                command.Parameters.Add(CreateParameter(command, "@Gender", DbType.Boolean, !filter.IsMan.Value));
            }

            // When there are words, the search conditions are opened, added for m.MemberID and/or
            // m.MemberName according to the SearchTargets flags, and closed. Begin and End run
            // even if neither flag is set.
            IList<string> searchWords = ParseSearchWords(filter.SearchWords);

            if (searchWords != null)
            {
                BeginSearchConditionsForQuery(sqlBuilder, command, searchWords);
                if (filter.SearchTargets.HasFlag(UserSearchTargets.Id))
                    AddSearchConditionsForQuery(sqlBuilder, searchWords, "m.MemberID");
                if (filter.SearchTargets.HasFlag(UserSearchTargets.Name))
                    AddSearchConditionsForQuery(sqlBuilder, searchWords, "m.MemberName");
                EndSearchConditionsForQuery(sqlBuilder);
            }
        }

        /// <summary>
        /// 指定の条件に合致するユーザ数を取得します。
        /// </summary>
        /// <param name="filter">
        /// 取得対象を選択する条件
        /// </param>
        /// <exception cref="DataAccessException">
        /// データへのアクセス中にエラーが発生しました
        /// </exception>
        /// <returns>
        /// ユーザ数
        /// </returns>
        public int GetUserCount(UserFilter filter)
        {
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            // COUNT runs over the same joins and conditions as the listing queries.
            sqlBuilder.Append(@"
    SELECT COUNT(m.K_MemberID)
        FROM CD_Member m
");
            AppendGetUserGetUserCountWhere(command, sqlBuilder, filter);
            command.CommandText = sqlBuilder.ToString();
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Uses TOP-and-skip paging as in GetRankForSqlServer2000: Index 0 and Count 50 fetch TOP
        /// 50, skip nothing and keep all 50.
        /// </summary>
        protected IList<User> GetUserForSqlServer2000
        (
            UserFilter filter,
            Range range = null,
            Sort<UserSortTarget> sort = null
        )
        {
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            #region クエリ構築
            // The LEFT JOIN keeps members that have no KM_UserKeys row yet; for them k.UserKey is
            // NULL, and K_MemberID is used to resolve a key later.
            sqlBuilder.AppendFormat(@"
    SELECT {0} k.UserKey, m.K_MemberID, m.MemberID, m.MemberName, m.Description, m.bAdmin, m.Status, m.Gender
        FROM CD_Member m
            LEFT OUTER JOIN KM_UserKeys k
                ON k.K_MemberID = m.K_MemberID
",
                range == null ? "" : ToTopExpression(range.Index + range.Count)
            );

            // The filter's aliases s and r do not clash with m and k in this query.
            AppendGetUserGetUserCountWhere(command, sqlBuilder, filter);

            sqlBuilder.Append(@"
    ORDER BY
");
            // Both sort targets add K_MemberID as a tiebreaker, so members with the same ID or
            // name keep one order across pages; any other target throws before the query runs.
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
                    default: throw new InvalidOperationException("Unknown UserSortTarget");
                }
            }
            else
                sqlBuilder.Append(@"m.K_ServerID, m.K_MemberID ");

            command.CommandText = sqlBuilder.ToString();
            #endregion

            List<User> users = new List<User>();
            List<Guid?> personalKeys = new List<Guid?>();
            using (IDataReader reader = command.ExecuteReader())
            {
                if (range != null)
                    SkipRecord(reader, range.Index);
                int fetchCount = 0;
                while (reader.Read())
                {
                    // As in the rank variant, at most Count rows are kept after Index rows have
                    // been skipped.
                    fetchCount++;
                    if (range != null && fetchCount > range.Count)
                        break;

                    #region データの読み出し
                    // IsAvailable is true only for Status 1, a NULL Description becomes null, and
                    // IsMan inverts the Gender bit.
                    User user = new User
                    {
                        Id = reader.GetString(2),
                        Name = reader.GetString(3),
                        Description = reader.IsDBNull(4) ? null : reader.GetString(4),
                        IsAdmin = reader.GetBoolean(5),
                        IsAvailable = reader.GetInt32(6) == 1,
                        IsMan = !reader.GetBoolean(7)
                    };
                    // Unkeyed members queue their GUID, so the user list and personalKeys stay
                    // index-aligned.
                    if (reader.IsDBNull(0))
                        personalKeys.Add(reader.GetGuid(1));
                    else
                    {
                        user.Key = reader.GetInt32(0);
                        personalKeys.Add(null);
                    }
                    users.Add(user);
                    #endregion
                }
            }
            // A new SortedList is passed, since only one resolution pass is made for users.
            CreateOrGetUserKey(new SortedList<Guid, int>(), personalKeys, (index, key) => users[index].Key = key); // ※ メソッドの有効範囲にはアノニマスメソッドが含まれているため、users は取り込まれる
            return users;
        }

        /// <summary>
        /// Paging runs in SQL through ROW_NUMBER, with the same sort rules and filter as the SQL
        /// Server 2000 variant.
        /// </summary>
        protected IList<User> GetUserForSqlServer2005
        (
            UserFilter filter,
            Range range = null,
            Sort<UserSortTarget> sort = null
        )
        {
            IDbCommand command = CreateCommand();
            StringBuilder sqlBuilder = new StringBuilder();
            #region クエリ構築
            sqlBuilder.Append(@"
    SELECT k.UserKey, m.K_MemberID, m.MemberID, m.MemberName, m.Description, m.bAdmin, m.Status, m.Gender,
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
                    default: throw new InvalidOperationException("Unknown UserSortTarget");
                }
            }
            else
                sqlBuilder.Append(@"m.K_ServerID, m.K_MemberID ");

            // RowNum is named here for the ORDER BY or the paging query built below.
            sqlBuilder.Append(@"
        ) RowNum
     FROM CD_Member m
        LEFT OUTER JOIN KM_UserKeys k
            ON k.K_MemberID = m.K_MemberID
");

            // Without a range the output is ordered by RowNum; with a range,
            // CreatePagingQueryForSqlServer2005 builds the final query.
            AppendGetUserGetUserCountWhere(command, sqlBuilder, filter);

            // ページング
            command.CommandText = range == null ?
                sqlBuilder.ToString() + " ORDER BY RowNum" :
                CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range);
            #endregion

            var users = new List<User>();
            var personalKeys = new List<Guid?>();
            #region データの読み出し
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    #region データの読み出し
                    User user = new User
                    (
                        true
                    )
                    {
                        Id = reader.GetString(2),
                        Name = reader.GetString(3),
                        Description = reader.IsDBNull(4) ? null : reader.GetString(4),
                        IsAdmin = reader.GetBoolean(5),
                        IsAvailable = reader.GetInt32(6) == 1,
                        IsMan = !reader.GetBoolean(7)
                    };
                    if (reader.IsDBNull(0))
                        personalKeys.Add(reader.GetGuid(1));
                    else
                    {
                        user.Key = reader.GetInt32(0);
                        personalKeys.Add(null);
                    }
                    users.Add(user);
                    #endregion
                }
            }
            #endregion
            // Every member returned by the paged query is kept, and keys for unkeyed members are
            // written back by index.
            CreateOrGetUserKey(new SortedList<Guid, int>(), personalKeys, (index, key) => users[index].Key = key); // ※ メソッドの有効範囲にはアノニマスメソッドが含まれているため、users は取り込まれる
            return users;
        }

        #endregion
    }
}
