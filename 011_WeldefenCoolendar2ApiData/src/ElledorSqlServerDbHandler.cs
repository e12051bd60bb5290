/*
 * Maps GUID-identified users, groups, ranks and servers to integer keys stored in KM_* tables,
 * creating the mapping row on first use, and reads groups of the current server with optional
 * parent, search-word, sort and paging filters. Every constructor defers resolving the server key
 * into a Lazy, so the first read of ServerKey may query or insert rows. Group queries share one
 * filter builder that adds the server join and parameters to the same command. Rows whose GUID has
 * no mapped key yet are collected in lists parallel to the result and given keys through the batch
 * helper once the reader is closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Data.Properties;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class ElledorSqlServerDbHandler :
        SqlServerDbHandler,
        ICommunityDbHandler, ICoolendarDbHandler
    {
        private const int RootFolderParentKey = -1;
        private const int MaximumShortScheduleDays = 10;
        private const string SearchWordParamNamePrefix = "@SearchWord";
        /// <summary>
        /// Resolved only on the first read of ServerKey, not in the constructor; with isThreadSafe
        /// false the Lazy runs in its non-locking mode, and a factory exception is cached and
        /// rethrown on later reads.
        /// </summary>
        private Lazy<int> serverKey;
        public ElledorSqlServerDbHandler(string connectionString, Func<string> getDomainOrIpFunc) : base(connectionString)
        {
            if (getDomainOrIpFunc == null)
            {
                throw new ArgumentNullException("getDomainOrIpFunc");
            }
            // The delegate is called inside the factory, so the host name is read when ServerKey
            // is first used, not when the handler is built.
            serverKey = new Lazy<int>(() => CreateOrGetServerKey(getDomainOrIpFunc()), false);
        }
        public ElledorSqlServerDbHandler(string connectionString, string domainOrIp) : base(connectionString)
        {
            // No null check here: a null domainOrIp only fails on the first ServerKey read, when
            // CreateOrGetServerKey(string) throws ArgumentNullException.
            serverKey = new Lazy<int>(() => CreateOrGetServerKey(domainOrIp), false);
        }
        public ElledorSqlServerDbHandler(string connectionString, Func<Guid> getServerGuidFunc) : base(connectionString)
        {
            if (getServerGuidFunc == null)
            {
                throw new ArgumentNullException("getServerGuidFunc");
            }
            serverKey = new Lazy<int>(() => CreateOrGetServerKey(getServerGuidFunc()), false);
        }
        public ElledorSqlServerDbHandler(string connectionString, Guid serverGuid) : base(connectionString)
        {
            serverKey = new Lazy<int>(() => CreateOrGetServerKey(serverGuid), false);
        }
        public ElledorSqlServerDbHandler(string connectionString, Func<int> getServerKey) : base(connectionString)
        {
            if (getServerKey == null)
            {
                throw new ArgumentNullException("getServerKey");
            }
            serverKey = new Lazy<int>(() => getServerKey(), false);
        }
        public ElledorSqlServerDbHandler(string connectionString, int serverKey) : base(connectionString)
        {
            this.serverKey = new Lazy<int>(() => serverKey, false);
        }
        public int ServerKey { get { return serverKey.Value; } }
        #region KeyMap table
        #region Primitive operation
        /// <summary>
        /// Returns null when the GUID has no row, because ExecuteScalar yields null for an empty
        /// result; otherwise the key column is converted to int.
        /// </summary>
        private int? GetKeyMapTableKey(string tableName, string keyFieldName, string guidFieldName, Guid guid)
        {
            var command = CreateCommand();
            command.CommandText =
@"
    SELECT " + keyFieldName + @" FROM " + ToSafeTableName(tableName) + @" WHERE " + guidFieldName + @" = @Guid
";
            command.Parameters.Add(CreateParameter(command, "@Guid", DbType.Guid, guid));
            var result = command.ExecuteScalar();
            if (result == null)
            {
                return null;
            }
            return Convert.ToInt32(result);
        }
        /// <summary>
        /// Inserts only the GUID, so the key column must be filled by the database. SQL error
        /// number 2601 is swallowed and every other SqlException propagates, letting the caller
        /// re-read the row afterwards.
        /// </summary>
        private void CreateKeyMapTableKey(string tableName, string guidFieldName, Guid guid)
        {
            var command = CreateCommand();
            command.CommandText =
@"
    INSERT INTO " + ToSafeTableName(tableName) + @"(" + guidFieldName + @") VALUES(@Guid)
";
            command.Parameters.Add(CreateParameter(command, "@Guid", DbType.Guid, guid));
            try
            {
                command.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                if (e.Number != 2601)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Look up, insert if absent, then look up again; the second read returns whatever row
        /// exists after the insert, whichever caller created it.
        /// </summary>
        private int CreateOrGetKeyMapTableKey(string tableName, string keyFieldName, string guidFieldName, Guid guid)
        {
            var key = GetKeyMapTableKey(tableName, keyFieldName, guidFieldName, guid);
            if (key != null)
            {
                return key.Value;
            }
            CreateKeyMapTableKey(tableName, guidFieldName, guid);
            key = GetKeyMapTableKey(tableName, keyFieldName, guidFieldName, guid);
            return key.Value;
        }
        /// <summary>
        /// Fills keys for a list of optional GUIDs: index i of guids is passed to setter with its
        /// key, and null entries are skipped without calling setter. The cache is shared across
        /// calls so each distinct GUID costs at most one database round trip.
        /// </summary>
        private void CreateOrGetKeyMapTableKey(SortedList<Guid, int> cachedKeys, List<Guid?> guids, Action<int, int> setter, Func<Guid, int> createOrGetKey)
        {
            if (cachedKeys == null)
            {
                throw new ArgumentNullException("cachedKeys");
            }
            if (guids == null)
            {
                throw new ArgumentNullException("guids");
            }
            if (setter == null)
            {
                throw new ArgumentNullException("setter");
            }
            if (createOrGetKey == null)
            {
                throw new ArgumentNullException("createOrGetKey");
            }
            for (var i = 0; i < guids.Count; ++i)
            {
                if (guids[i] != null)
                {
                    var index = cachedKeys.IndexOfKey(guids[i].Value);
                    if (index != -1)
                    {
                        // IndexOfKey gives the position in the sorted list, and ElementAt reads
                        // that same pair back to get its value.
                        setter(i, cachedKeys.ElementAt(index).Value);
                    }
                    else
                    {
                        var key = createOrGetKey(guids[i].Value);
                        // Adding after the lookup keeps the cache free of duplicate keys, since
                        // SortedList.Add throws on a key already present.
                        cachedKeys.Add(guids[i].Value, key);
                        setter(i, key);
                    }
                }
            }
        }
        #endregion
        #region Key{Get|Create|CreateOrGet}{Folder|Role|User|Group|Rank|Server}Key
        public int CreateOrGetUserKey(Guid userGuid)
        {
            return CreateOrGetKeyMapTableKey("KM_UserKeys", "UserKey", "K_MemberID", userGuid);
        }
        private void CreateOrGetUserKey(SortedList<Guid, int> cachedKeys, List<Guid?> userGuids, Action<int, int> setter)
        {
            CreateOrGetKeyMapTableKey(cachedKeys, userGuids, setter, CreateOrGetUserKey);
        }
        public int CreateOrGetGroupKey(Guid groupGuid)
        {
            return CreateOrGetKeyMapTableKey("KM_GroupKeys", "GroupKey", "K_GroupID", groupGuid);
        }
        private void CreateOrGetGroupKey(SortedList<Guid, int> cachedKeys, List<Guid?> groupGuids, Action<int, int> setter)
        {
            CreateOrGetKeyMapTableKey(cachedKeys, groupGuids, setter, CreateOrGetGroupKey);
        }
        public int CreateOrGetRankKey(Guid rankGuid)
        {
            return CreateOrGetKeyMapTableKey("KM_RankKeys", "RankKey", "K_RankID", rankGuid);
        }
        private void CreateOrGetRankKey(SortedList<Guid, int> cachedKeys, List<Guid?> rankGuids, Action<int, int> setter)
        {
            CreateOrGetKeyMapTableKey(cachedKeys, rankGuids, setter, CreateOrGetRankKey);
        }
        public int CreateOrGetServerKey(Guid serverGuid)
        {
            return CreateOrGetKeyMapTableKey("KM_ServerKeys", "ServerKey", "K_ServerID", serverGuid);
        }
        /// <summary>
        /// The domain is lowercased before the comparison, so "Host" and "host" match the same
        /// CD_CoolendarDomains row.
        /// </summary>
        public int CreateOrGetServerKey(string domainOrIp)
        {
            if (domainOrIp == null)
            {
                throw new ArgumentNullException("domainOrIp");
            }
            var command = CreateCommand();
            command.CommandText =
@"
    SELECT K_ServerID, bUse
        FROM CD_CoolendarDomains
    WHERE Domain = @DomainOrIp
";
            command.Parameters.Add(CreateParameter(command, "@DomainOrIp", DbType.String, domainOrIp.ToLower()));
            Guid serverGuid;
            using (var reader = command.ExecuteReader())
            {
                // Only the first matching row is read; no row throws ArgumentException with the
                // S_NoDomainOrIp message.
                if (!reader.Read())
                {
                    throw new ArgumentException(string.Format(Resources.S_NoDomainOrIp, domainOrIp));
                }
                // A row with bUse false is refused with its own message instead of being mapped to
                // a key.
                if (!reader.GetBoolean(1))
                {
                    throw new ArgumentException(string.Format(Resources.S_DisabledDomainOrIp, domainOrIp));
                }
                serverGuid = reader.GetGuid(0);
            }
            // The server GUID found for the domain then goes through the same create-or-get
            // mapping as a GUID passed in directly.
            return CreateOrGetServerKey(serverGuid);
        }
        /// <summary>
        /// Tries three sources in order: the ASP.NET request URL, the WCF web Host header, and
        /// finally the To address of the incoming WCF message.
        /// </summary>
        protected static string LocalDomainOrIp
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    return HttpContext.Current.Request.Url.Host;
                }
                if (WebOperationContext.Current != null)
                {
                    var hostInHttpHeader = WebOperationContext.Current.IncomingRequest.Headers[HttpRequestHeader.Host];
                    if (!string.IsNullOrWhiteSpace(hostInHttpHeader))
                    {
                        // The Host header may carry a port; "host:8080" becomes "host". An empty
                        // result after cutting falls through to the message header.
                        var portIndex = hostInHttpHeader.IndexOf(':');
                        if (portIndex != -1)
                        {
                            hostInHttpHeader = hostInHttpHeader.Substring(0, portIndex);
                        }
                        if (!string.IsNullOrWhiteSpace(hostInHttpHeader))
                        {
                            return hostInHttpHeader;
                        }
                    }
                }
                return OperationContext.Current.IncomingMessageHeaders.To.Host;
            }
        }
        #endregion
        #endregion
        #region Identity table
        /// <summary>
        /// Inserts a row with only the default Dummy value into the given table and returns
        /// GetScopeIdentity, so the identity must be read right after this insert.
        /// </summary>
        private int CreateIdentity(string tableName)
        {
            if (tableName == null)
            {
                throw new ArgumentNullException("tableName");
            }
            var command = CreateCommand();
            command.CommandText =
@"
    INSERT INTO " + tableName + @"(Dummy) VALUES(DEFAULT)
";
            command.ExecuteNonQuery();
            return GetScopeIdentity();
        }
        #endregion
        #region GetKeyFrom{Table}Key
        /// <summary>
        /// ExecuteScalar returns null when no row has this key, which the cast turns into a null
        /// Guid?.
        /// </summary>
        private Guid? GetServerGuid(int serverKey)
        {
            using (var command = CreateCommand())
            {
                command.CommandText =
@"
    SELECT K_ServerID FROM KM_ServerKeys
        WHERE ServerKey = @ServerKey
";
                command.Parameters.Add(CreateParameter(command, "@ServerKey", DbType.Int32, serverKey));
                return (Guid?)command.ExecuteScalar();
            }
        }
        /// <summary>
        /// Same pattern as GetServerGuid: an unknown user key yields null rather than an exception.
        /// </summary>
        private Guid? GetUserGuid(int userKey)
        {
            using (var command = CreateCommand())
            {
                command.CommandText =
@"
    SELECT K_MemberID FROM KM_UserKeys
        WHERE UserKey = @UserKey
";
                command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
                return (Guid?)command.ExecuteScalar();
            }
        }
        #endregion
        #region Helpers for search condition with search words
        private void BeginSearchConditionsForQuery(StringBuilder builder, IDbCommand command, IList<string> parsedSearchWords)
        {
            for (int i = 0; i < parsedSearchWords.Count; ++i)
            {
                command.Parameters.Add(CreateParameter(command, SearchWordParamNamePrefix + i, DbType.String, "%" + ToLikeLiteral(parsedSearchWords[i]) + "%"));
            }
            builder.Append(
@"
    AND
    (
        1 <> 1
"
                );
        }
        private void AddSearchConditionsForQuery(StringBuilder builder, IList<string> parsedSearchWords, string dbFieldName)
        {
            // Starting the inner group with 1 = 1 lets every word be appended with a uniform AND.
            builder.Append(
@"
            OR
            (
                1 = 1
");
            for (int i = 0; i < parsedSearchWords.Count; ++i)
            {
                // The field name is inserted into the SQL text as given; the word itself only
                // travels through its parameter.
                builder.AppendFormat(
@"
                AND
                {0} LIKE {1} {2}
",
                        dbFieldName,
                        SearchWordParamNamePrefix + i,
                        GetLikeEscapeExpression());
            }
            builder.Append(
@"
            )
"
                );
        }
        /// <summary>
        /// Closes the group opened in BeginSearchConditionsForQuery; without it the statement has
        /// an unmatched parenthesis.
        /// </summary>
        private void EndSearchConditionsForQuery(StringBuilder builder)
        {
            builder.Append(
@"
    )
"
                );
        }
        #endregion
        #region Commmunity related
        #region Group
        /// <summary>
        /// Wraps a query that already yields a RowNum column and keeps rows Index+1 through
        /// Index+Count. Example: Index 20 and Count 10 return RowNum 21 to 30.
        /// </summary>
        private string CreatePagingQueryForSqlServer2005(IDbCommand command, string sqlWithRowNum, Range range)
        {
            var sql =
@"
SELECT
	MasterRowNums.*
FROM
(
" + sqlWithRowNum +
@")
	MasterRowNums
WHERE
	RowNum BETWEEN @RangeIndex + 1 AND @RangeIndex + @RangeCount
ORDER BY
	RowNum
";
            command.Parameters.Add(CreateParameter(command, "@RangeIndex", DbType.Int32, range.Index));
            command.Parameters.Add(CreateParameter(command, "@RangeCount", DbType.Int32, range.Count));
            return sql;
        }
        /// <summary>
        /// Builds the joins and WHERE text shared by the count and list queries, adding its
        /// parameters to the same command. The server join keeps only groups whose server GUID maps
        /// to ServerKey, which may trigger the lazy server lookup.
        /// </summary>
        private void AppendGetGroupGetGroupCountWhere(IDbCommand command, StringBuilder sqlBuilder, GroupFilter filter)
        {
            sqlBuilder.Append(
@"
            INNER JOIN KM_ServerKeys s
                ON s.ServerKey = @ServerKey AND s.K_ServerID = g.K_ServerID
");
            command.Parameters.Add(CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));
            if (filter.ParentKey != null)
            {
                // A concrete parent is matched through its mapped key; the root case instead
                // requires a null parent GUID and is the only branch that opens a WHERE clause.
                if (!filter.IsRootParentKey)
                {
                    sqlBuilder.Append(
@"
            INNER JOIN KM_GroupKeys k
                ON k.GroupKey = @ParentKey AND k.K_GroupID = g.K_GroupID_P
");
                    command.Parameters.Add(CreateParameter(command, "@ParentKey", DbType.Int32, filter.ParentKey.Value));
                }
                else
                {
                    sqlBuilder.Append(
@"
    WHERE g.K_GroupID_P IS NULL
");
                }
            }
            // A null result from ParseSearchWords means no word filter at all.
            var parsedSearchWords = ParseSearchWords(filter.SearchWords);
            if (parsedSearchWords != null)
            {
                // Chooses AND or WHERE depending on whether the root branch has already written a
                // WHERE.
                if (filter.IsRootParentKey)
                {
                    sqlBuilder.Append(
@"
    AND
    (
        1 = 1
");
                }
                else
                {
                    sqlBuilder.Append(
@"
    WHERE
    (
        1 = 1
");
                }
                for (var i = 0; i < parsedSearchWords.Count; ++i)
                {
                    var commandParamName = SearchWordParamNamePrefix + i;
                    // Each word is ANDed, so a group name must contain every word; word text is
                    // escaped by ToLikeLiteral and wrapped in % for a substring match.
                    sqlBuilder.AppendFormat(
@"
        AND
        g.GroupName LIKE {0} {1}
",
                            commandParamName,
                            GetLikeEscapeExpression());
                    command.Parameters.Add(CreateParameter(command, commandParamName, DbType.String, "%" + ToLikeLiteral(parsedSearchWords[i]) + "%"));
                }
                sqlBuilder.Append(
@"
    )
");
            }
        }

        /// <summary>
        /// Uses the same filter builder as the list queries, so the count matches the rows they can
        /// return before paging.
        /// </summary>
        public int GetGroupCount(GroupFilter filter)
        {
            var command = CreateCommand();
            var builder = new StringBuilder();
            builder.Append(
@"
    SELECT COUNT(g.K_GroupID) FROM CD_Group g
");
            AppendGetGroupGetGroupCountWhere(command, builder, filter);
            command.CommandText = builder.ToString();
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Pages on the client: TOP fetches Index+Count rows, the first Index are skipped, and
        /// reading stops after Count. Example: Index 20 and Count 10 give TOP 30, skip 20, keep 10.
        /// </summary>
        protected IList<Group> GetGroupForSqlServer2000(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null)
        {
            var command = CreateCommand();
            var builder = new StringBuilder();
            builder.AppendFormat(
@"
    SELECT {0} k2.GroupKey, g.K_GroupID, k3.GroupKey ParentKey, g.K_GroupID_P, g.GroupName, g.Position
        FROM CD_Group g
            LEFT OUTER JOIN KM_GroupKeys k2
                ON k2.K_GroupID = g.K_GroupID
            LEFT OUTER JOIN KM_GroupKeys k3
                ON k3.K_GroupID = g.K_GroupID_P
", range != null ? ToTopExpression(range.Index + range.Count) : ""
                );
            AppendGetGroupGetGroupCountWhere(command, builder, filter);
            builder.Append(
@"
    ORDER BY
");
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case GroupSortTarget.Name:
                        builder.Append("g.GroupName ");
                        builder.Append(ToSqlKeyword(sort.Direction));
                        // K_GroupID breaks ties between equal names so the order, and thus any
                        // page, stays the same between calls.
                        builder.Append(", g.K_GroupID ");
                        break;
                    default:
                        throw new InvalidOperationException("Unknown GroupSortTarget");
                }
            }
            else
            {
                builder.Append("g.K_ServerID, g.K_GroupID ");
            }
            command.CommandText = builder.ToString();
            var groups = new List<Group>();
            var personalKeys = new List<Guid?>();
            var parentKeys = new List<Guid?>();
            using (var reader = command.ExecuteReader())
            {
                if (range != null)
                {
                    SkipRecord(reader, range.Index);
                }
                int fetchCount = 0;
                while (reader.Read())
                {
                    ++fetchCount;
                    // fetchCount exceeding Count ends the loop after exactly Count groups have
                    // been built.
                    if (range != null && fetchCount > range.Count)
                    {
                        break;
                    }
                    var group = new Group
                    {
                        Name = reader.GetString(4),
                        Priority = Int32.MaxValue - reader.GetInt32(5)
                    };
                    // A null joined key means this group's GUID has no KM_GroupKeys row yet; its
                    // GUID is queued and a null placeholder keeps personalKeys aligned with
                    // groups.
                    if (!reader.IsDBNull(0))
                    {
                        group.Key = reader.GetInt32(0);
                        personalKeys.Add(null);
                    }
                    else
                    {
                        personalKeys.Add(reader.GetGuid(1));
                    }
                    if (!reader.IsDBNull(2))
                    {
                        group.ParentKey = reader.GetInt32(2);
                        parentKeys.Add(null);
                    }
                    else
                    {
                        // A group with no parent GUID queues null, so no key is created and
                        // ParentKey stays unset.
                        parentKeys.Add(reader.IsDBNull(3) ? (Guid?)null : reader.GetGuid(3));
                    }
                    groups.Add(group);
                }
            }
            // Keys are created only after the reader is disposed, so the insert and select
            // commands of the helper do not run while the reader is still open. One cache serves
            // both passes, so a GUID that is both a group and a parent is resolved once.
            var createdKeys = new SortedList<Guid, int>();
            CreateOrGetGroupKey(createdKeys, personalKeys, (index, key) =>
            {
                groups[index].Key = key;
            });
            CreateOrGetGroupKey(createdKeys, parentKeys, (index, key) =>
            {
                groups[index].ParentKey = key;
            });
            return groups;
        }

        /// <summary>
        /// Pages on the server: ROW_NUMBER is computed with the chosen order inside the inner
        /// query, and the outer paging query keeps only the requested rows.
        /// </summary>
        protected IList<Group> GetGroupForSqlServer2005(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null)
        {
            // WHERE ~ で s に影響がでるのでまとめる
            var command = CreateCommand();
            var builder = new StringBuilder();
            builder.Append(
@"
    SELECT k2.GroupKey, g.K_GroupID, k3.GroupKey ParentKey, g.K_GroupID_P, g.GroupName, g.Position,
        ROW_NUMBER() OVER
        (
            ORDER BY
"
                );
            // The sort must sit inside OVER because RowNum is what the paging and final ORDER BY
            // use; the tie-breaker keeps RowNum stable between calls.
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case GroupSortTarget.Name:
                        builder.Append("g.GroupName ");
                        builder.Append(ToSqlKeyword(sort.Direction));
                        builder.Append(", g.K_GroupID ");
                        break;
                    default:
                        throw new InvalidOperationException("Unknown GroupSortTarget");
                }
            }
            else
            {
                builder.Append("g.K_ServerID, g.K_GroupID ");
            }
            builder.Append(
@"
        ) RowNum
     FROM CD_Group g
        LEFT OUTER JOIN KM_GroupKeys k2
            ON k2.K_GroupID = g.K_GroupID
        LEFT OUTER JOIN KM_GroupKeys k3
            ON k3.K_GroupID = g.K_GroupID_P
"
            );
            AppendGetGroupGetGroupCountWhere(command, builder, filter);
            // Without a range, the inner query is ordered by RowNum and every matching row comes back.
            command.CommandText = (range != null ? CreatePagingQueryForSqlServer2005(command, builder.ToString(), range) : builder.ToString() + " ORDER BY RowNum ");
            var groups = new List<Group>();
            var personalKeys = new List<Guid?>();
            var parentKeys = new List<Guid?>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Rows arrive already limited to the page, so unlike the SQL Server 2000
                    // variant nothing is skipped or counted here.
                    var group = new Group(true)
                    {
                        Name = reader.GetString(4),
                        Priority = Int32.MaxValue - reader.GetInt32(5)
                    };
                    if (!reader.IsDBNull(0))
                    {
                        group.Key = reader.GetInt32(0);
                        personalKeys.Add(null);
                    }
                    else
                    {
                        personalKeys.Add(reader.GetGuid(1));
                    }
                    if (!reader.IsDBNull(2))
                    {
                        group.ParentKey = reader.GetInt32(2);
                        parentKeys.Add(null);
                    }
                    else
                    {
                        parentKeys.Add(reader.IsDBNull(3) ? (Guid?)null : reader.GetGuid(3));
                    }
                    groups.Add(group);
                }
            }
            // Same deferred key creation as the SQL Server 2000 variant: queued GUIDs receive keys
            // after the reader closes, with one shared cache for groups and parents.
            var createdKeys = new SortedList<Guid, int>();
            CreateOrGetGroupKey(createdKeys, personalKeys, (index, key) =>
            {
                groups[index].Key = key;
            });
            CreateOrGetGroupKey(createdKeys, parentKeys, (index, key) =>
            {
                groups[index].ParentKey = key;
            });
            return groups;
        }
        #endregion
        #endregion
    }
}
