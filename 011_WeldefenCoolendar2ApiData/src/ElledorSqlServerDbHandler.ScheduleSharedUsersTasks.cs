/*
 * Builds and runs the SQL for sharing schedules with groups and users, for task reads and writes,
 * and for folder counts and folder rows. Each public method gets a fresh command from
 * CreateCommand, fills its text either by formatting integer key lists straight into IN or OR
 * clauses or by binding values as parameters, and executes it. Task and folder queries share
 * private WHERE builders that write the SQL text and add the matching parameters to the same
 * command, so a builder must be given the command that will run that text. Rows are mapped by
 * column position in ReadCommandOf methods, which can also skip and cap rows for paging. The
 * abstract task query is left to subclasses, which can use either the TOP-based builder or the
 * ROW_NUMBER-based builder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Media;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// Database handler that works with elledor module
    /// </summary>
    public abstract partial class ElledorSqlServerDbHandler : SqlServerDbHandler, ICommunityDbHandler, ICoolendarDbHandler
    {
        #region Schedule Shared Group

        /// <summary>
        /// Deletes the share rows named by index-aligned pairs, so scheduleKeys[i] goes with
        /// groupKeys[i]. groupKeys needs at least as many entries as scheduleKeys, and any extra
        /// entries are ignored. With an empty scheduleKeys the statement is only WHERE 1 &lt;&gt;
        /// 1, which matches nothing, so the method returns 0.
        /// </summary>
        public int DeleteScheduleSharedGroup(IList<int> scheduleKeys, IList<int> groupKeys)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            // 1 <> 1 is weird but used to simplify codes
            sqlBuilder.Append(@"
    DELETE FROM CL2_ScheduleSharedGroups
        WHERE 1 <> 1
"
);

            // Each pair adds one OR branch. For scheduleKeys {5, 7} and groupKeys {2, 3} the
            // clause becomes 1 <> 1 OR (ScheduleKey = 5 AND GroupKey = 2) OR (ScheduleKey = 7 AND
            // GroupKey = 3).
            for (int index = 0; index < scheduleKeys.Count; index++)
            {
                sqlBuilder.AppendFormat(@"
        OR
        (ScheduleKey = {0} AND GroupKey = {1})
"
, scheduleKeys[index], groupKeys[index]);
            }

            command.CommandText = sqlBuilder.ToString();

            // Returns the number of rows deleted, as reported by ExecuteNonQuery.
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every group share of the given schedules at once, whatever the group. The keys
        /// are turned into literal IN-list text by ToInExpression and are not bound as parameters.
        /// </summary>
        public int DeleteScheduleSharedGroup(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();

            string inExpression = ToInExpression(scheduleKeys);

            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleSharedGroups
        WHERE ScheduleKey IN ({0})
"
, inExpression);

            return command.ExecuteNonQuery();
        }

        #endregion

        #region Schedule Shared User
        /// <summary>
        /// Rows come back in no set order because the query has no ORDER BY. The mapping into
        /// RawScheduleSharedUser happens in ReadCommandOfGetScheduleSharedUser.
        /// </summary>
        public IList<RawScheduleSharedUser> GetScheduleSharedUser(IList<int> scheduleKeys)
        {
           IDbCommand command = CreateCommand();

            string inExpression = ToInExpression(scheduleKeys);

            command.CommandText = string.Format(@"
    SELECT ScheduleKey, UserKey
        FROM CL2_ScheduleSharedUsers
    WHERE ScheduleKey IN ({0})
", inExpression);

            return ReadCommandOfGetScheduleSharedUser(command);
        }

        /// <summary>
        /// Adds a single share row using bound parameters. This method does not check whether the
        /// same schedule and user pair already exists.
        /// </summary>
        public void AddScheduleSharedUser(int scheduleKey, int userKey)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_ScheduleSharedUsers(ScheduleKey, UserKey)
        VALUES(@ScheduleKey, @UserKey)
";

            command.Parameters.Add(CreateParameter(command, "@ScheduleKey", DbType.Int32, scheduleKey));
            command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Works the same way as the group version: pairs are matched by index, userKeys must be at
        /// least as long as scheduleKeys, and an empty list deletes nothing and returns 0.
        /// </summary>
        public int DeleteScheduleSharedUser(IList<int> scheduleKeys, IList<int> userKeys)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            // 1 <> 1 is weird but used to simplify codes
            sqlBuilder.Append(@"
    DELETE FROM CL2_ScheduleSharedUsers
        WHERE 1 <> 1
"
);

            for (int index = 0; index < scheduleKeys.Count; index++)
            {
                sqlBuilder.AppendFormat(@"
        OR
        (ScheduleKey = {0} AND UserKey = {1})
"
, scheduleKeys[index], userKeys[index]);
            }

            command.CommandText = sqlBuilder.ToString();

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes all user shares of the listed schedules and returns how many rows were deleted.
        /// </summary>
        public int DeleteScheduleSharedUser(IList<int> scheduleKeys)
        {
            IDbCommand command = CreateCommand();

            string inExpression = ToInExpression(scheduleKeys);

            command.CommandText = string.Format(@"
    DELETE FROM CL2_ScheduleSharedUsers
        WHERE ScheduleKey IN ({0})
"
, inExpression);

            return command.ExecuteNonQuery();
        }
        #endregion

        #region Task

        #region Helper methods

        /// <summary>
        /// Appends the WHERE clause shared by GetTaskCount and both GetTask builders, and adds the
        /// parameters it uses to the same command. Starting from WHERE 1 = 1 lets every later
        /// condition begin with AND, whichever filters are set. A filter left null adds no
        /// condition at all.
        /// </summary>
        private void AppendGetTaskGetTaskCountWhere(IDbCommand command, StringBuilder sqlBuilder, TaskFilter filter, TaskSecurityFilter securityFilter = null)
        {
            sqlBuilder.Append(@"
        WHERE 1 = 1
");

            // The owner restriction applies only when the security filter carries a user key list.
            // A null security filter, or one whose UserKeys is null, leaves tasks from all owners
            // visible.
            if (securityFilter != null && securityFilter.UserKeys != null)
            {
                sqlBuilder.AppendFormat(@"
            AND OwnerKey IN ({0})
"
, ToInExpression(securityFilter.UserKeys));
            }

            if (filter.IsCompleted.HasValue)
            {
                sqlBuilder.Append(@"
            AND IsCompleted = @IsCompleted
");
                command.Parameters.Add(CreateParameter(command, "@IsCompleted", DbType.Boolean, filter.IsCompleted.Value));
            }

            if (filter.IsImportant.HasValue)
            {
                sqlBuilder.Append(@"
            AND IsImportant = @IsImportant
");
                command.Parameters.Add(CreateParameter(command, "@IsImportant", DbType.Boolean, filter.IsImportant.Value));
            }

            // StartDate is exclusive and EndDate is inclusive, so the window is (StartDate,
            // EndDate]. Tasks with no DueDate drop out as soon as either bound is set. Only the
            // clock time from .DateTime is sent, and the offset is discarded.
            if (filter.StartDate.HasValue)
            {
                sqlBuilder.Append(@"
            AND (DueDate IS NOT NULL AND DueDate > @StartDate)
");
                command.Parameters.Add(CreateParameter(command, "@StartDate", DbType.DateTime, filter.StartDate.Value.DateTime));
            }

            if (filter.EndDate.HasValue)
            {
                sqlBuilder.Append(@"
            AND (DueDate IS NOT NULL AND DueDate <= @EndDate)
");
                command.Parameters.Add(CreateParameter(command, "@EndDate", DbType.DateTime, filter.EndDate.Value.DateTime));
            }

            // Every parsed word must appear in Content, because the words are joined with AND. The
            // inner 1 = 1 lets each word begin with AND.
            IList<string> searchWords = ParseSearchWords(filter.SearchWords);
            if (searchWords != null)
            {
                sqlBuilder.Append(@"
            AND
            (
                1 = 1
");
                for (int wordsIndex = 0; wordsIndex < searchWords.Count; wordsIndex++)
                {
                    // Each word gets its own parameter, named by the prefix plus its index, so
                    // word 0 and word 1 never share a name. The word goes through ToLikeLiteral
                    // and is wrapped in % so that it matches anywhere in Content, and
                    // GetLikeEscapeExpression is appended to every LIKE.
                    string paramName = SearchWordParamNamePrefix + wordsIndex;
                    sqlBuilder.AppendFormat(@"
                AND
                Content LIKE {0} {1}
"
, paramName, GetLikeEscapeExpression());
                    command.Parameters.Add(CreateParameter(command, paramName, DbType.String, "%" + ToLikeLiteral(searchWords[wordsIndex]) + "%"));
                }
                sqlBuilder.Append(@"
            )
");
            }
        }

        #endregion

        #region GetTaskCount

        /// <summary>
        /// Uses the same WHERE builder as GetTask, so a count and a page of results taken with the
        /// same filters describe the same set of rows. ExecuteScalar's result is converted to int.
        /// </summary>
        public int GetTaskCount(TaskFilter filter, TaskSecurityFilter securityFilter = null)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append(@"
    SELECT COUNT(TaskKey)
        FROM CL2_Tasks
");

            AppendGetTaskGetTaskCountWhere(command, sqlBuilder, filter, securityFilter);
            command.CommandText = sqlBuilder.ToString();

            return Convert.ToInt32(command.ExecuteScalar());
        }

        #endregion

        #region GetTask

        /// <summary>
        /// Subclasses implement this, and can delegate to GetTaskForSqlServer2000 or
        /// GetTaskForSqlServer2005 below. Both return the same columns in the same order.
        /// </summary>
        public abstract IList<RawTask> GetTask(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null);

        /// <summary>
        /// The index rows are skipped first, and then at most count rows are kept. loadedCount goes
        /// up before the check, so the read that would be row count + 1 breaks the loop. With index
        /// 20 and count 10, rows 1 to 20 are skipped, rows 21 to 30 are kept, and the next read
        /// stops.
        /// </summary>
        private IList<RawTask> ReadCommandOfGetTask(IDbCommand command, int? index = null, int? count = null)
        {
            using (IDataReader dataReader = command.ExecuteReader())
            {
                if (index != null)
                {
                    SkipRecord(dataReader, index.Value);
                }

                List<RawTask> taskList = new List<RawTask>();

                int loadedCount = 0;
                while (dataReader.Read())
                {
                    loadedCount++;
                    if (count != null && loadedCount > count.Value)
                    {
                        break;
                    }

                    // Columns are read by position and must follow the SELECT order: OwnerKey,
                    // TaskKey, Content, IsCompleted, IsImportant, Color, DueDate, CreateDate. Any
                    // extra trailing column, such as RowNum, is ignored.
                    RawTask task = new Task(true);
                    task.OwnerKey = dataReader.GetInt32(0);
                    task.Key = dataReader.GetInt32(1);
                    task.Content = dataReader.GetString(2);
                    task.IsCompleted = dataReader.GetBoolean(3);
                    task.IsImportant = dataReader.GetBoolean(4);
                    // A NULL Color or DueDate becomes a null property. Stored DateTime values are
                    // wrapped in DateTimeOffset, which takes its offset from the value's Kind.
                    task.Color = dataReader.IsDBNull(5) ? null : ColorHelper.ConvertFrom(dataReader.GetString(5));
                    task.DueDate = dataReader.IsDBNull(6) ? null : new DateTimeOffset?(dataReader.GetDateTime(6));
                    task.CreateDate = new DateTimeOffset(dataReader.GetDateTime(7));
                    taskList.Add(task);
                }

                return taskList;
            }
        }

        /// <summary>
        /// Pages on the client side. TOP (Index + Count) limits how many rows the server returns,
        /// and ReadCommandOfGetTask then skips Index rows and keeps Count rows. For Index 20 and
        /// Count 10 the query asks for TOP 30.
        /// </summary>
        protected IList<RawTask> GetTaskForSqlServer2000(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.AppendFormat(@"
    SELECT {0} OwnerKey, TaskKey, Content, IsCompleted, IsImportant, Color, DueDate, CreateDate
        FROM CL2_Tasks
"
, range == null ? "" : ToTopExpression(range.Index + range.Count));

            AppendGetTaskGetTaskCountWhere(command, sqlBuilder, filter, securityFilter);

            // The WHERE clause is already in place here, so ORDER BY must come after it. Without a
            // sort, rows are ordered by OwnerKey and then TaskKey, which keeps the paging order
            // stable.
            sqlBuilder.Append(@"
    ORDER BY
");

            if (sort != null)
            {
                switch (sort.Target)
                {
                    case TaskSortTarget.Key:
                        sqlBuilder.Append("TaskKey ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    case TaskSortTarget.IsCompleted:
                        sqlBuilder.Append("IsCompleted ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;
                    case TaskSortTarget.IsImportant:
                        sqlBuilder.Append("IsImportant ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;
                    case TaskSortTarget.DueDate:
                        // The CASE value always sorts tasks with no DueDate after dated ones,
                        // because it is ascending and the chosen direction applies only to DueDate
                        // itself. TaskKey DESC then breaks ties.
                        sqlBuilder.Append("CASE WHEN DueDate IS NULL THEN 1 ELSE 0 END");
                        sqlBuilder.Append(", DueDate ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;
                    default:
                        // Any TaskSortTarget value not listed here throws rather than producing an
                        // unordered query.
                        throw new InvalidOperationException("Unknown TaskSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append("OwnerKey, TaskKey ");
            }

            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfGetTask(command, range == null ? null : new int?(range.Index), range == null ? null : new int?(range.Count));
        }

        /// <summary>
        /// Pages on the server side. ROW_NUMBER numbers the filtered rows in the requested sort
        /// order, so the ORDER BY text has to be written inside OVER, before the FROM and WHERE
        /// parts are appended.
        /// </summary>
        protected IList<RawTask> GetTaskForSqlServer2005(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append(@"
    SELECT OwnerKey, TaskKey, Content, IsCompleted, IsImportant, Color, DueDate, CreateDate,
        ROW_NUMBER() OVER
        (
            ORDER BY
");

            if (sort != null)
            {
                switch (sort.Target)
                {
                    case TaskSortTarget.Key:
                        sqlBuilder.Append("TaskKey ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        break;
                    case TaskSortTarget.IsCompleted:
                        sqlBuilder.Append("IsCompleted ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;
                    case TaskSortTarget.IsImportant:
                        sqlBuilder.Append("IsImportant ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;
                    case TaskSortTarget.DueDate:
                        sqlBuilder.Append("CASE WHEN DueDate IS NULL THEN 1 ELSE 0 END");
                        sqlBuilder.Append(", DueDate ");
                        sqlBuilder.Append(ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;
                    default:
                        throw new InvalidOperationException("Unknown TaskSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append("OwnerKey, TaskKey ");
            }

            sqlBuilder.Append(@"
        ) RowNum
     FROM CL2_Tasks
");

            AppendGetTaskGetTaskCountWhere(command, sqlBuilder, filter, securityFilter);

            // Without a range, rows are ordered by RowNum so they follow the requested sort. With
            // a range, CreatePagingQueryForSqlServer2005 is given both the command and the text
            // and produces the final statement. Because the SQL has already done the paging, the
            // reader is called without index or count.
            command.CommandText = range == null ? sqlBuilder.ToString() + " ORDER BY RowNum" : CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range);

            return ReadCommandOfGetTask(command);
        }

        /// <summary>
        /// Reads tasks by key with no ORDER BY, so the result order is not set. Keys that do not
        /// exist are simply missing from the list.
        /// </summary>
        public IList<RawTask> GetTask(IList<int> taskKeys)
        {
            IDbCommand command = CreateCommand();

            string inExpression = ToInExpression(taskKeys);

            command.CommandText = string.Format(@"
    SELECT OwnerKey, TaskKey, Content, IsCompleted, IsImportant, Color, DueDate, CreateDate
        FROM CL2_Tasks
    WHERE TaskKey IN ({0})
", inExpression);

            return ReadCommandOfGetTask(command);
        }
        #endregion

        #region AddTask
        /// <summary>
        /// Task keys come from CreateIdentity using the CL2_Tasks_Identity name, not from the
        /// insert itself.
        /// </summary>
        private int CreateTaskKey()
        {
            return CreateIdentity("CL2_Tasks_Identity");
        }

        /// <summary>
        /// The key is reserved before the INSERT runs and is returned once the insert succeeds. A
        /// null color or dueDate is stored as DBNull. The color is saved as text through
        /// ColorHelper.ConvertToString, which ReadCommandOfGetTask reverses with ConvertFrom.
        /// </summary>
        public int AddTask(int ownerKey, string content, bool isCompleted, bool isImportant, Color? color, DateTime? dueDate, DateTime createDate)
        {
            int taskKey = CreateTaskKey();

            IDbCommand command = CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_Tasks(OwnerKey, TaskKey, Content, IsCompleted, IsImportant, Color, DueDate, CreateDate)
        VALUES(@OwnerKey, @TaskKey, @Content, @IsCompleted, @IsImportant, @Color, @DueDate, @CreateDate)
";

            command.Parameters.Add(CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(CreateParameter(command, "@TaskKey", DbType.Int32, taskKey));
            command.Parameters.Add(CreateParameter(command, "@Content", DbType.String, content));
            command.Parameters.Add(CreateParameter(command, "@IsCompleted", DbType.Boolean, isCompleted));
            command.Parameters.Add(CreateParameter(command, "@IsImportant", DbType.Boolean, isImportant));
            command.Parameters.Add(CreateParameter(command, "@Color", DbType.String, color == null ? DBNull.Value : (object)ColorHelper.ConvertToString(color)));
            command.Parameters.Add(CreateParameter(command, "@DueDate", DbType.DateTime, dueDate == null ? DBNull.Value : (object)dueDate.Value));
            command.Parameters.Add(CreateParameter(command, "@CreateDate", DbType.DateTime, createDate));

            command.ExecuteNonQuery();
            return taskKey;
        }
        #endregion

        #region EditTask
        /// <summary>
        /// Overwrites every editable column, ownership included. CreateDate is left as it was.
        /// Returns false when no row has taskKey, because ExecuteNonQuery then reports 0 rows.
        /// </summary>
        public bool EditTask(int taskKey, int ownerKey, string content, bool isCompleted, bool isImportant, Color? color, DateTime? dueDate)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    UPDATE CL2_Tasks
        SET OwnerKey = @OwnerKey,
            Content = @Content,
            IsCompleted = @IsCompleted,
            IsImportant = @IsImportant,
            Color = @Color,
            DueDate = @DueDate
    WHERE TaskKey = @TaskKey
";

            command.Parameters.Add(CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(CreateParameter(command, "@Content", DbType.String, content));
            command.Parameters.Add(CreateParameter(command, "@IsCompleted", DbType.Boolean, isCompleted));
            command.Parameters.Add(CreateParameter(command, "@IsImportant", DbType.Boolean, isImportant));
            command.Parameters.Add(CreateParameter(command, "@Color", DbType.String, color == null ? DBNull.Value : (object)ColorHelper.ConvertToString(color)));
            command.Parameters.Add(CreateParameter(command, "@DueDate", DbType.DateTime, dueDate == null ? DBNull.Value : (object)dueDate.Value));
            command.Parameters.Add(CreateParameter(command, "@TaskKey", DbType.Int32, taskKey));

            return command.ExecuteNonQuery() > 0;
        }
        #endregion

        #region DeleteTask
        /// <summary>
        /// Deletes only rows in CL2_Tasks and returns how many were removed.
        /// </summary>
        public int DeleteTask(IList<int> taskKeys)
        {
            IDbCommand command = CreateCommand();

            string inExpression = ToInExpression(taskKeys);

            command.CommandText = string.Format(@"
    DELETE FROM CL2_Tasks
        WHERE TaskKey IN ({0})
", inExpression);

            return command.ExecuteNonQuery();
        }
        #endregion
        #endregion

        #region Folder

        #region Helper Methods

        /// <summary>
        /// Builds the folder WHERE clause for GetFolderCount and the folder queries. It always
        /// limits rows to this handler's ServerKey and expects the CL2_Folders table to carry the
        /// alias f.
        /// </summary>
        private void AppendGetFolderGetFolderCountWhere(IDbCommand command, StringBuilder sqlBuilder, FolderFilter filter, FolderSecurityFilter securityFilter = null)
        {
            sqlBuilder.Append(@"
        WHERE f.ServerKey = @ServerKey
");

            command.Parameters.Add(CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));

            // The access check is added only when a group list or a user key is present. The block
            // begins with 1 <> 1 so that each allowed route can be joined with OR. A folder passes
            // if it is shared with any listed group, shared with the user, or owned by the user.
            if (securityFilter != null && (securityFilter.GroupKeys != null || securityFilter.UserKey != null))
            {
                sqlBuilder.Append(@"
            AND
            (
                1 <> 1
");

                if (securityFilter.GroupKeys != null)
                {
                    sqlBuilder.AppendFormat(@"
                OR
				EXISTS
				(
					SELECT {0} FolderKey FROM CL2_FolderSharedGroups
						WHERE FolderKey = f.FolderKey AND GroupKey IN ({1})
				)
", ToTopExpression(1), ToInExpression(securityFilter.GroupKeys));
                }

                if (securityFilter.UserKey != null)
                {
                    sqlBuilder.Append(@"
                OR
				EXISTS
				(
					SELECT FolderKey FROM CL2_FolderSharedUsers
						WHERE FolderKey = f.FolderKey AND UserKey = @SecurityUserKey
			    )
                OR
                f.OwnerKey = @SecurityUserKey
");
                    // One @SecurityUserKey parameter is used by both the shared-user check and the
                    // owner check.
                    command.Parameters.Add(CreateParameter(command, "@SecurityUserKey", DbType.Int32, securityFilter.UserKey.Value));
                }

                sqlBuilder.Append(@"
            )
");
            }

            if (filter.ParentKey != null)
            {
                sqlBuilder.Append(@"
            AND f.ParentKey = @ParentKey
");
                // When IsRootParentKey is set, the RootFolderParentKey value is used instead of
                // ParentKey.Value. This matches the read side, where that value is mapped back to
                // null.
                command.Parameters.Add(CreateParameter(command, "@ParentKey", DbType.Int32, filter.IsRootParentKey ? RootFolderParentKey : filter.ParentKey.Value));
            }

            if (filter.OwnerKeys != null)
            {
                sqlBuilder.AppendFormat(@"
            AND f.OwnerKey IN ({0})
"
, ToInExpression(filter.OwnerKeys));
            }

            IList<string> searchWords = ParseSearchWords(filter.SearchWords);
            if (searchWords != null)
            {
                // Search conditions are opened by BeginSearchConditionsForQuery and closed by
                // EndSearchConditionsForQuery. Name and Description each get the word conditions
                // only when their flag is set in SearchTargets.
                BeginSearchConditionsForQuery(sqlBuilder, command, searchWords);

                if (filter.SearchTargets.HasFlag(FolderSearchTargets.Name))
                {
                    AddSearchConditionsForQuery(sqlBuilder, searchWords, "f.Name");
                }

                if (filter.SearchTargets.HasFlag(FolderSearchTargets.Description))
                {
                    AddSearchConditionsForQuery(sqlBuilder, searchWords, "f.Description");
                }

                EndSearchConditionsForQuery(sqlBuilder);
            }
        }
        #endregion

        #region GetFolderCount
        /// <summary>
        /// Counts with the same WHERE builder as the folder reads, so it honours the same server,
        /// access, parent, owner and search filters.
        /// </summary>
        public int GetFolderCount(FolderFilter filter, FolderSecurityFilter securityFilter = null)
        {
            IDbCommand command = CreateCommand();

            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append(@"
    SELECT COUNT(f.FolderKey)
        FROM CL2_Folders f
");

            AppendGetFolderGetFolderCountWhere(command, sqlBuilder, filter, securityFilter);
            command.CommandText = sqlBuilder.ToString();

            return Convert.ToInt32(command.ExecuteScalar());
        }
        #endregion

        #region GetFolder
        /// <summary>
        /// Paging works as in ReadCommandOfGetTask: index rows are skipped, then at most count rows
        /// are kept. Columns are read by position in the order ParentKey, FolderKey, OwnerKey,
        /// Name, Description, CreateDate.
        /// </summary>
        private IList<RawFolder> ReadCommandOfGetFolder(IDbCommand command, int? index = null, int? count = null)
        {
            using (IDataReader dataReader = command.ExecuteReader())
            {
                if (index != null)
                {
                    SkipRecord(dataReader, index.Value);
                }

                List<RawFolder> folderList = new List<RawFolder>();

                int loadedCount = 0;
                while (dataReader.Read())
                {
                    loadedCount++;
                    if (count != null && loadedCount > count.Value)
                    {
                        break;
                    }

                    // A ParentKey equal to RootFolderParentKey becomes null, which marks a
                    // top-level folder. A NULL Description becomes null.
                    folderList.Add(new RawFolder(true)
                                    {
                                        ParentKey = dataReader.GetInt32(0) == RootFolderParentKey ? null : new int?(dataReader.GetInt32(0)),
                                        Key = dataReader.GetInt32(1),
                                        OwnerKey = dataReader.GetInt32(2),
                                        Name = dataReader.GetString(3),
                                        Description = dataReader.IsDBNull(4) ? null : dataReader.GetString(4),
                                        CreateDate = new DateTimeOffset(dataReader.GetDateTime(5))
                                    });
                }

                return folderList;
            }
        }
        #endregion

        #endregion
    }
}
