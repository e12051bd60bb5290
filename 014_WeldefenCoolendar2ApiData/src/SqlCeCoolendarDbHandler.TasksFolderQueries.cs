/*
 * Reads and writes tasks and folders in the CL2_Tasks and CL2_Folders tables by building SQL text
 * on a command from CreateCommand and then running it. Listing queries come in three variants per
 * entity that share one WHERE builder and one row reader. The SqlServer2000 variants fetch
 * TOP(index+count) rows and skip on the client, the SqlServer2005 variants number rows with
 * ROW_NUMBER and hand paging to CreatePagingQueryForSqlServer2005, and the SqlCe4 variants append
 * paging after ORDER BY. Every SELECT must list its columns in the order the readers expect by
 * ordinal, and WHERE parameters must go onto the same command that later runs. Writes bind their
 * values as parameters, while key lists and owner lists are inlined as IN expressions.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows.Media;

using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// SQL Server Compact Coolendar 데이터베이스 처리기입니다.
    /// </summary>
    public abstract partial class SqlCeCoolendarDbHandler : CoolendarCommonApi.Data.SqlCeDbHandler, ICoolendarDbHandler
    {

        #region GetTask (common)

        /// <summary>
        /// Turns task rows into RawTask objects by column position (0 OwnerKey through 7
        /// CreateDate), so any SELECT passed here must list those eight columns first in that
        /// order. An extra trailing column, such as RowNum, is ignored. When index and count are
        /// given, the query returns more rows than needed and the window is cut here.
        /// </summary>
        private IList<RawTask> ReadCommandOfGetTask(System.Data.IDbCommand command, int? index = null, int? count = null)
        {
            using (var reader = command.ExecuteReader())
            {
                // Rows before the requested window are passed over on the client before any are
                // read into the list.
                if (index != null)
                    CoolendarCommonApi.Data.DbHandler.SkipRecord(reader, index.Value);

                var list = new List<RawTask>();
                int loopCount = 0;
                while (reader.Read())
                {
                    loopCount += 1;

                    // loopCount is incremented before this test, so at most count rows are added.
                    // With count 10, the 11th read makes loopCount 11 and ends the loop. With
                    // count 0, the first read breaks and the list is empty.
                    if (count != null && loopCount > count)
                        break;

                    // Color and DueDate are nullable columns mapped to null. CreateDate is read
                    // without a null check. Converting a DateTime to DateTimeOffset uses the local
                    // offset unless the value's Kind is Utc.
                    list.Add(new RawTask(true)
                    {
                        OwnerKey = reader.GetInt32(0),
                        Key = reader.GetInt32(1),
                        Content = reader.GetString(2),
                        IsCompleted = reader.GetBoolean(3),
                        IsImportant = reader.GetBoolean(4),
                        Color = reader.IsDBNull(5) ? null : ColorHelper.ConvertFrom(reader.GetString(5)),
                        DueDate = reader.IsDBNull(6) ? null : (DateTimeOffset?)reader.GetDateTime(6),
                        CreateDate = (DateTimeOffset)reader.GetDateTime(7)
                    });
                }
                return list;
            }
        }

        /// <summary>
        /// Pages by asking for the first Index + Count rows and letting ReadCommandOfGetTask drop
        /// the first Index. For Index 20 and Count 10, it selects TOP 30, skips 20 and keeps the
        /// next 10. Without a range, no TOP is emitted and every matching row is returned.
        /// </summary>
        protected IList<RawTask> GetTaskForSqlServer2000NSqlCe3p5(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null)
        {
            var command = CreateCommand();

            var sqlBuilder = new System.Text.StringBuilder();
            sqlBuilder.AppendFormat(@"
    SELECT {0} OwnerKey, TaskKey, Content, IsCompleted, IsImportant, Color, DueDate, CreateDate
        FROM CL2_Tasks
", ((range != null) ? ToTopExpression(range.Index + range.Count) : ""));

            // WHERE goes after FROM and before ORDER BY, and this call also adds its parameters to
            // the command, so the command must be created first.
            AppendGetTaskGetTaskCountWhere(command, sqlBuilder, filter, securityFilter);

            sqlBuilder.Append(@"
    ORDER BY
");
            // The sort cases tie-break on TaskKey DESC so that rows with equal sort values keep
            // one order from page to page. Without that, a page boundary could repeat or skip
            // rows.
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case TaskSortTarget.Key:
                        sqlBuilder.Append("TaskKey ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        break;

                    case TaskSortTarget.IsCompleted:
                        sqlBuilder.Append("IsCompleted ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;

                    case TaskSortTarget.IsImportant:
                        sqlBuilder.Append("IsImportant ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;

                    case TaskSortTarget.DueDate:
                        // The CASE term has no direction of its own and sorts ascending, so dated
                        // tasks (0) come before undated ones (1). Undated tasks stay last
                        // whichever direction is chosen for DueDate.
                        sqlBuilder.Append("CASE WHEN DueDate IS NULL THEN 1 ELSE 0 END");
                        sqlBuilder.Append(", DueDate ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;

                    default:
                        // The exception is raised after the WHERE step, so the command may already
                        // hold parameters. It is never run.
                        throw new InvalidOperationException("Unknown TaskSortTarget");
                }
            }
            else
            {
                // With no sort given, rows are grouped by owner and ordered by key within each
                // owner.
                sqlBuilder.Append("OwnerKey, TaskKey ");
            }

            command.CommandText = sqlBuilder.ToString();
            return ReadCommandOfGetTask(command,
                range != null ? (int?)range.Index : null, range != null ? (int?)range.Count : null);
        }

        /// <summary>
        /// Builds the ORDER BY inside ROW_NUMBER() OVER, which sits in the SELECT list, so it has
        /// to be written before FROM and WHERE. The filter then applies before rows are numbered,
        /// and RowNum counts only matching tasks.
        /// </summary>
        protected IList<RawTask> GetTaskForSqlServer2005(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null)
        {
            var command = CreateCommand();

            var sqlBuilder = new System.Text.StringBuilder();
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
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        break;

                    case TaskSortTarget.IsCompleted:
                        sqlBuilder.Append("IsCompleted ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;

                    case TaskSortTarget.IsImportant:
                        sqlBuilder.Append("IsImportant ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;

                    case TaskSortTarget.DueDate:
                        sqlBuilder.Append("CASE WHEN DueDate IS NULL THEN 1 ELSE 0 END");
                        sqlBuilder.Append(", DueDate ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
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
            // With a range, the finished inner query and the range go to
            // CreatePagingQueryForSqlServer2005 to produce the final text. Without one, the rows
            // are simply ordered by their RowNum.
            command.CommandText = range != null ? CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range) : sqlBuilder.ToString() + " ORDER BY RowNum";

            // No index or count is handed to the reader here, so this method does no client-side
            // skipping.
            return ReadCommandOfGetTask(command);
        }

        /// <summary>
        /// Paging is added after ORDER BY by AppendPagingQueryForSqlCe4, so the ORDER BY must be
        /// complete before that call.
        /// </summary>
        protected IList<RawTask> GetTaskForSqlCe4(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null)
        {
            // The task ORDER BY and its tie-break rules match the SqlServer2000 variant above.
            var command = CreateCommand();

            var sqlBuilder = new System.Text.StringBuilder();
            sqlBuilder.Append(@"
    SELECT OwnerKey, TaskKey, Content, IsCompleted, IsImportant, Color, DueDate, CreateDate
        FROM CL2_Tasks
");

            AppendGetTaskGetTaskCountWhere(command, sqlBuilder, filter, securityFilter);

            sqlBuilder.Append(@"
    ORDER BY
");
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case TaskSortTarget.Key:
                        sqlBuilder.Append("TaskKey ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        break;

                    case TaskSortTarget.IsCompleted:
                        sqlBuilder.Append("IsCompleted ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;

                    case TaskSortTarget.IsImportant:
                        sqlBuilder.Append("IsImportant ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", TaskKey DESC ");
                        break;

                    case TaskSortTarget.DueDate:
                        sqlBuilder.Append("CASE WHEN DueDate IS NULL THEN 1 ELSE 0 END");
                        sqlBuilder.Append(", DueDate ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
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

            // range is passed even when it is null. No index or count reaches ReadCommandOfGetTask
            // afterwards.
            AppendPagingQueryForSqlCe4(command, sqlBuilder, range);
            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfGetTask(command);
        }

        /// <summary>
        /// Fetches tasks by key alone, with no filter or security check. The query has no ORDER BY,
        /// so the row order is not set here. A key listed twice still matches its row only once.
        /// </summary>
        public IList<RawTask> GetTask(IList<int> taskKeys)
        {
            var command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT OwnerKey, TaskKey, Content, IsCompleted, IsImportant, Color, DueDate, CreateDate
        FROM CL2_Tasks
    WHERE TaskKey IN ({0})
", CoolendarCommonApi.Data.DbHandler.ToInExpression(taskKeys));

            return ReadCommandOfGetTask(command);
        }

        #endregion


        #region AddTask

        /// <summary>
        /// Draws the next key from the identity named CL2_Tasks_Identity through CreateIdentity.
        /// The key is taken before the INSERT runs, so AddTask can return it without reading it
        /// back.
        /// </summary>
        private int CreateTaskKey()
        {
            return CreateIdentity("CL2_Tasks_Identity");
        }

        /// <summary>
        /// Inserts one task row under a freshly drawn key and returns that key.
        /// </summary>
        public int AddTask(int ownerKey, string content, bool isCompleted, bool isImportant, Color? color, DateTime? dueDate, DateTime createDate)
        {
            int taskKey = CreateTaskKey();

            var command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_Tasks(OwnerKey, TaskKey, Content, IsCompleted, IsImportant, Color, DueDate, CreateDate)
        VALUES(@OwnerKey, @TaskKey, @Content, @IsCompleted, @IsImportant, @Color, @DueDate, @CreateDate)
";
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@OwnerKey", System.Data.DbType.Int32, ownerKey));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@TaskKey", System.Data.DbType.Int32, taskKey));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@Content", System.Data.DbType.String, content));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@IsCompleted", System.Data.DbType.Boolean, isCompleted));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@IsImportant", System.Data.DbType.Boolean, isImportant));
            // Colors are stored as text through ColorHelper. A null color or due date is written
            // as DBNull, which ReadCommandOfGetTask maps back to null.
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@Color", System.Data.DbType.String,
                color != null ? (object)ColorHelper.ConvertToString(color) : System.DBNull.Value));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@DueDate", System.Data.DbType.DateTime,
                dueDate != null ? (object)dueDate.Value : System.DBNull.Value));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@CreateDate", System.Data.DbType.DateTime, createDate));

            command.ExecuteNonQuery();

            return taskKey;
        }


        #endregion


        #region EditTask

        /// <summary>
        /// Replaces every stored field of the task except TaskKey and CreateDate, so callers must
        /// pass current values for the fields they mean to keep.
        /// </summary>
        public bool EditTask(int taskKey, int ownerKey, string content, bool isCompleted, bool isImportant, Color? color, DateTime? dueDate)
        {
            var command = CreateCommand();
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
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@OwnerKey", System.Data.DbType.Int32, ownerKey));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@Content", System.Data.DbType.String, content));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@IsCompleted", System.Data.DbType.Boolean, isCompleted));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@IsImportant", System.Data.DbType.Boolean, isImportant));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@Color", System.Data.DbType.String,
                color != null ? (object)ColorHelper.ConvertToString(color) : System.DBNull.Value));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@DueDate", System.Data.DbType.DateTime,
                dueDate != null ? (object)dueDate.Value : System.DBNull.Value));
            command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@TaskKey", System.Data.DbType.Int32, taskKey));

            // Returns false when no row has this TaskKey, and true when at least one row was
            // updated.
            return command.ExecuteNonQuery() > 0;
        }


        #endregion


        #region DeleteTask

        /// <summary>
        /// Returns the number of rows removed. Keys with no matching row add nothing to the count.
        /// </summary>
        public int DeleteTask(IList<int> taskKeys)
        {
            var command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_Tasks
        WHERE TaskKey IN ({0})
", CoolendarCommonApi.Data.DbHandler.ToInExpression(taskKeys));

            return command.ExecuteNonQuery();
        }


        #endregion


        #region AppendGetFolderGetFolderCountWhere

        /// <summary>
        /// Shared WHERE builder for GetFolderCount and the folder listings, so counts and lists use
        /// the same conditions. It refers to the folder table through the alias f, so every caller
        /// must alias CL2_Folders as f. filter is dereferenced without a null check, but
        /// securityFilter may be null.
        /// </summary>
        private void AppendGetFolderGetFolderCountWhere(System.Data.IDbCommand command, System.Text.StringBuilder sqlBuilder, FolderFilter filter, FolderSecurityFilter securityFilter = null)
        {
            // The always-true start lets every following condition begin with AND, however many of
            // them are added.
            sqlBuilder.Append(@"
        WHERE 1 = 1
");

            // security filter
            if (securityFilter != null && (securityFilter.GroupKeys != null || securityFilter.UserKey != null))
            {
                // The access block opens with an always-false term so that each rule can be joined
                // with OR. It is added only when at least one rule will follow, because the false
                // term alone would reject every folder.
                sqlBuilder.Append(@"
            AND
            (
                1 <> 1
");
                if (securityFilter.GroupKeys != null)
                {
                    // Grants access when the folder is shared with any of the listed groups.
                    // EXISTS needs just one matching row, so the subquery is capped with
                    // ToTopExpression(1).
                    sqlBuilder.AppendFormat(@"
                OR
				EXISTS
				(
					SELECT {0} FolderKey FROM CL2_FolderSharedGroups
						WHERE FolderKey = f.FolderKey AND GroupKey IN ({1})
				)
", ToTopExpression(1), CoolendarCommonApi.Data.DbHandler.ToInExpression(securityFilter.GroupKeys));
                }

                if (securityFilter.UserKey != null)
                {
                    // Grants access when the folder is shared with the user or owned by the user.
                    // Both tests use the single @SecurityUserKey parameter added below.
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
                    command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@SecurityUserKey", System.Data.DbType.Int32, securityFilter.UserKey.Value));
                }

                sqlBuilder.Append(@"
            )
");
            }

            // Filter
            if (filter.ParentKey != null)
            {
                sqlBuilder.Append(@"
            AND f.ParentKey = @ParentKey
");
                // Root folders are stored with RootFolderParentKey in ParentKey rather than a real
                // parent. When IsRootParentKey is set, that value is bound instead of
                // ParentKey.Value.
                command.Parameters.Add(CoolendarCommonApi.Data.DbHandler.CreateParameter(command, "@ParentKey", System.Data.DbType.Int32, filter.IsRootParentKey ? RootFolderParentKey : filter.ParentKey.Value));
            }

            if (filter.OwnerKeys != null)
            {
                // Owner keys are inlined into the SQL text through ToInExpression instead of being
                // bound as parameters.
                sqlBuilder.AppendFormat(@"
            AND f.OwnerKey IN ({0})
", CoolendarCommonApi.Data.DbHandler.ToInExpression(filter.OwnerKeys));
            }



            // A null result means no search words, so no search conditions are added. Otherwise
            // the Begin and End calls wrap one Add call for each target flag that is set.
            var searchWords = CoolendarCommonApi.Data.DbHandler.ParseSearchWords(filter.SearchWords);
            if (searchWords != null)
            {
                BeginSearchConditionsForQuery(sqlBuilder, command, searchWords);

                if (filter.SearchTargets.HasFlag(FolderSearchTargets.Name))
                {
                    AddSearchConditionsForQuery(sqlBuilder, searchWords,
                        "f.Name");
                }

                if (filter.SearchTargets.HasFlag(FolderSearchTargets.Description))
                {
                    AddSearchConditionsForQuery(sqlBuilder, searchWords,
                        "f.Description");
                }

                EndSearchConditionsForQuery(sqlBuilder);
            }
        }

        #endregion


        #region GetFolderCount

        /// <summary>
        /// Counts folders with the same WHERE as the listings and no paging, so the result matches
        /// the length of an unpaged GetFolder list for the same filters.
        /// </summary>
        public int GetFolderCount(FolderFilter filter, FolderSecurityFilter securityFilter = null)
        {
            var command = CreateCommand();

            var sqlBuilder = new System.Text.StringBuilder();
            sqlBuilder.Append(@"
    SELECT COUNT(f.FolderKey)
        FROM CL2_Folders f
");

            AppendGetFolderGetFolderCountWhere(command, sqlBuilder, filter, securityFilter);

            command.CommandText = sqlBuilder.ToString();

            // Convert.ToInt32 accepts whichever numeric type the provider returns for COUNT.
            return Convert.ToInt32(command.ExecuteScalar());
        }

        #endregion


        #region GetFolder (common)

        /// <summary>
        /// Turns folder rows into RawFolder objects by column position (0 ParentKey through 5
        /// CreateDate), with index and count applied the same way as in ReadCommandOfGetTask.
        /// </summary>
        private IList<RawFolder> ReadCommandOfGetFolder(System.Data.IDbCommand command, int? index = null, int? count = null)
        {
            using (var reader = command.ExecuteReader())
            {
                if (index != null)
                    CoolendarCommonApi.Data.DbHandler.SkipRecord(reader, index.Value);

                var list = new List<RawFolder>();
                int loopCount = 0;
                while (reader.Read())
                {
                    loopCount += 1;

                    if (count != null && loopCount > count)
                        break;

                    // A stored ParentKey equal to RootFolderParentKey becomes null, which is the
                    // reverse of the substitution made when filtering on the root. Description may
                    // be null, and CreateDate is read without a null check.
                    list.Add(new RawFolder(true)
                    {
                        ParentKey = (reader.GetInt32(0) != RootFolderParentKey) ? (int?)reader.GetInt32(0) : null,
                        Key = reader.GetInt32(1),
                        OwnerKey = reader.GetInt32(2),
                        Name = reader.GetString(3),
                        Description = reader.IsDBNull(4) ? null : reader.GetString(4),
                        CreateDate = (DateTimeOffset)reader.GetDateTime(5)
                    });
                }
                return list;
            }
        }

        /// <summary>
        /// Same TOP-then-skip paging as GetTaskForSqlServer2000NSqlCe3p5. For Index 0 and Count 5,
        /// it selects TOP 5 and keeps all five rows.
        /// </summary>
        protected IList<RawFolder> GetFolderForSqlServer2000(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null)
        {
            var command = CreateCommand();

            var sqlBuilder = new System.Text.StringBuilder();
            sqlBuilder.AppendFormat(@"
    SELECT {0} f.ParentKey, f.FolderKey, f.OwnerKey, f.Name, f.Description, f.CreateDate
        FROM CL2_Folders f
", ((range != null) ? ToTopExpression(range.Index + range.Count) : ""));

            AppendGetFolderGetFolderCountWhere(command, sqlBuilder, filter, securityFilter);

            sqlBuilder.Append(@"
    ORDER BY
");
            if (sort != null)
            {
                // Sorting by name tie-breaks on FolderKey DESC, which keeps one order across pages
                // for folders with equal names. Sorting by key adds no tie-break.
                switch (sort.Target)
                {
                    case FolderSortTarget.Key:
                        sqlBuilder.Append("f.FolderKey ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        break;

                    case FolderSortTarget.Name:
                        sqlBuilder.Append("f.Name ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", f.FolderKey DESC");
                        break;

                    default:
                        throw new InvalidOperationException("Unknown FolderSortTarget");
                }
            }
            else
            {
                // With no sort given, folders are grouped by parent and ordered by key within each
                // parent.
                sqlBuilder.Append("f.ParentKey, f.FolderKey ");
            }

            command.CommandText = sqlBuilder.ToString();
            return ReadCommandOfGetFolder(command,
                range != null ? (int?)range.Index : null, range != null ? (int?)range.Count : null);
        }

        /// <summary>
        /// As in the task version, the numbering order is written inside OVER before the WHERE, and
        /// RowNum counts only folders that pass the filter and security conditions.
        /// </summary>
        protected IList<RawFolder> GetFolderForSqlServer2005(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null)
        {
            var command = CreateCommand();

            var sqlBuilder = new System.Text.StringBuilder();
            sqlBuilder.Append(@"
    SELECT f.ParentKey, f.FolderKey, f.OwnerKey, f.Name, f.Description, f.CreateDate,
        ROW_NUMBER() OVER
        (
            ORDER BY
");
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case FolderSortTarget.Key:
                        sqlBuilder.Append("f.FolderKey ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        break;

                    case FolderSortTarget.Name:
                        sqlBuilder.Append("f.Name ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", f.FolderKey DESC");
                        break;

                    default:
                        throw new InvalidOperationException("Unknown FolderSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append("f.ParentKey, f.FolderKey ");
            }
            sqlBuilder.Append(@"
        ) RowNum
     FROM CL2_Folders f
");

            AppendGetFolderGetFolderCountWhere(command, sqlBuilder, filter, securityFilter);
            // Paging is delegated when a range is given. Otherwise rows come back in RowNum order,
            // and the reader gets no index or count.
            command.CommandText = range != null ? CreatePagingQueryForSqlServer2005(command, sqlBuilder.ToString(), range) : sqlBuilder.ToString() + " ORDER BY RowNum";

            return ReadCommandOfGetFolder(command);
        }

        /// <summary>
        /// Same order rules as the other folder variants. Paging is appended only after the ORDER
        /// BY is complete.
        /// </summary>
        protected IList<RawFolder> GetFolderForSqlCe4(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null)
        {
            var command = CreateCommand();

            var sqlBuilder = new System.Text.StringBuilder();
            sqlBuilder.Append(@"
    SELECT f.ParentKey, f.FolderKey, f.OwnerKey, f.Name, f.Description, f.CreateDate
        FROM CL2_Folders f
");

            AppendGetFolderGetFolderCountWhere(command, sqlBuilder, filter, securityFilter);

            sqlBuilder.Append(@"
    ORDER BY
");
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case FolderSortTarget.Key:
                        sqlBuilder.Append("f.FolderKey ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        break;

                    case FolderSortTarget.Name:
                        sqlBuilder.Append("f.Name ");
                        sqlBuilder.Append(CoolendarCommonApi.Data.DbHandler.ToSqlKeyword(sort.Direction));
                        sqlBuilder.Append(", f.FolderKey DESC");
                        break;

                    default:
                        throw new InvalidOperationException("Unknown FolderSortTarget");
                }
            }
            else
            {
                sqlBuilder.Append("f.ParentKey, f.FolderKey ");
            }

            AppendPagingQueryForSqlCe4(command, sqlBuilder, range);
            command.CommandText = sqlBuilder.ToString();

            return ReadCommandOfGetFolder(command);
        }

        /// <summary>
        /// Fetches folders by key with no security or filter conditions and no ORDER BY. The query
        /// does not use the alias f because it does not go through the shared WHERE builder.
        /// </summary>
        public IList<RawFolder> GetFolder(IList<int> folderKeys)
        {
            var command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT ParentKey, FolderKey, OwnerKey, Name, Description, CreateDate
        FROM CL2_Folders
    WHERE FolderKey IN ({0})
", CoolendarCommonApi.Data.DbHandler.ToInExpression(folderKeys));

            return ReadCommandOfGetFolder(command);
        }

        #endregion
    }
}
