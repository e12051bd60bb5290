/*
 * Reads and writes folder rows, the folders' parent links and their group and user sharing
 * entries, each through one SQL command built on this.CreateCommand(). Folder queries collect
 * their rows through ReadCommandOfGetFolder, and the two GetFolder builders share one WHERE
 * builder, AppendGetFolderGetFolderCountWhere. Every folder with a real parent also gets a row in
 * CL2_FolderParentKeysExceptRootFolder. AddFolder, EditFolder and DeleteFolder keep that table in
 * step with CL2_Folders. Sharing entries are keyed by folder and group, or by folder and user, and
 * store the authority as a character string.
 */
#region Using Directives

using System;
using System.Data;
using System.Collections.Generic;
using System.Text;

using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.DataContracts;

using ApiSqlServerNCeDbHandler = Weldefen.CoolendarCommonApi.Data.SqlServerNCeDbHandler;

#endregion

namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class ElledorSqlServerDbHandler : SqlServerDbHandler, ICommunityDbHandler
    {
        #region GetFolder

        /// <summary>
        /// Concrete handlers implement this; the two protected builders below take the same
        /// arguments and return the same row shape, one paging with TOP and one with ROW_NUMBER.
        /// </summary>
        public abstract IList<RawFolder> GetFolder(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null);

        /// <summary>
        /// Pages with TOP, so the server returns rows up to the end of the window and the reader
        /// gets the start index and count to cut the window out.
        /// </summary>
        protected IList<RawFolder> GetFolderForSqlServer2000(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null)
        {
            // AND ParentKey IN (SELECT ParentKey FROM CL2_FolderParentKeysExceptRootFolder WHERE ...)
            // 같은 방법을 사용할 수 있으나, 성능상으로 큰 차이가 없어 코드를 간결하게 유지보수하기 위해
            // SqlServerNCeDbHandler에서도 사용하는 CL2_FolderParentKeysExceptRootFolder를 사용하지 않음

            IDbCommand command = this.CreateCommand();

            StringBuilder commandText = new StringBuilder();
            // TOP is built from Index + Count because rows before the window must also come back;
            // for Index 20 and Count 10 the expression is built from 30. Without a range, no TOP
            // is added and all matching rows are returned.
            commandText.AppendFormat(@"
    SELECT {0} f.ParentKey, f.FolderKey, f.OwnerKey, f.Name, f.Description, f.CreateDate
        FROM CL2_Folders f
", (range is null) ? "" : ToTopExpression(range.Index + range.Count));

            // Filter and security conditions are appended after FROM and before ORDER BY, so the
            // helper must leave the text ready for the ORDER BY clause.
            AppendGetFolderGetFolderCountWhere(command, commandText, filter, securityFilter);

            commandText.Append(@"
    ORDER BY
");
            // The ORDER BY decides which rows fall inside the TOP window, so it has to match the
            // order the reader expects when it skips Index rows.
            if (sort is object)
            {
                switch (sort.Target)
                {
                    case FolderSortTarget.Key:
                        commandText.Append("f.FolderKey ");
                        commandText.Append(ToSqlKeyword(sort.Direction));
                        break;
                    case FolderSortTarget.Name:
                        commandText.Append("f.Name ");
                        commandText.Append(ToSqlKeyword(sort.Direction));
                        // The FolderKey tie-breaker gives folders with equal names a fixed order,
                        // so a page boundary does not shift between calls.
                        commandText.Append(", f.FolderKey DESC");
                        break;
                    default:
                        // Only Key and Name are handled; any other target value stops the query
                        // before it runs.
                        throw new InvalidOperationException("Unknown FolderSortTarget");
                }
            }
            else
            {
                // With no sort given, rows are grouped by server, then by parent, then by key.
                commandText.Append("f.ServerKey, f.ParentKey, f.FolderKey ");
            }

            command.CommandText = commandText.ToString();
            // Index and count go to the reader only when a range was given; otherwise both are
            // null.
            return ReadCommandOfGetFolder(command, range is null ? (int?)null : range.Index,
                range is null ? (int?)null : range.Count);
        }

        /// <summary>
        /// Numbers rows with ROW_NUMBER in the same sort order as the other builder, so paging can
        /// be done on RowNum inside the SQL statement.
        /// </summary>
        protected IList<RawFolder> GetFolderForSqlServer2005(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null)
        {
            IDbCommand command = this.CreateCommand();

            StringBuilder commandText = new StringBuilder();
            commandText.Append(@"
    SELECT f.ParentKey, f.FolderKey, f.OwnerKey, f.Name, f.Description, f.CreateDate,
        ROW_NUMBER() OVER
        (
            ORDER BY
");
            // This sort only feeds the OVER clause that numbers the rows. The final order comes
            // from RowNum, either here or inside the paging wrapper.
            if (sort is object)
            {
                switch (sort.Target)
                {
                    case FolderSortTarget.Key:
                        commandText.Append("f.FolderKey ");
                        commandText.Append(ToSqlKeyword(sort.Direction));
                        break;
                    case FolderSortTarget.Name:
                        commandText.Append("f.Name ");
                        commandText.Append(ToSqlKeyword(sort.Direction));
                        commandText.Append(", f.FolderKey DESC");
                        break;
                    default:
                        throw new InvalidOperationException("Unknown FolderSortTarget");
                }
            }
            else
            {
                commandText.Append("f.ServerKey, f.ParentKey, f.FolderKey ");
            }
            commandText.Append(@"
        ) RowNum
     FROM CL2_Folders f
");
            // The WHERE clause follows FROM, so ROW_NUMBER counts only the rows that pass the
            // filter. For Index 20 and Count 10, the window is the 21st to 30th filtered rows.
            AppendGetFolderGetFolderCountWhere(command, commandText, filter, securityFilter);
            // Without a range, no paging wrapper is added and every matching row is returned,
            // ordered by RowNum.
            command.CommandText = (range is null) ? commandText.ToString() + " ORDER BY RowNum" :
                CreatePagingQueryForSqlServer2005(command, commandText.ToString(), range);

            // Null index and count tell the reader not to skip or cap rows, because the SQL text
            // already holds only the wanted rows.
            return ReadCommandOfGetFolder(command, null, null);
        }

        /// <summary>
        /// Looks folders up by key with no filter, security check or ORDER BY, so the row order is
        /// whatever the server returns. A key with no folder just yields no row.
        /// </summary>
        public IList<RawFolder> GetFolder(IList<int> folderKeys)
        {
            IDbCommand command = this.CreateCommand();

            command.CommandText = string.Format(@"
    SELECT ParentKey, FolderKey, OwnerKey, Name, Description, CreateDate
        FROM CL2_Folders
    WHERE FolderKey IN ({0})
", ToInExpression(folderKeys));

            return ReadCommandOfGetFolder(command, null, null);
        }
        #endregion

        #region Folder management

        /// <summary>
        /// Records the parent of a non-root folder. Callers invoke it only when a real parent key
        /// exists, never with the root marker.
        /// </summary>
        void AddFolderParentKeysExceptRootFolder(int folderKey, int parentKey)
        {
            IDbCommand addFolderParentKeysExceptRootFolderCommand = this.CreateCommand();
            addFolderParentKeysExceptRootFolderCommand.CommandText = @"
    INSERT INTO CL2_FolderParentKeysExceptRootFolder(FolderKey, ParentKey)
        VALUES(@FolderKey, @ParentKey)
";

            addFolderParentKeysExceptRootFolderCommand.Parameters.Add(
                CreateParameter(addFolderParentKeysExceptRootFolderCommand, "@FolderKey", DbType.Int32, folderKey));

            addFolderParentKeysExceptRootFolderCommand.Parameters.Add(
                CreateParameter(addFolderParentKeysExceptRootFolderCommand, "@ParentKey", DbType.Int32, parentKey));

            addFolderParentKeysExceptRootFolderCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns false when no row exists for the folder. EditFolder uses that result to fall
        /// back to an insert.
        /// </summary>
        bool EditFolderParentKeysExceptRootFolder(int folderKey, int parentKey)
        {
            IDbCommand updateCommand = this.CreateCommand();

            updateCommand.CommandText = @"
    UPDATE CL2_FolderParentKeysExceptRootFolder
        SET ParentKey = @ParentKey
    WHERE FolderKey = @FolderKey
";
            updateCommand.Parameters.Add(CreateParameter(updateCommand, "@ParentKey", DbType.Int32, parentKey));
            updateCommand.Parameters.Add(CreateParameter(updateCommand, "@FolderKey", DbType.Int32, folderKey));
            return updateCommand.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Returns the number of link rows removed. Keys without a link row are skipped without
        /// error.
        /// </summary>
        int DeleteFolderParentKeysExceptRootFolder(IList<int> folderKeys)
        {
            IDbCommand deleteCommand = this.CreateCommand();
            deleteCommand.CommandText = string.Format(@"
    DELETE FROM CL2_FolderParentKeysExceptRootFolder
        WHERE FolderKey IN ({0})
", ToInExpression(folderKeys));

            return deleteCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Keys come from the named identity source, not from an identity column, so AddFolder
        /// knows the key before inserting.
        /// </summary>
        int CreateFolderKey()
        {
            return this.CreateIdentity("CL2_Folders_Identity");
        }

        public int AddFolder(int? parentKey, int ownerKey, string name, string description, DateTime createDate)
        {
            // The key is created first because the same value goes into both the folder row and
            // the parent-link row.
            int folderKey = CreateFolderKey();

            IDbCommand command = this.CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_Folders(ServerKey, ParentKey, FolderKey, OwnerKey, Name, Description, CreateDate)
        VALUES(@ServerKey, @ParentKey, @FolderKey, @OwnerKey, @Name, @Description, @CreateDate)
";
            command.Parameters.Add(CreateParameter(command, "@ServerKey", DbType.Int32, ServerKey));
            // A null parent is stored as RootFolderParentKey in CL2_Folders, but no link row is
            // written for it.
            command.Parameters.Add(CreateParameter(command, "@ParentKey", DbType.Int32, parentKey ?? RootFolderParentKey));
            command.Parameters.Add(CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            // A null description is written as SQL NULL through DBNull.Value.
            command.Parameters.Add(CreateParameter(command, "@Description", DbType.String, description ?? (Object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@CreateDate", DbType.DateTime, createDate));
            command.ExecuteNonQuery();

            // Only folders with a real parent get a link row, so the link table never holds
            // root-level folders.
            if (parentKey is object)
            {
                AddFolderParentKeysExceptRootFolder(folderKey, (int)parentKey);
            }

            return folderKey;
        }

        /// <summary>
        /// Overwrites parent, owner, name and description in one statement; the creation date and
        /// server key stay as they are.
        /// </summary>
        public bool EditFolder(int folderKey, int? parentKey, int ownerKey, string name, string description)
        {
            IDbCommand command = this.CreateCommand();
            command.CommandText = @"
    UPDATE CL2_Folders
        SET ParentKey = @ParentKey,
            OwnerKey = @OwnerKey,
            Name = @Name,
            Description = @Description
    WHERE FolderKey = @FolderKey
";
            command.Parameters.Add(CreateParameter(command, "@ParentKey", DbType.Int32, parentKey ?? RootFolderParentKey));
            command.Parameters.Add(CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            command.Parameters.Add(CreateParameter(command, "@Description", DbType.String, description ?? (Object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));

            // The result reflects only the folder update; the link-table sync below runs even when
            // no folder row matched.
            bool result = command.ExecuteNonQuery() > 0;

            if (parentKey is object)
            {
                // Acts as an upsert: update the existing link row, or insert one when the folder
                // had no parent link before, for example when it moves out of the root.
                if (!EditFolderParentKeysExceptRootFolder(folderKey, (int)parentKey))
                {
                    AddFolderParentKeysExceptRootFolder(folderKey, (int)parentKey);
                }
            }
            else
            {
                // Moving a folder to the root removes its link row, keeping the rule that
                // root-level folders have none.
                DeleteFolderParentKeysExceptRootFolder(new int[] { folderKey });
            }

            return result;
        }

        /// <summary>
        /// Returns only the number of folder rows deleted, not the link rows removed before them.
        /// </summary>
        public int DeleteFolder(IList<int> folderKeys)
        {
            // Link rows are removed first, so no link row is left pointing at a deleted folder.
            DeleteFolderParentKeysExceptRootFolder(folderKeys);

            IDbCommand command = this.CreateCommand();

            command.CommandText = string.Format(@"
    DELETE FROM CL2_Folders
        WHERE FolderKey IN ({0})
", ToInExpression(folderKeys));

            return command.ExecuteNonQuery();
        }
        #endregion

        #region GetFolderSharedGroup

        /// <summary>
        /// Reads columns by position, so the SELECT must list FolderKey, GroupKey and Authority in
        /// that order. Authority is turned back from its stored string with FolderAuthorityHelper.
        /// </summary>
        IList<RawFolderSharedGroup> ReadCommandOfGetFolderSharedGroup(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                var returnValue = new List<RawFolderSharedGroup>();
                while (reader.Read())
                {
                    returnValue.Add(new RawFolderSharedGroup(true)
                    {
                        FolderKey = reader.GetInt32(0),
                        GroupKey = reader.GetInt32(1),
                        Authority = FolderAuthorityHelper.ConvertFrom(reader.GetString(2)).Value
                    });
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Returns the sharing entries of every listed folder, one per folder and group pair.
        /// Folders with no entries add nothing to the list.
        /// </summary>
        public IList<RawFolderSharedGroup> GetFolderSharedGroup(IList<int> folderKeys)
        {
            IDbCommand command = this.CreateCommand();

            command.CommandText = string.Format(@"
    SELECT FolderKey, GroupKey, Authority
        FROM CL2_FolderSharedGroups
    WHERE FolderKey IN ({0})
", ToInExpression(folderKeys));

            return ReadCommandOfGetFolderSharedGroup(command);
        }
        #endregion

        #region FolderSharedGroup management

        public void AddFolderSharedGroup(int folderKey, int groupKey, FolderAuthority authority)
        {
            IDbCommand command = this.CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_FolderSharedGroups(FolderKey, GroupKey, Authority)
        VALUES(@FolderKey, @GroupKey, @Authority)
";
            command.Parameters.Add(CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(CreateParameter(command, "@GroupKey", DbType.Int32, groupKey));
            // The authority is stored as the character form from ConvertToChar, which the readers
            // turn back with ConvertFrom.
            command.Parameters.Add(CreateParameter(command, "@Authority", DbType.String, FolderAuthorityHelper.ConvertToChar(authority)));

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Changes only the authority of an existing pair and returns false when the pair is not
        /// shared.
        /// </summary>
        public bool EditFolderSharedGroup(int folderKey, int groupKey, FolderAuthority authority)
        {
            IDbCommand command = this.CreateCommand();

            command.CommandText = @"
    UPDATE CL2_FolderSharedGroups
        SET Authority = @Authority
    WHERE FolderKey = @FolderKey
        AND GroupKey = @GroupKey
";
            command.Parameters.Add(CreateParameter(command, "@Authority", DbType.String, FolderAuthorityHelper.ConvertToChar(authority)));
            command.Parameters.Add(CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(CreateParameter(command, "@GroupKey", DbType.Int32, groupKey));
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Deletes pairs by position: folderKeys[i] goes with groupKeys[i]. groupKeys needs at
        /// least as many entries as folderKeys; any extra entries are ignored.
        /// </summary>
        public int DeleteFolderSharedGroup(IList<int> folderKeys, IList<int> groupKeys)
        {
            IDbCommand command = this.CreateCommand();

            StringBuilder commandText = new StringBuilder();
            // The always-false 1 <> 1 lets every pair be appended with OR in the same way; with
            // empty lists the statement deletes nothing.
            commandText.Append(@"
    DELETE FROM CL2_FolderSharedGroups
        WHERE 1 <> 1
");
            // Keys are written into the SQL text as integers, and the statement grows by one OR
            // clause per pair; three pairs give three OR clauses.
            for (int i = 0; i < folderKeys.Count; i++)
            {
                commandText.AppendFormat(@"
        OR
        (FolderKey = {0} AND GroupKey = {1})
", folderKeys[i], groupKeys[i]);
            }
            command.CommandText = commandText.ToString();

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every group sharing entry of the listed folders and returns the number of rows
        /// deleted.
        /// </summary>
        public int DeleteFolderSharedGroup(IList<int> folderKeys)
        {
            IDbCommand command = this.CreateCommand();

            command.CommandText = string.Format(@"
    DELETE FROM CL2_FolderSharedGroups
        WHERE FolderKey IN ({0})
", ToInExpression(folderKeys));

            return command.ExecuteNonQuery();
        }
        #endregion

        #region GetFolderSharedUser

        /// <summary>
        /// Same positional reading as the group reader, with UserKey in the second column.
        /// </summary>
        IList<RawFolderSharedUser> ReadCommandOfGetFolderSharedUser(IDbCommand command)
        {
            using (IDataReader reader = command.ExecuteReader())
            {
                var returnValue = new List<RawFolderSharedUser>();
                while (reader.Read())
                {
                    returnValue.Add(new RawFolderSharedUser(true)
                    {
                        FolderKey = reader.GetInt32(0),
                        UserKey = reader.GetInt32(1),
                        Authority = FolderAuthorityHelper.ConvertFrom(reader.GetString(2)).Value
                    });
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Returns the user sharing entries of every listed folder, one per folder and user pair.
        /// </summary>
        public IList<RawFolderSharedUser> GetFolderSharedUser(IList<int> folderKeys)
        {
            IDbCommand command = this.CreateCommand();

            command.CommandText = string.Format(@"
    SELECT FolderKey, UserKey, Authority
        FROM CL2_FolderSharedUsers
    WHERE FolderKey IN ({0})
", ToInExpression(folderKeys));

            return ReadCommandOfGetFolderSharedUser(command);
        }
        #endregion

        #region FolderSharedUser management

        /// <summary>
        /// Adds one folder and user pair with its authority stored in character form.
        /// </summary>
        public void AddFolderSharedUser(int folderKey, int userKey, FolderAuthority authority)
        {
            IDbCommand command = this.CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_FolderSharedUsers(FolderKey, UserKey, Authority)
        VALUES(@FolderKey, @UserKey, @Authority)
";
            command.Parameters.Add(CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.Parameters.Add(CreateParameter(command, "@Authority", DbType.String, FolderAuthorityHelper.ConvertToChar(authority)));

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Changes only the authority of an existing pair and returns false when no row matched.
        /// </summary>
        public bool EditFolderSharedUser(int folderKey, int userKey, FolderAuthority authority)
        {
            IDbCommand command = this.CreateCommand();

            command.CommandText = @"
    UPDATE CL2_FolderSharedUsers
        SET Authority = @Authority
    WHERE FolderKey = @FolderKey
        AND UserKey = @UserKey
";
            command.Parameters.Add(CreateParameter(command, "@Authority", DbType.String, FolderAuthorityHelper.ConvertToChar(authority)));
            command.Parameters.Add(CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Pairs folderKeys[i] with userKeys[i], like the group variant; userKeys needs at least as
        /// many entries as folderKeys.
        /// </summary>
        public int DeleteFolderSharedUser(IList<int> folderKeys, IList<int> userKeys)
        {
            IDbCommand command = this.CreateCommand();

            StringBuilder commandText = new StringBuilder();
            commandText.Append(@"
    DELETE FROM CL2_FolderSharedUsers
        WHERE 1 <> 1
");
            // Each pair adds one OR clause after the always-false start, so empty lists delete
            // nothing.
            for (int i = 0; i < folderKeys.Count; i++)
            {
                commandText.AppendFormat(@"
        OR
        (FolderKey = {0} AND UserKey = {1})
", folderKeys[i], userKeys[i]);
            }
            command.CommandText = commandText.ToString();

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every user sharing entry of the listed folders and returns the number of rows
        /// deleted.
        /// </summary>
        public int DeleteFolderSharedUser(IList<int> folderKeys)
        {
            IDbCommand command = this.CreateCommand();

            command.CommandText = string.Format(@"
    DELETE FROM CL2_FolderSharedUsers
        WHERE FolderKey IN ({0})
", ToInExpression(folderKeys));

            return command.ExecuteNonQuery();
        }
        #endregion
    }
}
