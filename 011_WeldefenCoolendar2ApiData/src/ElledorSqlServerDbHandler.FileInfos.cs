/*
 * Reads and writes file metadata rows in CL2_FileInfos and their links to calendars, schedules,
 * tasks and folders in CL2_FileLinks, building SQL text with StringBuilder and running it through
 * commands from CreateCommand. The filtered list and the count share one WHERE builder,
 * AppendGetFileInfoGetFileInfoCountWhere, so both apply the same server, security, link, owner,
 * size, upload and name-search conditions. Two list variants page results differently: one asks
 * for TOP Index+Count rows and skips the rest on the client, the other numbers rows with
 * ROW_NUMBER and pages in SQL. Each query's rows are turned into FileInfo or FileLink objects by a
 * reader helper that expects a fixed column order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class ElledorSqlServerDbHandler : Weldefen.CoolendarCommonApi.Data.SqlServerDbHandler, ICommunityDbHandler
    {
        #region FileInfo 관련

        /// <summary>
        /// Subclasses supply the filtered, sorted and paged listing; the protected SQL Server 2000
        /// and 2005 methods below build that query from the shared WHERE builder and reader helper.
        /// </summary>
        public abstract IList<FileInfo> GetFileInfo(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Range range = null, Sort<FileInfoSortTarget> sort = null);

        #region GetFileInfo 구현 코드

        /// <summary>
        /// Appends the WHERE clause and adds its parameters to the same command, so the SQL text
        /// and the parameter list must be built together on one command. Conditions are ANDed in a
        /// fixed order, and many OR groups start from the always-false "1 &lt;&gt; 1" so each
        /// optional branch can simply begin with OR.
        /// </summary>
        private void AppendGetFileInfoGetFileInfoCountWhere(IDbCommand command, StringBuilder sqlBuilder, FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null)
        {
            sqlBuilder.Append(@"
        WHERE f.ServerKey = @ServerKey
");

            // ServerKey is always the first condition, so every listing and count is limited to
            // this server's rows.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));

            // A request for files linked to a given target that also demands IsLinked == false
            // cannot match anything.
            if (filter.LinkTarget != null)
            {
                if (filter.IsLinked != null && filter.IsLinked == false)
                {
                    // The always-false condition makes the result empty or the count 0; returning
                    // here skips all later conditions and parameters, which are then irrelevant.
                    sqlBuilder.Append(@"
            AND 1 <> 1
");

                    return;
                }
            }

            // The security block is added only when at least one key set is given; a null filter
            // or one with all three keys null adds no access restriction.
            if (securityFilter != null && (securityFilter.CalendarKeys != null || securityFilter.GroupKeys != null || securityFilter.UserKey != null))
            {
                // Opens an OR group seeded with "1 <> 1"; a file passes if it matches any branch
                // appended below, and if no branch is added the group stays false.
                sqlBuilder.Append(@"
            AND
            (
                1 <> 1
");

                if (securityFilter.UserKey != null)
                {
                    // Files owned directly by the user pass regardless of their links.
                    sqlBuilder.AppendFormat(@"
                OR
                f.OwnerKey = {0}
", securityFilter.UserKey.Value);
                }

                // Calendar-link access is checked only with group or user keys; CalendarKeys alone
                // do not grant access through calendar links.
                if (securityFilter.GroupKeys != null || securityFilter.UserKey != null)
                {
                    // Opens an EXISTS over the file's calendar links, again with an always-false
                    // seed so the group and user tests below can each add an OR.
                    sqlBuilder.AppendFormat(@"
                OR
                (
				    EXISTS
				    (
                        SELECT {0} l.FileInfoKey
                            FROM CL2_FileLinks l
                        WHERE l.FileInfoKey = f.FileInfoKey
                            AND l.TargetType = '{1}'
                            AND
                            (
                                1 <> 1
", ToTopExpression(1), FileLinkTargetTypeHelper.ConvertToString(FileLinkTargetType.Calendar));

                    if (securityFilter.GroupKeys != null)
                    {
                        // A calendar link passes when the linked calendar is shared with any of
                        // the given groups.
                        sqlBuilder.AppendFormat(@"
                                OR
                                EXISTS
                                (
                                    SELECT {0} CalendarKey FROM CL2_CalendarSharedGroups
                                        WHERE CalendarKey = l.TargetKey AND GroupKey IN ({1})
                                )
", ToTopExpression(1), ToInExpression(securityFilter.GroupKeys));
                    }

                    if (securityFilter.UserKey != null)
                    {
                        // For the user, a calendar link passes if the user created the link, owns
                        // the calendar, or has the calendar shared with them.
                        sqlBuilder.AppendFormat(@"
                                OR
                                (
                                    l.OwnerKey = {0}
                                )
                                OR
                                EXISTS
                                (
                                    SELECT CalendarKey FROM CL2_Calendars
                                        WHERE CalendarKey = l.TargetKey AND OwnerKey = {0}
                                )
                                OR
                                EXISTS
                                (
                                    SELECT CalendarKey FROM CL2_CalendarSharedUsers
                                        WHERE CalendarKey = l.TargetKey AND UserKey = {0}
                                )
", securityFilter.UserKey.Value);
                    }

                    // Closes the calendar-link condition list, the EXISTS subquery and its OR
                    // group, in that order.
                    sqlBuilder.AppendFormat(@"
                        )
				    )
                )
");
                }

                // The schedule-link EXISTS is emitted whenever the security block is, because
                // CalendarKeys, GroupKeys and UserKey can each grant access through a schedule.
                sqlBuilder.AppendFormat(@"
                OR
                (
				    EXISTS
				    (
                        SELECT {0} l.FileInfoKey
                            FROM CL2_FileLinks l
                        WHERE l.FileInfoKey = f.FileInfoKey
                            AND l.TargetType = '{1}'
                            AND
                            (
                                1 <> 1
", ToTopExpression(1), FileLinkTargetTypeHelper.ConvertToString(FileLinkTargetType.Schedule));

                if (securityFilter.CalendarKeys != null)
                {
                    // A schedule link passes when the schedule belongs to any of the given
                    // calendars through CL2_ScheduleCalendars.
                    sqlBuilder.AppendFormat(@"
                                OR
                                EXISTS
                                (
                                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
                                        WHERE ScheduleKey = l.TargetKey AND CalendarKey IN ({1})
                                )
", ToTopExpression(1), ToInExpression(securityFilter.CalendarKeys));
                }

                if (securityFilter.GroupKeys != null)
                {
                    // A schedule link passes when the schedule is shared with any of the given
                    // groups.
                    sqlBuilder.AppendFormat(@"
                                OR
                                EXISTS
                                (
                                    SELECT {0} ScheduleKey FROM CL2_ScheduleSharedGroups
                                        WHERE ScheduleKey = l.TargetKey AND GroupKey IN ({1})
                                )
", ToTopExpression(1), ToInExpression(securityFilter.GroupKeys));
                }

                if (securityFilter.UserKey != null)
                {
                    // For the user, a schedule link passes if the user created the link, owns the
                    // schedule, or has it shared with them.
                    sqlBuilder.AppendFormat(@"
                                OR
                                (
                                    l.OwnerKey = {0}
                                )
                                OR
                                EXISTS
                                (
                                    SELECT ScheduleKey FROM CL2_Schedules
                                        WHERE ScheduleKey = l.TargetKey AND OwnerKey = {0}
                                )
                                OR
                                EXISTS
                                (
                                    SELECT ScheduleKey FROM CL2_ScheduleSharedUsers
                                        WHERE ScheduleKey = l.TargetKey AND UserKey = {0}
                                )
", securityFilter.UserKey.Value);
                }

                // Closes the schedule condition list, its EXISTS and its OR group.
                sqlBuilder.AppendFormat(@"
                        )
				    )
                )
");

                // Task links are checked only for a user key, and grant access when the user
                // created the link or owns the task; no group or calendar test applies to tasks.
                if (securityFilter.UserKey != null)
                {
                    sqlBuilder.AppendFormat(@"
                OR
                (
				    EXISTS
				    (
                        SELECT {0} l.FileInfoKey
                            FROM CL2_FileLinks l
                        WHERE l.FileInfoKey = f.FileInfoKey
                            AND l.TargetType = '{1}'
                            AND
                            (
                                (
                                    l.OwnerKey = {2}
                                )
                                OR
                                EXISTS
                                (
                                    SELECT TaskKey FROM CL2_Tasks
                                        WHERE TaskKey = l.TargetKey AND OwnerKey = {2}
                                )
                            )
                    )
                )
", ToTopExpression(1), FileLinkTargetTypeHelper.ConvertToString(FileLinkTargetType.Task), securityFilter.UserKey.Value);
                }

                // Folder links follow the calendar pattern: group sharing or user ownership, link
                // creation or sharing, and only when group or user keys are given.
                if (securityFilter.GroupKeys != null || securityFilter.UserKey != null)
                {
                    sqlBuilder.AppendFormat(@"
                OR
                (
				    EXISTS
				    (
                        SELECT {0} l.FileInfoKey
                            FROM CL2_FileLinks l
                        WHERE l.FileInfoKey = f.FileInfoKey
                            AND l.TargetType = '{1}'
                            AND
                            (
                                1 <> 1
", ToTopExpression(1), FileLinkTargetTypeHelper.ConvertToString(FileLinkTargetType.Folder));

                    if (securityFilter.GroupKeys != null)
                    {
                        // A folder link passes when the folder is shared with any of the given
                        // groups.
                        sqlBuilder.AppendFormat(@"
                                OR
                                EXISTS
                                (
                                    SELECT {0} FolderKey FROM CL2_FolderSharedGroups
                                        WHERE FolderKey = l.TargetKey AND GroupKey IN ({1})
                                )
", ToTopExpression(1), ToInExpression(securityFilter.GroupKeys));
                    }

                    if (securityFilter.UserKey != null)
                    {
                        // For the user, a folder link passes if the user created the link, owns
                        // the folder, or has it shared with them.
                        sqlBuilder.AppendFormat(@"
                                OR
                                (
                                    l.OwnerKey = {0}
                                )
                                OR
                                EXISTS
                                (
                                    SELECT FolderKey FROM CL2_Folders
                                        WHERE FolderKey = l.TargetKey AND OwnerKey = {0}
                                )
                                OR
                                EXISTS
                                (
                                    SELECT FolderKey FROM CL2_FolderSharedUsers
                                        WHERE FolderKey = l.TargetKey AND UserKey = {0}
                                )
", securityFilter.UserKey.Value);
                    }

                    // Closes the folder condition list, its EXISTS and its OR group.
                    sqlBuilder.AppendFormat(@"
                        )
				    )
                )
");
                }

                // Closes the outer OR group opened after "AND (" above.
                sqlBuilder.Append(@"
            )
");
            }

            // Keeps only files that have at least one link of the requested type, and of the
            // requested key when one is given.
            if (filter.LinkTarget != null)
            {
                sqlBuilder.AppendFormat(@"
            AND
            EXISTS
            (
                SELECT {0} FileInfoKey FROM CL2_FileLinks
                    WHERE FileInfoKey = f.FileInfoKey
                        AND TargetType = @LinkTargetType
", ToTopExpression(1));

                // The target type goes in as a string parameter, converted by the same helper that
                // writes link rows.
                command.Parameters.Add(DbHandler.CreateParameter(command, "@LinkTargetType", DbType.String, FileLinkTargetTypeHelper.ConvertToString(filter.LinkTarget.Type)));

                // A null key means a link to any target of that type qualifies.
                if (filter.LinkTarget.Key != null)
                {
                    sqlBuilder.Append(@"
                        AND TargetKey = @LinkTargetKey
");

                    command.Parameters.Add(DbHandler.CreateParameter(command, "@LinkTargetKey", DbType.Int32, filter.LinkTarget.Key));
                }

                sqlBuilder.Append(@"
            )
");
            }

            // When LinkTarget is set, IsLinked false has already returned early and IsLinked true
            // is implied by the link EXISTS, so in practice this runs only without a LinkTarget.
            // Example: IsLinked = false gives "AND NOT EXISTS (...)", keeping files with no link
            // at all; true leaves the keyword empty.
            if (filter.IsLinked != null && (filter.LinkTarget == null || filter.IsLinked.Value == false))
            {
                sqlBuilder.AppendFormat(@"
            AND
            {0} EXISTS
            (
                SELECT {1} FileInfoKey FROM CL2_FileLinks
                    WHERE FileInfoKey = f.FileInfoKey
            )
", filter.IsLinked.Value ? "" : "NOT", ToTopExpression(1));
            }

            // Owner keys are written into the SQL as an IN list rather than as parameters.
            if (filter.OwnerKeys != null)
            {
                sqlBuilder.AppendFormat(@"
            AND f.OwnerKey IN ({0})
", ToInExpression(filter.OwnerKeys));
            }

            // Size bounds are inclusive; both together give a closed range such as 1024 <= Size <=
            // 4096.
            if (filter.MinimumSize != null)
            {
                sqlBuilder.Append(@"
            AND f.Size >= @MinimumSize
");

                command.Parameters.Add(DbHandler.CreateParameter(command, "@MinimumSize", DbType.Int64, filter.MinimumSize.Value));
            }

            if (filter.MaximumSize != null)
            {
                sqlBuilder.Append(@"
            AND f.Size <= @MaximumSize
");

                command.Parameters.Add(DbHandler.CreateParameter(command, "@MaximumSize", DbType.Int64, filter.MaximumSize.Value));
            }

            // Restricts to files whose IsUploaded flag equals the given value.
            if (filter.IsUploaded != null)
            {
                sqlBuilder.Append(@"
            AND f.IsUploaded = @IsUploaded
");

                command.Parameters.Add(DbHandler.CreateParameter(command, "@IsUploaded", DbType.Boolean, filter.IsUploaded.Value));
            }

            // The raw search text is split into words; a null result means no name search is
            // added.
            IList<string> searchWords = DbHandler.ParseSearchWords(filter.SearchWords);

            if (searchWords != null)
            {
                // Begin, Add and End must be called in this order to open, fill and close the
                // search condition on the file name column.
                BeginSearchConditionsForQuery(sqlBuilder, command, searchWords);
                AddSearchConditionsForQuery(sqlBuilder, searchWords, "f.Name");
                EndSearchConditionsForQuery(sqlBuilder);
            }
        }

        /// <summary>
        /// Counts with the same WHERE clause as the listing methods, so for equal filters the count
        /// agrees with the unpaged list length.
        /// </summary>
        public int GetFileInfoCount(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append(@"
    SELECT COUNT(f.FileInfoKey)
        FROM CL2_FileInfos f
");

            AppendGetFileInfoGetFileInfoCountWhere(command, sqlBuilder, filter, securityFilter);

            command.CommandText = sqlBuilder.ToString();

            // Convert.ToInt32 turns the scalar COUNT result into an int.
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// Maps reader rows to FileInfo objects, expecting columns in the order key, owner, name,
        /// size, uploaded flag, create date. Optional index and count do client-side paging for
        /// queries that could not page in SQL.
        /// </summary>
        private IList<FileInfo> ReadCommandOfGetFileInfo(IDbCommand command, int? index = null, int? count = null)
        {
            using (IDataReader dataReader = command.ExecuteReader())
            {
                if (index != null)
                {
                    // Discards the first index rows before any are mapped.
                    DbHandler.SkipRecord(dataReader, index.Value);
                }

                List<FileInfo> result = new List<FileInfo>();

                int counter = 0;

                while (dataReader.Read())
                {
                    // The counter rises before the test, so with count = 3 rows 1 to 3 are kept
                    // and the loop stops on reading the fourth.
                    ++counter;

                    if (count != null && counter > count.Value)
                    {
                        break;
                    }

                    // Each row is read by ordinal position, so any change to the SELECT column
                    // order must be mirrored here.
                    result.Add(new FileInfo(true)
                    {
                        Key = dataReader.GetInt32(0),
                        OwnerKey = dataReader.GetInt32(1),
                        Name = dataReader.GetString(2),
                        Size = dataReader.GetInt64(3),
                        IsUploaded = dataReader.GetBoolean(4),
                        CreateDate = new DateTimeOffset(dataReader.GetDateTime(5))
                    });
                }

                return result;
            }
        }

        #region SQL Server 2000 전용

        /// <summary>
        /// Paging uses TOP because this variant has no ROW_NUMBER; the server returns the first
        /// Index+Count rows and the reader drops the first Index of them.
        /// </summary>
        protected IList<FileInfo> GetFileInfoForSqlServer2000(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Range range = null, Sort<FileInfoSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            // Example: Index 20, Count 10 gives TOP 30; ReadCommandOfGetFileInfo then skips 20 and
            // keeps 10. With no range there is no TOP and all matching rows are read.
            sqlBuilder.AppendFormat(@"
    SELECT {0} f.FileInfoKey, f.OwnerKey, f.Name, f.Size, f.IsUploaded, f.CreateDate
        FROM CL2_FileInfos f
", range != null ? ToTopExpression(range.Index + range.Count) : "");

            AppendGetFileInfoGetFileInfoCountWhere(command, sqlBuilder, filter, securityFilter);

            sqlBuilder.Append(@"
    ORDER BY
");

            // Every ordering starts with f.ServerKey, so the same sort keys appear in this and the
            // ROW_NUMBER variant.
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case FileInfoSortTarget.Key:
                        sqlBuilder.Append(@"f.ServerKey, f.FileInfoKey ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        break;
                    // Sorting by name adds FileInfoKey DESC as a tie-breaker so rows with equal
                    // names keep a stable order across pages.
                    case FileInfoSortTarget.Name:
                        sqlBuilder.Append(@"f.ServerKey, f.Name ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(@", f.FileInfoKey DESC");
                        break;
                    default:
                        // Sort targets other than Key and Name are rejected before any query runs.
                        throw new InvalidOperationException("Unknown FileInfoSortTarget");
                }
            }
            else
            {
                // With no sort, no direction keyword is added, so SQL Server's default ascending
                // order applies.
                sqlBuilder.Append(@"f.ServerKey, f.FileInfoKey ");
            }

            command.CommandText = sqlBuilder.ToString();

            // The same range drives both the TOP value above and the client-side skip and take
            // here.
            return ReadCommandOfGetFileInfo(command, range == null ? null : (int?)range.Index, range == null ? null : (int?)range.Count);
        }

        #endregion

        #region SQL Server 2005 이상 전용

        /// <summary>
        /// Numbers every filtered row with ROW_NUMBER under the requested ordering so paging can
        /// happen inside SQL instead of on the client.
        /// </summary>
        protected IList<FileInfo> GetFileInfoForSqlServer2005(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Range range = null, Sort<FileInfoSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            // The ORDER BY inside OVER is built with the same rules as the other variant, so both
            // number rows the same way.
            sqlBuilder.Append(@"
    SELECT f.FileInfoKey, f.OwnerKey, f.Name, f.Size, f.IsUploaded, f.CreateDate,
        ROW_NUMBER() OVER
        (
            ORDER BY
");

            if (sort != null)
            {
                switch (sort.Target)
                {
                    case FileInfoSortTarget.Key:
                        sqlBuilder.Append(@"f.ServerKey, f.FileInfoKey ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        break;
                    case FileInfoSortTarget.Name:
                        sqlBuilder.Append(@"f.ServerKey, f.Name ");
                        sqlBuilder.Append(DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(@", f.FileInfoKey DESC");
                        break;
                    default:
                        throw new InvalidOperationException("Unknown FileInfoSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append(@"f.ServerKey, f.FileInfoKey ");
            }

            // The WHERE clause is appended after FROM, outside OVER, so rows are numbered only
            // after filtering.
            sqlBuilder.Append(@"
        ) RowNum
     FROM CL2_FileInfos f
");

            AppendGetFileInfoGetFileInfoCountWhere(command, sqlBuilder, filter, securityFilter);

            // Without a range, the numbered rows are returned ordered by RowNum, with no paging
            // wrapper.
            command.CommandText = range == null ? sqlBuilder.ToString() + @"
    ORDER BY RowNum
" : CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range);

            // The reader gets no index or count because the SQL already limits the rows returned.
            return ReadCommandOfGetFileInfo(command);
        }

        #endregion

        #endregion

        /// <summary>
        /// Looks rows up by FileInfoKey through an IN list; no ordering is requested, so rows come
        /// back in whatever order the server returns them.
        /// </summary>
        public IList<FileInfo> GetFileInfo(IList<int> fileInfoKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = string.Format(@"
    SELECT FileInfoKey, OwnerKey, Name, Size, IsUploaded, CreateDate
        FROM CL2_FileInfos
    WHERE FileInfoKey IN ({0})
", ToInExpression(fileInfoKeys));

            return ReadCommandOfGetFileInfo(command);
        }

        /// <summary>
        /// The new key comes from CreateIdentity with the named identity, not from an identity
        /// column on the table.
        /// </summary>
        private int CreateFileInfoKey()
        {
            return CreateIdentity("CL2_FileInfos_Identity");
        }

        /// <summary>
        /// Returns the generated key so the caller can link or edit the new row.
        /// </summary>
        public int AddFileInfo(int ownerKey, string name, long size, bool isUploaded, DateTime createDate)
        {
            // 총 2개의 쿼리에 나누어 수행하므로 트랜잭션이 주어졌다고 가정

            int fileInfoKey = CreateFileInfoKey();

            // The key is created by a separate call before this insert, which supplies FileInfoKey
            // explicitly along with this server's ServerKey.
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_FileInfos(ServerKey, FileInfoKey, OwnerKey, Name, Size, IsUploaded, CreateDate)
        VALUES(@ServerKey, @FileInfoKey, @OwnerKey, @Name, @Size, @IsUploaded, @CreateDate)
";

            command.Parameters.Add(DbHandler.CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@FileInfoKey", DbType.Int32, fileInfoKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Name", DbType.String, name));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Size", DbType.Int64, size));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@IsUploaded", DbType.Boolean, isUploaded));
            // The DateTime is stored as given; when read back it is wrapped into a DateTimeOffset
            // by ReadCommandOfGetFileInfo.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@CreateDate", DbType.DateTime, createDate));

            command.ExecuteNonQuery();

            return fileInfoKey;
        }

        /// <summary>
        /// Updates owner, name, size and upload flag only; ServerKey, FileInfoKey and CreateDate
        /// stay as they were.
        /// </summary>
        public bool EditFileInfo(int fileInfoKey, int ownerKey, string name, long size, bool isUploaded)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    UPDATE CL2_FileInfos
        SET OwnerKey = @OwnerKey,
            Name = @Name,
            Size = @Size,
            IsUploaded = @IsUploaded
    WHERE FileInfoKey = @FileInfoKey
";

            command.Parameters.Add(DbHandler.CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Name", DbType.String, name));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Size", DbType.Int64, size));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@IsUploaded", DbType.Boolean, isUploaded));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@FileInfoKey", DbType.Int32, fileInfoKey));

            // True when at least one row changed, false when no row has that key.
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Deletes every CL2_FileInfos row whose key is in the list and returns how many rows the
        /// statement removed; only this table is touched here.
        /// </summary>
        public int DeleteFileInfo(IList<int> fileInfoKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = string.Format(@"
    DELETE FROM CL2_FileInfos
        WHERE FileInfoKey IN ({0})
", ToInExpression(fileInfoKeys));

            return command.ExecuteNonQuery();
        }

        #endregion

        #region FileInfoLink 관련

        /// <summary>
        /// Maps rows to FileLink objects, expecting columns target type text, target key, file key,
        /// owner key and create date, with the same client-side skip and take as the FileInfo
        /// reader.
        /// </summary>
        private IList<FileLink> ReadCommandOfFileLink(IDbCommand command, int? index = null, int? count = null)
        {
            using (IDataReader dataReader = command.ExecuteReader())
            {
                if (index != null)
                {
                    DbHandler.SkipRecord(dataReader, index.Value);
                }

                List<FileLink> result = new List<FileLink>();

                int counter = 0;

                while (dataReader.Read())
                {
                    ++counter;

                    if (count != null && counter > count.Value)
                    {
                        break;
                    }

                    result.Add(new FileLink(true)
                    {
                        Key = new FileLinkKey(true)
                        {
                            Target = new FileLinkTarget(true)
                            {
                                Type = FileLinkTargetTypeHelper.ConvertFrom(dataReader.GetString(0)).Value,
                                Key = dataReader.GetInt32(1)
                            },
                            FileInfoKey = dataReader.GetInt32(2)
                        },
                        OwnerKey = dataReader.GetInt32(3),
                        CreateDate = new DateTimeOffset(dataReader.GetDateTime(4))
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Looks up exact links by parallel lists: entry i of each list forms one (type, target
        /// key, file key) triple, so targetKeys and fileInfoKeys must be at least as long as
        /// targetTypes.
        /// </summary>
        public IList<FileLink> GetFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys, IList<int> fileInfoKeys)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            // Starting with "1 <> 1" means empty lists return no rows, and each triple adds one OR
            // group.
            sqlBuilder.Append(@"
    SELECT TargetType, TargetKey, FileInfoKey, OwnerKey, CreateDate
        FROM CL2_FileLinks
    WHERE
        1 <> 1
");

            for (int i = 0; i < targetTypes.Count; ++i)
            {
                string parameterName = "@TargetType" + i;

                // Example: types [Calendar, Task], target keys [5, 9], file keys [100, 200] give
                // two groups using @TargetType0 and @TargetType1; the keys are written as literals
                // while types go in as parameters.
                sqlBuilder.AppendFormat(@"
        OR
        (TargetType = {0} AND TargetKey = {1} AND FileInfoKey = {2})
", parameterName, targetKeys[i], fileInfoKeys[i]);

                command.Parameters.Add(DbHandler.CreateParameter(command, parameterName, DbType.String, FileLinkTargetTypeHelper.ConvertToString(targetTypes[i])));
            }

            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfFileLink(command);
        }

        /// <summary>
        /// Like the three-list overload but matches by (type, target key) pairs only, returning
        /// every file linked to each target; targetKeys must be at least as long as targetTypes.
        /// </summary>
        public IList<FileLink> GetFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append(@"
    SELECT TargetType, TargetKey, FileInfoKey, OwnerKey, CreateDate
        FROM CL2_FileLinks
    WHERE 
        1 <> 1
");

            for (int i = 0; i < targetTypes.Count; ++i)
            {
                string parameterName = "@TargetType" + i;

                // One OR group per pair; each type parameter gets a numbered name so pairs do not
                // share a parameter.
                sqlBuilder.AppendFormat(@"
        OR
        (TargetType = {0} AND TargetKey = {1})
", parameterName, targetKeys[i]);

                command.Parameters.Add(DbHandler.CreateParameter(command, parameterName, DbType.String, FileLinkTargetTypeHelper.ConvertToString(targetTypes[i])));
            }

            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfFileLink(command);
        }

        #endregion
    }
}
