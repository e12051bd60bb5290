/*
 * Writes folders and their sharing rows to a SQL CE database through commands built by
 * CreateCommand. AddFolder, EditFolder and DeleteFolder keep CL2_Folders and the side table
 * CL2_FolderParentKeysExceptRootFolder in step. The side table holds a row only for folders given
 * a real parent, while CL2_Folders stores RootFolderParentKey for top-level folders. Group shares
 * and user shares live in two tables of the same shape, and each has a reader, add, edit, pairwise
 * delete and delete-by-folder. Authority values are stored as strings and converted through
 * FolderAuthorityHelper in both directions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Weldefen.CoolendarCommonApi;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    #region SqlCe 專用工具...

    public abstract partial class SqlCeCoolendarDbHandler
    {
        /// <summary>
        /// Inserts the side-table row that links a folder to a real parent; AddFolder and
        /// EditFolder call it only when a parent key was given.
        /// </summary>
        private void AddFolderParentKeysExceptRootFolder(int folderKey, int parentKey)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_FolderParentKeysExceptRootFolder(FolderKey, ParentKey)
        VALUES(@FolderKey, @ParentKey)
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ParentKey", DbType.Int32, parentKey));

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Repoints an existing side-table row and returns false when no row matched, which
        /// EditFolder reads as "no side-table row yet" and follows with an insert.
        /// </summary>
        private bool EditFolderParentKeysExceptRootFolder(int folderKey, int parentKey)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    UPDATE CL2_FolderParentKeysExceptRootFolder
        SET ParentKey = @ParentKey
    WHERE FolderKey = @FolderKey
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ParentKey", DbType.Int32, parentKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));

            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Removes side-table rows for every listed folder and returns the affected count; the keys
        /// go into the SQL text through DbHandler.ToInExpression, not as parameters.
        /// </summary>
        private int DeleteFolderParentKeysExceptRootFolder(IList<int> folderKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = String.Format(@"
    DELETE FROM CL2_FolderParentKeysExceptRootFolder
        WHERE FolderKey IN ({0})
", DbHandler.ToInExpression(folderKeys));

            return command.ExecuteNonQuery();
        }
    }

    #endregion

    public abstract partial class SqlCeCoolendarDbHandler
    {
        /// <summary>
        /// Draws the next value of the identity named CL2_Folders_Identity before any insert, so
        /// the caller can write the key explicitly and hand it back.
        /// </summary>
        private int CreateFolderKey()
        {
            return CreateIdentity("CL2_Folders_Identity");
        }

        /// <summary>
        /// Returns the new folder's key; a null parentKey makes a top-level folder with no
        /// side-table row.
        /// </summary>
        public int AddFolder(int? parentKey, int ownerKey, string name, string description, DateTime createDate)
        {
            // The key is taken first because the INSERT supplies FolderKey itself instead of
            // letting the table generate it.
            int folderKey = CreateFolderKey();

            IDbCommand command = CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_Folders(ParentKey, FolderKey, OwnerKey, Name, Description, CreateDate)
        VALUES(@ParentKey, @FolderKey, @OwnerKey, @Name, @Description, @CreateDate)
";
            // A missing parent is written as RootFolderParentKey, so this path never stores NULL
            // in ParentKey.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ParentKey", DbType.Int32, parentKey ?? RootFolderParentKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Name", DbType.String, name));
            // The cast to object lets ?? pick between a string and DBNull.Value, so a null
            // description is stored as a database NULL.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Description", DbType.String, description ?? (object)DBNull.Value));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@CreateDate", DbType.DateTime, createDate));

            command.ExecuteNonQuery();

            // Runs after the folder row exists; only folders with a real parent get a side-table
            // row.
            if (parentKey != null)
                AddFolderParentKeysExceptRootFolder(folderKey, parentKey.Value);

            return folderKey;
        }

        /// <summary>
        /// Overwrites parent, owner, name and description of one folder, leaves CreateDate alone,
        /// and returns whether the CL2_Folders UPDATE matched a row.
        /// </summary>
        public bool EditFolder(int folderKey, int? parentKey, int ownerKey, string name, string description)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    UPDATE CL2_Folders
        SET ParentKey = @ParentKey,
            OwnerKey = @OwnerKey,
            Name = @Name,
            Description = @Description
    WHERE FolderKey = @FolderKey
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ParentKey", DbType.Int32, parentKey ?? RootFolderParentKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Name", DbType.String, name));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Description", DbType.String, description ?? (object)DBNull.Value));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));

            bool isSuccess = command.ExecuteNonQuery() > 0;

            // Example: moving from parent 4 to parent 9 updates the side-table row; moving from
            // top level to 9 finds no row, so one is inserted; moving to top level deletes the
            // row. This step runs whatever the main UPDATE returned.
            if (parentKey != null)
            {
                if (EditFolderParentKeysExceptRootFolder(folderKey, parentKey.Value) == false) // update 이 false이면
                    AddFolderParentKeysExceptRootFolder(folderKey, parentKey.Value);
            }
            else
                DeleteFolderParentKeysExceptRootFolder(new int[] { folderKey });

            return isSuccess;
        }

        /// <summary>
        /// Returns only the number of CL2_Folders rows removed, not the side-table count; rows in
        /// the two share tables are not touched here.
        /// </summary>
        public int DeleteFolder(IList<int> folderKeys)
        {
            // Side-table rows for the same keys are deleted before the folder rows.
            DeleteFolderParentKeysExceptRootFolder(folderKeys);

            IDbCommand command = CreateCommand();

            command.CommandText = String.Format(@"
    DELETE FROM CL2_Folders
        WHERE FolderKey IN ({0})
", DbHandler.ToInExpression(folderKeys));

            return command.ExecuteNonQuery();
        }

        #region FolderSharedGroup...

        /// <summary>
        /// Fills the list while the reader is open, and the using block disposes the reader once
        /// the list is returned; columns are read by position and follow the SELECT order
        /// FolderKey, GroupKey, Authority.
        /// </summary>
        private IList<RawFolderSharedGroup> ReadCommandOfGetFolderSharedGroup(IDbCommand command)
        {
            using (IDataReader rdr = command.ExecuteReader())
            {
                List<RawFolderSharedGroup> list = new List<RawFolderSharedGroup>();
                while (rdr.Read())
                {
                    // Authority comes back as a string, and the result of
                    // FolderAuthorityHelper.ConvertFrom is unwrapped with .Value.
                    list.Add(new RawFolderSharedGroup(true)
                        {
                            FolderKey = rdr.GetInt32(0),
                            GroupKey = rdr.GetInt32(1),
                            Authority = FolderAuthorityHelper.ConvertFrom(rdr.GetString(2)).Value
                        });
                }
                return list;
            }
        }

        /// <summary>
        /// Returns every group share of the listed folders; a folder with no shares adds no rows.
        /// </summary>
        public IList<RawFolderSharedGroup> GetFolderSharedGroup(IList<int> folderKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = String.Format(@"
    SELECT FolderKey, GroupKey, Authority
        FROM CL2_FolderSharedGroups
    WHERE FolderKey IN ({0})
", DbHandler.ToInExpression(folderKeys));

            return ReadCommandOfGetFolderSharedGroup(command);
        }

        /// <summary>
        /// Adds one folder/group share, storing the authority as the string from
        /// FolderAuthorityHelper.ConvertToChar.
        /// </summary>
        public void AddFolderSharedGroup(int folderKey, int groupKey, FolderAuthority authority)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_FolderSharedGroups(FolderKey, GroupKey, Authority)
        VALUES(@FolderKey, @GroupKey, @Authority)
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@GroupKey", DbType.Int32, groupKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Authority", DbType.String, FolderAuthorityHelper.ConvertToChar(authority)));

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Changes only the authority of an existing folder/group pair and returns false when that
        /// pair has no row.
        /// </summary>
        public bool EditFolderSharedGroup(int folderKey, int groupKey, FolderAuthority authority)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    UPDATE CL2_FolderSharedGroups
        SET Authority = @Authority
    WHERE FolderKey = @FolderKey
        AND GroupKey = @GroupKey
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Authority", DbType.String, FolderAuthorityHelper.ConvertToChar(authority)));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@GroupKey", DbType.Int32, groupKey));

            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Deletes specific pairs, matching folderKeys[i] with groupKeys[i]; groupKeys needs at
        /// least folderKeys.Count entries, and the return value is the number of rows removed.
        /// </summary>
        public int DeleteFolderSharedGroup(IList<int> folderKeys, IList<int> groupKeys)
        {
            IDbCommand command = CreateCommand();
            StringBuilder builder = new StringBuilder();

            // 1 <> 1 is always false, so every pair can be appended the same way as an OR term,
            // and an empty folderKeys list deletes nothing.
            builder.Append(@"
    DELETE FROM CL2_FolderSharedGroups
        WHERE 1 <> 1
");
            // Example: folderKeys {5, 7} and groupKeys {2, 3} give two OR terms using
            // @FolderKey0=5, @GroupKey0=2, @FolderKey1=7 and @GroupKey1=3, removing rows (5,2) and
            // (7,3).
            for (int index = 0; index < folderKeys.Count; ++index)
            {
                builder.AppendFormat(
                    @"
        OR
        (FolderKey = @FolderKey{0} AND GroupKey = @GroupKey{0})
",
                    index
                );
                // Each parameter name carries the loop index, so each pair binds its own values.
                command.Parameters.Add(DbHandler.CreateParameter(command, "@FolderKey" + index, DbType.Int32, folderKeys[index]));
                command.Parameters.Add(DbHandler.CreateParameter(command, "@GroupKey" + index, DbType.Int32, groupKeys[index]));
            }

            command.CommandText = builder.ToString();

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every group share of the listed folders, whatever the group.
        /// </summary>
        public int DeleteFolderSharedGroup(IList<int> folderKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = String.Format(@"
    DELETE FROM CL2_FolderSharedGroups
        WHERE FolderKey IN ({0})
", DbHandler.ToInExpression(folderKeys));

            return command.ExecuteNonQuery();
        }

        #endregion

        #region FolderSharedUser...

        /// <summary>
        /// Reads rows the same way as the group reader, with UserKey in column 1 and the authority
        /// string converted and unwrapped with .Value.
        /// </summary>
        private IList<RawFolderSharedUser> ReadCommandOfGetFolderSharedUser(IDbCommand command)
        {
            using (IDataReader rdr = command.ExecuteReader())
            {
                List<RawFolderSharedUser> list = new List<RawFolderSharedUser>();
                while (rdr.Read())
                {
                    list.Add(new RawFolderSharedUser(true)
                    {
                        FolderKey = rdr.GetInt32(0),
                        UserKey = rdr.GetInt32(1),
                        Authority = FolderAuthorityHelper.ConvertFrom(rdr.GetString(2)).Value
                    });
                }
                return list;
            }
        }

        /// <summary>
        /// Returns every user share of the listed folders; a folder with no shares adds no rows.
        /// </summary>
        public IList<RawFolderSharedUser> GetFolderSharedUser(IList<int> folderKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = String.Format(@"
    SELECT FolderKey, UserKey, Authority
        FROM CL2_FolderSharedUsers
    WHERE FolderKey IN ({0})
", DbHandler.ToInExpression(folderKeys));

            return ReadCommandOfGetFolderSharedUser(command);
        }

        /// <summary>
        /// Adds one folder/user share, storing the authority as the string from ConvertToChar.
        /// </summary>
        public void AddFolderSharedUser(int folderKey, int userKey, FolderAuthority authority)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    INSERT INTO CL2_FolderSharedUsers(FolderKey, UserKey, Authority)
        VALUES(@FolderKey, @UserKey, @Authority)
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Authority", DbType.String, FolderAuthorityHelper.ConvertToChar(authority)));

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Changes only the authority of an existing folder/user pair and returns false when that
        /// pair has no row.
        /// </summary>
        public bool EditFolderSharedUser(int folderKey, int userKey, FolderAuthority authority)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = @"
    UPDATE CL2_FolderSharedUsers
        SET Authority = @Authority
    WHERE FolderKey = @FolderKey
        AND UserKey = @UserKey
";
            command.Parameters.Add(DbHandler.CreateParameter(command, "@Authority", DbType.String, FolderAuthorityHelper.ConvertToChar(authority)));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@FolderKey", DbType.Int32, folderKey));
            command.Parameters.Add(DbHandler.CreateParameter(command, "@UserKey", DbType.Int32, userKey));

            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Deletes specific pairs, matching folderKeys[i] with userKeys[i]; userKeys needs at least
        /// folderKeys.Count entries.
        /// </summary>
        public int DeleteFolderSharedUser(IList<int> folderKeys, IList<int> userKeys)
        {
            IDbCommand command = CreateCommand();
            StringBuilder builder = new StringBuilder();

            // Starting from an always-false condition lets each pair be added as an OR term, and
            // an empty list deletes nothing.
            builder.Append(@"
    DELETE FROM CL2_FolderSharedUsers
        WHERE 1 <> 1
");
            // Example: folderKeys {5} and userKeys {8} give one term using @FolderKey0=5 and
            // @UserKey0=8, removing row (5,8).
            for (int index = 0; index < folderKeys.Count; ++index)
            {
                builder.AppendFormat(
                    @"
        OR
        (FolderKey = @FolderKey{0} AND UserKey = @UserKey{0})
",
                    index
                );
                command.Parameters.Add(DbHandler.CreateParameter(command, "@FolderKey" + index, DbType.Int32, folderKeys[index]));
                command.Parameters.Add(DbHandler.CreateParameter(command, "@UserKey" + index, DbType.Int32, userKeys[index]));
            }

            command.CommandText = builder.ToString();

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every user share of the listed folders, whatever the user, and returns the
        /// count.
        /// </summary>
        public int DeleteFolderSharedUser(IList<int> folderKeys)
        {
            IDbCommand command = CreateCommand();

            command.CommandText = String.Format(@"
    DELETE FROM CL2_FolderSharedUsers
        WHERE FolderKey IN ({0})
", DbHandler.ToInExpression(folderKeys));

            return command.ExecuteNonQuery();
        }

        #endregion		
    }
}
