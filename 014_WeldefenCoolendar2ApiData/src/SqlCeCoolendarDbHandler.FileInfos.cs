/*
 * Reads and writes file records and their links in the CL2 tables, with file listing offered in
 * three variants that share one condition builder. GetFileInfoCount and the three list methods all
 * call AppendGetFileInfoGetFileInfoCountWhere with the same command that will later run the text,
 * because that helper both appends the WHERE clause and adds parameters to the command. The list
 * variants differ only in how they sort and page: TOP plus skipping in the reader, a ROW_NUMBER
 * ranking, or an appended paging clause. ReadCommandOfGetFileInfo and ReadCommandOfFileLink turn
 * rows into objects, while insert, update and delete act directly on CL2_FileInfos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Weldefen.CoolendarCommonApi.Data;
using Weldefen.Coolendar2Api.DataContracts;
using System.Data.SqlServerCe;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// SQLCE용 Coolendar Database 접근을 처리해주는 핸들러입니다.
    /// </summary>
    public abstract partial class SqlCeCoolendarDbHandler : Weldefen.CoolendarCommonApi.Data.SqlCeDbHandler, ICoolendarDbHandler
    {

        #region File
        /// <summary>
        /// 조회를 위한 Wherer 절을 샐성합니다. 
        /// </summary>
        /// <param name="command">사용할 DB 커멘드 객체</param>
        /// <param name="sqlBuilder">sql 문을 작성할 StringBuilder.</param>
        /// <param name="filter">조회 필터.</param>
        /// <param name="securityFilter">조회 보안 범위.</param>
        private void AppendGetFileInfoGetFileInfoCountWhere(IDbCommand command, StringBuilder sqlBuilder, Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.Coolendar2Api.DataContracts.FileInfoSecurityFilter securityFilter = null)
        {
            // Starting with the always-true 1 = 1 lets every condition below begin with AND. Each
            // block can then be added or left out on its own, without tracking whether it is the
            // first.
            sqlBuilder.Append(@"
        WHERE 1 = 1
");

            // 무조건 연결석이 없는 걸로 반환해야하는 조건.
            if (filter.LinkTarget != null && filter.IsLinked != null && filter.IsLinked == false)
            {
                // The always-false condition plus the immediate return makes the query match no
                // rows, so a count gives 0 and a list gives an empty result. No parameters are
                // added, and the security, link, owner, size, upload and search conditions are all
                // skipped.
                sqlBuilder.Append(@"
            AND 1 <> 1
");
                return;
            }

            #region 보안 필터
            // The security block opens only when at least one of calendar keys, group keys or user
            // key is set. With none of them set, or with a null security filter, no visibility
            // condition is added at all. Inside the block each rule is ORed onto the always-false
            // 1 <> 1 seed, so a file passes if any one rule admits it.
            if (securityFilter != null && (securityFilter.CalendarKeys != null || securityFilter.GroupKeys != null || securityFilter.UserKey != null))
            {
                sqlBuilder.Append(@"
            AND
            (
                1 <> 1
");

                // 자신의 파일은 모두 보여줌
                if (securityFilter.UserKey != null)
                {
                    // A file owned by the user passes whether or not it has any link rows.
                    sqlBuilder.AppendFormat(@"
                OR
                f.OwnerKey = {0}
", securityFilter.UserKey.Value);

                }


                // 이벤트 파일
                if (securityFilter.GroupKeys != null || securityFilter.UserKey != null)
                {
                    // Calendar links are visible through groups shared on the calendar the link
                    // points to, through the link owner, through the calendar owner, or through a
                    // user share of that calendar. Each is an OR inside the same EXISTS.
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
", ToTopExpression(1),FileLinkTargetTypeHelper.ConvertToString(Weldefen.Coolendar2Api.DataContracts.FileLinkTargetType.Calendar));

                    // Each sub-rule inside this EXISTS is also ORed onto a 1 <> 1 seed, so with
                    // only the user key set the group check is simply absent. Example: group keys
                    // 3 and 5 with no user key admit a calendar-linked file only if
                    // CL2_CalendarSharedGroups has a row for that calendar with group 3 or 5.
                    if (securityFilter.GroupKeys != null)
                    {
                        sqlBuilder.AppendFormat(@"
                                OR
                                EXISTS
                                (
                                    SELECT {0} CalendarKey FROM CL2_CalendarSharedGroups
                                        WHERE CalendarKey = l.TargetKey AND GroupKey IN ({1})
                                )
", ToTopExpression(1), DbHandler.ToInExpression(securityFilter.GroupKeys));
                    }

                    // One user key feeds three alternatives: the user created the link, owns the
                    // linked calendar, or is listed as a user share of it. The same value fills
                    // every {0}.
                    if (securityFilter.UserKey != null)
                    {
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

                    // This closes the inner OR group, the EXISTS and the outer parenthesis opened
                    // for the calendar rule. The three closings must stay paired with the openings
                    // in the block above.
                    sqlBuilder.AppendFormat(@"
                        )
				    )
                )
");
                }


                // 반복 이벤트 파일
                {
                    // The schedule rule is the only one with no guard, so it is always
                    // added once the security block is open. With only calendar keys set, calendar
                    // membership is the only way to see these files.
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
", ToTopExpression(1), FileLinkTargetTypeHelper.ConvertToString(Weldefen.Coolendar2Api.DataContracts.FileLinkTargetType.Schedule));

                    // Calendar keys are checked only against schedules. Links of the
                    // other target types never look at them.
                    if (securityFilter.CalendarKeys != null)
                    {
                        // Example: calendar keys 1 and 2 admit a schedule-linked file when any
                        // CL2_ScheduleCalendars row ties that schedule to calendar 1 or 2.
                        sqlBuilder.AppendFormat(@"
                                OR
                                EXISTS
                                (
                                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
                                        WHERE ScheduleKey = l.TargetKey AND CalendarKey IN ({1})
                                )
", ToTopExpression(1), DbHandler.ToInExpression(securityFilter.CalendarKeys));

                    }
                    // This checks group shares on the schedule itself, not on the calendars the
                    // schedule belongs to.
                    if (securityFilter.GroupKeys != null)
                    {
                        sqlBuilder.AppendFormat(@"
                                OR
                                EXISTS
                                (
                                    SELECT {0} ScheduleKey FROM CL2_ScheduleSharedGroups
                                        WHERE ScheduleKey = l.TargetKey AND GroupKey IN ({1})
                                )
", ToTopExpression(1), DbHandler.ToInExpression(securityFilter.GroupKeys));

                    }

                    // This mirrors the calendar rule: the link owner, the schedule owner, or a
                    // user share on the schedule.
                    if (securityFilter.UserKey != null)
                    {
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

                    // This closes the schedule alternatives, the EXISTS and the outer parenthesis,
                    // matching the openings above.
                    sqlBuilder.AppendFormat(@"
                        )
				    )
                )
");
                }


                // 할일 파일
                if (securityFilter.UserKey != null)
                {
                    // Task links are checked only when a user key is set, because no group or
                    // calendar rule exists for them. Unlike the other rules this EXISTS has no 1
                    // <> 1 seed, so the first alternative appended next must not start with OR.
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
", ToTopExpression(1), FileLinkTargetTypeHelper.ConvertToString(Weldefen.Coolendar2Api.DataContracts.FileLinkTargetType.Task));


                    // Only two alternatives apply to tasks: the user created the link or owns the
                    // task. There is no shared-user or shared-group check.
                    sqlBuilder.AppendFormat(@"
                                (
                                    l.OwnerKey = {0}
                                )
                                OR
                                EXISTS
                                (
                                    SELECT TaskKey FROM CL2_Tasks
                                        WHERE TaskKey = l.TargetKey AND OwnerKey = {0}
                                )
", securityFilter.UserKey.Value);

                    // This closes the task alternatives, the EXISTS and the outer parenthesis.
                    sqlBuilder.AppendFormat(@"
                            )
                    )
                )
");
                }



                // 폴더 파일
                if (securityFilter.GroupKeys != null || securityFilter.UserKey != null)
                {
                    // Folder links follow the same shape as calendar links: group shares on the
                    // folder, the link owner, the folder owner and user shares on the folder.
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
", ToTopExpression(1), FileLinkTargetTypeHelper.ConvertToString(Weldefen.Coolendar2Api.DataContracts.FileLinkTargetType.Folder));

                    if (securityFilter.GroupKeys != null)
                    {
                        sqlBuilder.AppendFormat(@"
                                OR
                                EXISTS
                                (
                                    SELECT {0} FolderKey FROM CL2_FolderSharedGroups
                                        WHERE FolderKey = l.TargetKey AND GroupKey IN ({1})
                                )
", ToTopExpression(1), DbHandler.ToInExpression(securityFilter.GroupKeys));
                    }

                    if (securityFilter.UserKey != null)
                    {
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

                    sqlBuilder.AppendFormat(@"
                        )
				    )
                )
");
                }

                // This closes the parenthesis opened after AND at the start of the security block.
                // Every rule above is ORed inside it.
                sqlBuilder.Append(@"
            )
");

            }
            #endregion

            #region 연결 필터
            // The link filter keeps only files with a link row of the requested type. When a
            // target key is also given, the link must point at that exact target. Unlike the
            // security rules, these values are passed as command parameters.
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
                // TargetType holds the string form of the enum, so the type is converted with the
                // same helper the security rules use.
                command.Parameters.Add(DbHandler.CreateParameter(command, "@LinkTargetType", DbType.String, FileLinkTargetTypeHelper.ConvertToString(filter.LinkTarget.Type)));

                if (filter.LinkTarget.Key != null)
                {
                    // Without a key, any target of the requested type qualifies; with key 42, only
                    // links to target 42 of that type do.
                    sqlBuilder.Append(@"
                        AND TargetKey = @LinkTargetKey
");
                    command.Parameters.Add(DbHandler.CreateParameter(command, "@LinkTargetKey", DbType.Int32, filter.LinkTarget.Key));
                }

                sqlBuilder.Append(@"
            )
");

            }

            // With no link target, IsLinked true keeps files with at least one link row of any
            // type, and false keeps files with none. The format argument places either an empty
            // string or NOT before EXISTS.
            if (filter.IsLinked != null && ((filter.LinkTarget != null && !filter.IsLinked.Value) || filter.LinkTarget == null))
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


            #endregion


            // Owner keys go into the text as an IN list built by ToInExpression, not as
            // parameters.
            if (filter.OwnerKeys != null)
            {
                sqlBuilder.AppendFormat(@"
            AND f.OwnerKey IN ({0})
", DbHandler.ToInExpression(filter.OwnerKeys));
            }

            // Minimum and maximum sizes are inclusive bounds and work alone or together. For
            // example, 100 and 500 keep sizes 100 through 500, and a minimum above the maximum
            // matches nothing.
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

            // IsUploaded is compared only when the filter sets it; a null value leaves both
            // uploaded and not-uploaded files in the result.
            if (filter.IsUploaded != null)
            {
                sqlBuilder.Append(@"
            AND f.IsUploaded = @IsUploaded
");
                command.Parameters.Add(DbHandler.CreateParameter(command, "@IsUploaded", DbType.Boolean, filter.IsUploaded.Value));
            }

            // When ParseSearchWords yields null, no name condition is added. Otherwise the three
            // search helpers must run in this order, with Begin also receiving the command, and
            // the words are matched against f.Name.
            IList<string> searchWords = ParseSearchWords(filter.SearchWords);
            if (searchWords != null)
            {
                BeginSearchConditionsForQuery(sqlBuilder, command, searchWords);
                AddSearchConditionsForQuery(sqlBuilder, searchWords, @"f.Name");
                EndSearchConditionsForQuery(sqlBuilder);
            }

        }

        /// <summary>
        /// 파일 정보의 수를 구합니다.
        /// </summary>
        /// <param name="filter">조회 조건.</param>
        /// <param name="securityFilter">조회 보안현황.</param>
        /// <returns></returns>
        public int GetFileInfoCount(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.Coolendar2Api.DataContracts.FileInfoSecurityFilter securityFilter = null)
        {
            // The count uses the same where builder as the list queries, so it counts the rows a
            // list query would match before paging. The builder adds parameters to this command,
            // so the text built here must be run by this same command.
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT COUNT(f.FileInfoKey)
        FROM CL2_FileInfos f
");
            AppendGetFileInfoGetFileInfoCountWhere(command, sqlBuilder, filter, securityFilter);

            command.CommandText = sqlBuilder.ToString();

            // COUNT yields one value, which Convert.ToInt32 turns into the result.
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>
        /// 쿼리 커멘드에서 <see cref="DataContracts.FileInfo"/>을 읽는 부분을 통합했습니다.
        /// </summary>
        /// <param name="command">쿼리 커멘드</param>
        /// <param name="index">생략.</param>
        /// <param name="count">생략.</param>
        /// <returns></returns>
        private IList<Weldefen.Coolendar2Api.DataContracts.FileInfo> ReadCommandOfGetFileInfo(IDbCommand command, int? index = null, int? count = null)
        {
            // Columns are read by position in the order of the SELECT lists: key, owner, name,
            // size, upload flag and creation date. Any extra column, such as RowNum, is ignored,
            // and the reader is disposed when the list is returned.
            using (IDataReader reader = command.ExecuteReader())
            {
                /// 처음 index에 해당하는 <see cref="DataContracts.FileInfo"/>는 건너뜁니다.
                if (index != null)
                {
                    // SkipRecord receives the reader and the number of leading rows to pass over.
                    // This is used when the query itself returned Index + Count rows.
                    DbHandler.SkipRecord(reader, index.Value);
                }

                List<Weldefen.Coolendar2Api.DataContracts.FileInfo> list = new List<Weldefen.Coolendar2Api.DataContracts.FileInfo>();
                int row = 0;
                while (reader.Read())
                {
                    // The counter rises before the check, so with count 10 rows 1 to 10 are added
                    // and the 11th read ends the loop; count 0 yields an empty list.
                    ++row;

                    /// 지정된 갯수에 해당하는 <see cref="DataContracts.FileInfo"/>만 읽습니다.
                    if (count != null && row > count.Value)
                        break;

                    Weldefen.Coolendar2Api.DataContracts.FileInfo info = new Weldefen.Coolendar2Api.DataContracts.FileInfo(true);
                    info.Key = reader.GetInt32(0);
                    info.OwnerKey = reader.GetInt32(1);
                    info.Name = reader.GetString(2);
                    info.Size = reader.GetInt64(3);
                    info.IsUploaded = reader.GetBoolean(4);
                    // The DateTimeOffset constructor takes its offset from the DateTime's Kind. A
                    // value of Unspecified or Local kind gets the machine's local offset.
                    info.CreateDate = new DateTimeOffset(reader.GetDateTime(5));

                    list.Add(info);
                }

                return list;
            }
        }


        /// <summary>
        /// SqlServer 2000에서 파일 정보를 조회합니다.
        /// </summary>
        /// <param name="filter">조회 조건.</param>
        /// <param name="securityFilter">조회 보안 현황.</param>
        /// <param name="range">범위.</param>
        /// <param name="sort">정렬 기준.</param>
        /// <returns></returns>
        protected IList<Weldefen.Coolendar2Api.DataContracts.FileInfo> GetFileInfoForSqlServer2000NSqlCe3p5(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.Coolendar2Api.DataContracts.FileInfoSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget> sort = null)
        {
            // Paging here is split between SQL and the reader: the query returns only the first
            // Index + Count rows, then ReadCommandOfGetFileInfo skips Index of them and keeps
            // Count. Example: Index 20 and Count 10 ask for the top 30 rows, skip 20 and return
            // rows 21 to 30.
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendFormat(@"
    SELECT {0} f.FileInfoKey, f.OwnerKey, f.Name, f.Size, f.IsUploaded, f.CreateDate
        FROM CL2_FileInfos f
", range != null ? ToTopExpression(range.Index + range.Count) : "");

            // The where helper runs between FROM and ORDER BY, so what it appends must form a
            // complete WHERE clause.
            AppendGetFileInfoGetFileInfoCountWhere(command, sqlBuilder, filter, securityFilter);

            sqlBuilder.Append(@"
    ORDER BY
");
            /// 정렬 기준
            if (sort != null)
            {
                // Sorting by name adds FileInfoKey DESC as a tiebreaker, so files with equal names
                // keep one fixed order and the skipped rows stay the same from page to page. An
                // unknown sort target throws before any query runs.
                switch (sort.Target)
                {
                    case Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget.Key:
                        sqlBuilder.Append("f.FileInfoKey ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    case Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget.Name:
                        sqlBuilder.Append("f.Name ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", f.FileInfoKey DESC");
                        break;
                    default:
                        throw new InvalidOperationException("Unknown FileInfoSortTarget");
                }
            }
            else
                sqlBuilder.Append("f.FileInfoKey ");

            command.CommandText = sqlBuilder.ToString();
            return ReadCommandOfGetFileInfo(command, range != null ? range.Index : (int?)null, range != null ? range.Count : (int?)null);
        }


        /// <summary>
        /// SQL Server 2005에서 파일 정보를 조회합니다.
        /// </summary>
        /// <param name="filter">조회 조건.</param>
        /// <param name="securityFilter">조회 보안 현황.</param>
        /// <param name="range">범위.</param>
        /// <param name="sort">정렬 기준.</param>
        /// <returns></returns>
        protected IList<Weldefen.Coolendar2Api.DataContracts.FileInfo> GetFileInfoForSqlServer2005(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.Coolendar2Api.DataContracts.FileInfoSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget> sort = null)
        {
            // The sort order is placed inside ROW_NUMBER() OVER, so each row carries its position
            // as RowNum and paging can be done by the query instead of the reader.
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT f.FileInfoKey, f.OwnerKey, f.Name, f.Size, f.IsUploaded, f.CreateDate,
        ROW_NUMBER() OVER
        (
            ORDER BY
");
            /// 정렬 기준
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget.Key:
                        sqlBuilder.Append("f.FileInfoKey ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    case Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget.Name:
                        sqlBuilder.Append("f.Name ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", f.FileInfoKey DESC");
                        break;
                    default:
                        throw new InvalidOperationException("Unknown FileInfoSortTarget");
                }
            }
            else
                sqlBuilder.Append("f.FileInfoKey ");

            sqlBuilder.Append(@"
        ) RowNum
     FROM CL2_FileInfos f
");
            AppendGetFileInfoGetFileInfoCountWhere(command, sqlBuilder, filter, securityFilter);
            // With a range, the text and range go to CreatePagingQueryForSqlServer2005, and its
            // result becomes the command text. Without a range, ORDER BY RowNum gives the same
            // order as the ranking. Either way the reader is called with no index or count, so it
            // does no paging.
            command.CommandText = range != null ? CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range) : sqlBuilder.ToString() + " ORDER BY RowNum";

            return ReadCommandOfGetFileInfo(command);
        }

        /// <summary>
        /// Sql Server CE 4.0에서 파일 정보를 조회합니다.
        /// </summary>
        /// <param name="filter">조회 필터.</param>
        /// <param name="securityFilter">조회 보안 현황.</param>
        /// <param name="range">범위.</param>
        /// <param name="sort">정렬 기준.</param>
        /// <returns></returns>
        protected IList<Weldefen.Coolendar2Api.DataContracts.FileInfo> GetFileInfoForSqlCe4(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.Coolendar2Api.DataContracts.FileInfoSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget> sort = null)
        {
            // This variant uses a plain ORDER BY and leaves paging to AppendPagingQueryForSqlCe4,
            // so the reader below does no skipping.
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append(@"
    SELECT f.FileInfoKey, f.OwnerKey, f.Name, f.Size, f.IsUploaded, f.CreateDate
        FROM CL2_FileInfos f
");
            AppendGetFileInfoGetFileInfoCountWhere(command, sqlBuilder, filter, securityFilter);

            sqlBuilder.Append(@"
    ORDER BY
");
            /// 정렬 기준
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget.Key:
                        sqlBuilder.Append("f.FileInfoKey ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    case Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget.Name:
                        sqlBuilder.Append("f.Name ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", f.FileInfoKey DESC");
                        break;
                    default:
                        throw new InvalidOperationException("Unknown FileInfoSortTarget");
                }
            }
            else
                sqlBuilder.Append("f.FileInfoKey ");

            // This is called even when range is null, after ORDER BY has been written and before
            // the text is set on the command.
            AppendPagingQueryForSqlCe4(command, sqlBuilder, range);

            command.CommandText = sqlBuilder.ToString();
            return ReadCommandOfGetFileInfo(command);
        }

        /// <summary>
        /// 파일들의 정보를 가져옵니다.
        /// </summary>
        /// <param name="fileInfoKeys">파일 키들</param>
        /// <returns></returns>
        public IList<Weldefen.Coolendar2Api.DataContracts.FileInfo> GetFileInfo(IList<int> fileInfoKeys)
        {
            IDbCommand command = CreateCommand();

            // There is no ORDER BY, so rows come back in whatever order the database returns. Keys
            // with no matching row are simply absent from the list.
            command.CommandText = string.Format(@"
    SELECT FileInfoKey, OwnerKey, Name, Size, IsUploaded, CreateDate
        FROM CL2_FileInfos
    WHERE FileInfoKey IN ({0})
", DbHandler.ToInExpression(fileInfoKeys));

            return ReadCommandOfGetFileInfo(command);
        }

        /// <summary>
        /// FileInfoKey로 사용할 새로운 값을 구합니다.
        /// </summary>
        /// <returns></returns>
        private int CreateFileInfoKey()
        {
            // The key comes from CreateIdentity with the CL2_FileInfos_Identity name rather than
            // from the insert itself, so AddFileInfo has the key before the row exists.
            return CreateIdentity("CL2_FileInfos_Identity");
        }


        /// <summary>
        /// 파일 정보를 추가합니다.
        /// </summary>
        /// <param name="ownerKey">소유자 키.</param>
        /// <param name="name">파일 이름.</param>
        /// <param name="size">파일 크기.</param>
        /// <param name="isUploaded">서버에 등록되었으면 참.</param>
        /// <param name="createDate">파일이 추가된 날짜.</param>
        /// <returns></returns>
        public int AddFileInfo(int ownerKey, string name, long size, bool isUploaded, DateTime createDate)
        {
            // The key is obtained first, written explicitly into FileInfoKey, and returned to the
            // caller.
            int fileInfoKey = CreateFileInfoKey();

            IDbCommand command = CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_FileInfos(FileInfoKey, OwnerKey, Name, Size, IsUploaded, CreateDate)
        VALUES(@FileInfoKey, @OwnerKey, @Name, @Size, @IsUploaded, @CreateDate)
";

            command.Parameters.Add(DbHandler.CreateParameter(command, "@FileInfoKey", DbType.Int32, fileInfoKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Name", DbType.String, name));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Size", DbType.Int64, size));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@IsUploaded", DbType.Boolean, isUploaded));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@CreateDate", DbType.DateTime, createDate));

            command.ExecuteNonQuery();
            return fileInfoKey;
        }

        /// <summary>
        /// 기존에 있는 파일 정보를 수정합니다.
        /// </summary>
        /// <param name="fileInfoKey">파일의 키.</param>
        /// <param name="ownerKey">소유자 키.</param>
        /// <param name="name">파일 이름.</param>
        /// <param name="size">파일 크기.</param>
        /// <param name="isUploaded">서버에 등록되었으면 참.</param>
        /// <returns></returns>
        public bool EditFileInfo(int fileInfoKey, int ownerKey, string name, long size, bool isUploaded)
        {
            IDbCommand command = CreateCommand();

            // CreateDate is not part of the update, so the date written by AddFileInfo stays as it
            // was.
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

            // This returns false when no row has the given key and true when a row was updated.
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// 파일들을 삭제합니다. 이 파일들과 연결된 모든 연결 정보도 삭제됩니다.
        /// </summary>
        /// <param name="fileInfoKeys">삭제하려는 파일들의 키.</param>
        /// <returns></returns>
        public int DeleteFileInfo(IList<int> fileInfoKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = string.Format(@"
    DELETE FROM CL2_FileInfos
        WHERE FileInfoKey IN ({0})
", DbHandler.ToInExpression(fileInfoKeys));

            // This returns the number of rows removed from CL2_FileInfos; keys that are not found
            // add nothing to it.
            return command.ExecuteNonQuery();
        }





        /// <summary>
        /// 쿼리 커멘드에서 <see cref="Weldefen.Coolendar2Api.DataContracts.FileLink"/>을 읽는 부분을 통합했습니다.
        /// </summary>
        /// <param name="command">쿼리 커멘드</param>
        /// <param name="index">생략.</param>
        /// <param name="count">생략.</param>
        /// <returns></returns>
        private IList<Weldefen.Coolendar2Api.DataContracts.FileLink> ReadCommandOfFileLink(IDbCommand command, int? index = null, int? count = null)
        {
            // Columns are read in the order of GetFileLink's SELECT: target type string, target
            // key, file key, owner and creation date. FileLinkTargetTypeHelper.ConvertFrom turns
            // the type string back into the enum, the reverse of the ConvertToString used when
            // querying.
            using (IDataReader reader = command.ExecuteReader())
            {
                /// 처음 index에 해당하는 <see cref="Weldefen.Coolendar2Api.DataContracts.FileLink"/>은 건너뜁니다.
                if (index != null)
                {
                    DbHandler.SkipRecord(reader, index.Value);
                }

                List<Weldefen.Coolendar2Api.DataContracts.FileLink> list = new List<Weldefen.Coolendar2Api.DataContracts.FileLink>();
                int row = 0;
                while (reader.Read())
                {
                    // The counting works as in ReadCommandOfGetFileInfo: with count 3, rows 1 to 3
                    // are kept and the fourth read ends the loop.
                    ++row;

                    /// 지정된 갯수에 해당하는 <see cref="DataContracts.FileLink"/>만 읽습니다.
                    if (count != null && row > count.Value)
                        break;

                    Weldefen.Coolendar2Api.DataContracts.FileLink link = new Weldefen.Coolendar2Api.DataContracts.FileLink(true);
                    Weldefen.Coolendar2Api.DataContracts.FileLinkKey key = new Weldefen.Coolendar2Api.DataContracts.FileLinkKey(true);
                    Weldefen.Coolendar2Api.DataContracts.FileLinkTarget target = new Weldefen.Coolendar2Api.DataContracts.FileLinkTarget(true);
                    target.Type = Weldefen.Coolendar2Api.DataContracts.FileLinkTargetTypeHelper.ConvertFrom(reader.GetString(0)).Value;
                    target.Key = reader.GetInt32(1);
                    // The target goes into the key and the key into the link, so a link is
                    // identified by target type, target key and file key together.
                    key.Target = target;
                    key.FileInfoKey = reader.GetInt32(2);
                    link.Key = key;
                    link.OwnerKey = reader.GetInt32(3);
                    link.CreateDate = new DateTimeOffset(reader.GetDateTime(4));

                    list.Add(link);
                }

                return list;
            }
        }

        /// <summary>
        /// 기존 연결 정보를 조회합니다.
        /// </summary>
        /// <param name="targetTypes">연결 형식.</param>
        /// <param name="fileInfoKeys">파일 키.</param>
        /// <param name="targetKeys">연결 대상 키.</param>
        /// <returns></returns>
        public IList<Weldefen.Coolendar2Api.DataContracts.FileLink> GetFileLink(IList<Weldefen.Coolendar2Api.DataContracts.FileLinkTargetType> targetTypes, IList<int> targetKeys, IList<int> fileInfoKeys)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();
            // The three lists are read in parallel: entry i of each forms one triple, and a row
            // matches only when type, target key and file key all agree. targetTypes drives the
            // loop, so targetKeys and fileInfoKeys need at least as many entries. An empty
            // targetTypes leaves only 1 <> 1 and returns no links.
            sqlBuilder.Append(@"
    SELECT TargetType, TargetKey, FileInfoKey, OwnerKey, CreateDate
        FROM CL2_FileLinks
    WHERE
        1 <> 1
");
            for (int i = 0; i < targetTypes.Count; ++i)
            {
                // Each type gets its own parameter name (@TargetType0, @TargetType1 and so on) so
                // the names don't clash, while both keys are formatted into the text.
                string parameterName = "@TargetType" + i;

                sqlBuilder.AppendFormat(@"
        OR
        (TargetType = {0} AND TargetKey = {1} AND FileInfoKey = {2})
", parameterName, targetKeys[i], fileInfoKeys[i]);

                // The parameter carries the string form of the type, matching how TargetType is
                // stored and read back.
                command.Parameters.Add(DbHandler.CreateParameter(command, parameterName, DbType.String, FileLinkTargetTypeHelper.ConvertToString(targetTypes[i])));

            }

            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfFileLink(command);
        }
        #endregion
    }
}
