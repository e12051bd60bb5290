/*
 * Stores and removes file links, reads and writes server-wide and per-user name/value settings on
 * SQL Server, and reads a crypt type. Each file link is kept in two places: a row in CL2_FileLinks
 * and a row in a per-type table named CL2_FileLink{Type}TargetedFiles. Adding writes the per-type
 * row first, and every delete clears the per-type rows before the CL2_FileLinks rows. Multi-item
 * deletes split their parallel lists by target type through ClassifyFileLink and issue one DELETE
 * per type. Lists passed together are matched by index, so they must share order and be at least
 * as long as the first list. Batched statements start from an always-false WHERE 1 <> 1 and append
 * one OR clause per item.
 */
#region Using Directives


using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.Collections;
using Weldefen.Coolendar2Api.DataContracts;


#endregion


namespace Weldefen.Coolendar2Api.Data
{
    /// <summary/>
    public abstract partial class ElledorSqlServerDbHandler
        : SqlServerDbHandler, ICommunityDbHandler, ICoolendarDbHandler
    {
        #region public

        /// <summary/>
        public IList<FileLink> GetFileLink(IList<int> fileInfoKeys)
        {
            // Fetches every CL2_FileLinks row whose FileInfoKey is in the given list. The keys are
            // written into the SQL text as an IN list by ToInExpression rather than bound as
            // parameters, and ReadCommandOfFileLink turns the rows into FileLink objects.
            var command = CreateCommand();
            command.CommandText = string.Format(@"
    SELECT TargetType, TargetKey, FileInfoKey, OwnerKey, CreateDate
        FROM CL2_FileLinks
    WHERE FileInfoKey IN ({0})
", ToInExpression(fileInfoKeys));

            return ReadCommandOfFileLink(command, null, null);
        }

        #endregion


        #region private

        /// <summary>
        /// Splits parallel lists of target types, target keys and optional file keys into one key
        /// list per type, keeping input order and the index pairing between a type's target and
        /// file lists. For types Calendar, Task, Calendar, keys 1, 2, 3 and files 10, 20, 30, the
        /// result is calendarKeys 1, 3 with calendarFileInfoKeys 10, 30 and taskKeys 2 with
        /// taskFileInfoKeys 20, while the schedule and folder outputs stay empty.
        /// </summary>
        static void ClassifyFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys, IList<int> fileInfoKeys, out IList<int> calendarKeys, out IList<int> scheduleKeys, out IList<int> taskKeys, out IList<int> folderKeys, out IList<int> calendarFileInfoKeys, out IList<int> scheduleFileInfoKeys, out IList<int> taskFileInfoKeys, out IList<int> folderFileInfoKeys)
        {
            // Every output starts as the shared EmptyArray<int>.Value instance, so a type with no
            // entries yields an empty list without allocating, and the per-type delete helpers see
            // it as empty and return early.
            calendarKeys = EmptyArray<int>.Value;
            scheduleKeys = EmptyArray<int>.Value;
            taskKeys = EmptyArray<int>.Value;
            folderKeys = EmptyArray<int>.Value;
            calendarFileInfoKeys = EmptyArray<int>.Value;
            scheduleFileInfoKeys = EmptyArray<int>.Value;
            taskFileInfoKeys = EmptyArray<int>.Value;
            folderFileInfoKeys = EmptyArray<int>.Value;

            for (int i = 0; i < targetTypes.Count; i++)
            {
                switch (targetTypes[i])
                {
                    case FileLinkTargetType.Calendar:
                        // A reference comparison against the shared empty instance tells whether
                        // this output is still unallocated. The first Calendar entry replaces it
                        // with a new List<int> so that Add has a growable list, and the same
                        // pattern repeats for each type below.
                        if ((object)calendarKeys == EmptyArray<int>.Value)
                        {
                            calendarKeys = new List<int>();
                        }
                        calendarKeys.Add(targetKeys[i]);

                        // When fileInfoKeys is null, as in the target-only delete path, the
                        // file-info outputs stay empty and only target keys are collected.
                        if (fileInfoKeys != null)
                        {
                            if ((object)calendarFileInfoKeys == EmptyArray<int>.Value)
                            {
                                calendarFileInfoKeys = new List<int>();
                            }
                            calendarFileInfoKeys.Add(fileInfoKeys[i]);
                        }
                        break;

                    case FileLinkTargetType.Schedule:
                        if ((object)scheduleKeys == EmptyArray<int>.Value)
                        {
                            scheduleKeys = new List<int>();
                        }
                        scheduleKeys.Add(targetKeys[i]);

                        if (fileInfoKeys != null)
                        {
                            if ((object)scheduleFileInfoKeys == EmptyArray<int>.Value)
                            {
                                scheduleFileInfoKeys = new List<int>();
                            }
                            scheduleFileInfoKeys.Add(fileInfoKeys[i]);
                        }
                        break;

                    case FileLinkTargetType.Task:
                        if ((object)taskKeys == EmptyArray<int>.Value)
                        {
                            taskKeys = new List<int>();
                        }
                        taskKeys.Add(targetKeys[i]);

                        if (fileInfoKeys != null)
                        {
                            if ((object)taskFileInfoKeys == EmptyArray<int>.Value)
                            {
                                taskFileInfoKeys = new List<int>();
                            }
                            taskFileInfoKeys.Add(fileInfoKeys[i]);
                        }
                        break;

                    case FileLinkTargetType.Folder:
                        if ((object)folderKeys == EmptyArray<int>.Value)
                        {
                            folderKeys = new List<int>();
                        }
                        folderKeys.Add(targetKeys[i]);

                        if (fileInfoKeys != null)
                        {
                            if ((object)folderFileInfoKeys == EmptyArray<int>.Value)
                            {
                                folderFileInfoKeys = new List<int>();
                            }
                            folderFileInfoKeys.Add(fileInfoKeys[i]);
                        }
                        break;

                    // An unrecognised type throws while classifying, so the calling delete helper
                    // issues no per-type DELETE at all.
                    default:
                        throw new InvalidOperationException(string.Format("Unknown FileLinkTargetType '{0}'", targetTypes[i]));
                }
            }
        }

        /// <summary>
        /// Builds the per-type table name from the enum name, so Calendar gives
        /// CL2_FileLinkCalendarTargetedFiles. The result must match an entry in
        /// CL2_FileLinkXxxTargetedFilesTableNames, which the file-key-only delete walks instead of
        /// calling this.
        /// </summary>
        private static string ConvertToFileLinkXxxTargetedFilesTableName(FileLinkTargetType targetType)
        {
            return "CL2_FileLink" + targetType.ToString() + "TargetedFiles";
        }

        /// <summary>
        /// Builds the target key column of the per-type table, so Schedule gives ScheduleKey.
        /// </summary>
        private static string ConvertToFileLinkXxxTargetedFilesXxxKeyName(FileLinkTargetType targetType)
        {
            return targetType.ToString() + "Key";
        }

        private void AddFileLinkXxxTargetedFile(FileLinkTargetType targetType, int targetKey, int fileInfoKey)
        {
            // Table and column names cannot be SQL parameters, so they are formatted into the text
            // from the enum name, while the two key values are bound as Int32 parameters.
            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO {0}({1}, FileInfoKey)
        VALUES(@TargetKey, @FileInfoKey)
", ConvertToFileLinkXxxTargetedFilesTableName(targetType), ConvertToFileLinkXxxTargetedFilesXxxKeyName(targetType));
            command.Parameters.Add(CreateParameter(command, "@TargetKey", DbType.Int32, targetKey));
            command.Parameters.Add(CreateParameter(command, "@FileInfoKey", DbType.Int32, fileInfoKey));
            command.ExecuteNonQuery();
        }

        private void DeleteFileLinkXxxTargetedFile(FileLinkTargetType targetType, IList<int> targetKeys, IList<int> fileInfoKeys)
        {
            // Empty input returns before a command is created, which is how types that got no
            // entries from ClassifyFileLink are skipped.
            if (!targetKeys.Any())
            {
                return;
            }

            var command = CreateCommand();
            var builder = new StringBuilder();
            // Starting WHERE with the always-false 1 <> 1 lets every pair be appended the same way
            // as OR (...). With one pair of type Task, key 5 and file 9, the text becomes DELETE
            // FROM CL2_FileLinkTaskTargetedFiles WHERE 1 <> 1 OR (TaskKey = 5 AND FileInfoKey =
            // 9).
            builder.AppendFormat(@"
    DELETE FROM {0}
        WHERE
            1 <> 1
", ConvertToFileLinkXxxTargetedFilesTableName(targetType));
            var key = ConvertToFileLinkXxxTargetedFilesXxxKeyName(targetType);

            // targetKeys and fileInfoKeys are read at the same index, so fileInfoKeys needs at
            // least targetKeys.Count entries. The integers are written straight into the SQL text.
            for (int i = 0; i < targetKeys.Count; i++)
            {
                builder.AppendFormat(@"
                OR
                ({0} = {1} AND FileInfoKey = {2})
", key, targetKeys[i], fileInfoKeys[i]);
            }

            command.CommandText = builder.ToString();
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Splits mixed-type (type, target, file) triples by type and runs one pair-matching DELETE
        /// per per-type table. Types with no entries return early inside the single-type overload.
        /// </summary>
        private void DeleteFileLinkXxxTargetedFile(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys, IList<int> fileInfoKeys)
        {
            if (!targetTypes.Any())
            {
                return;
            }

            IList<int> calendarKeys;
            IList<int> scheduleKeys;
            IList<int> taskKeys;
            IList<int> folderKeys;
            IList<int> calendarFileInfoKeys;
            IList<int> scheduleFileInfoKeys;
            IList<int> taskFileInfoKeys;
            IList<int> folderFileInfoKeys;

            ClassifyFileLink(targetTypes, targetKeys, fileInfoKeys, out calendarKeys, out scheduleKeys, out taskKeys, out folderKeys, out calendarFileInfoKeys, out scheduleFileInfoKeys, out taskFileInfoKeys, out folderFileInfoKeys);

            DeleteFileLinkXxxTargetedFile(FileLinkTargetType.Calendar, calendarKeys, calendarFileInfoKeys);
            DeleteFileLinkXxxTargetedFile(FileLinkTargetType.Schedule, scheduleKeys, scheduleFileInfoKeys);
            DeleteFileLinkXxxTargetedFile(FileLinkTargetType.Task, taskKeys, taskFileInfoKeys);
            DeleteFileLinkXxxTargetedFile(FileLinkTargetType.Folder, folderKeys, folderFileInfoKeys);
        }

        /// <summary>
        /// Removes every row of one per-type table for the given targets, whatever file they point
        /// to, using an IN list.
        /// </summary>
        private void DeleteFileLinkXxxTargetedFile(FileLinkTargetType targetType, IList<int> targetKeys)
        {
            if (!targetKeys.Any())
            {
                return;
            }

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM {0}
        WHERE {1} IN ({2})
", ConvertToFileLinkXxxTargetedFilesTableName(targetType), ConvertToFileLinkXxxTargetedFilesXxxKeyName(targetType), ToInExpression(targetKeys));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Uses the same split as the triple overload but passes null file keys to
        /// ClassifyFileLink, so only target keys are collected and each type's rows are deleted by
        /// target alone.
        /// </summary>
        private void DeleteFileLinkXxxTargetedFile(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys)
        {
            if (!targetTypes.Any())
            {
                return;
            }

            IList<int> calendarKeys;
            IList<int> scheduleKeys;
            IList<int> taskKeys;
            IList<int> folderKeys;
            IList<int> calendarFileInfoKeys;
            IList<int> scheduleFileInfoKeys;
            IList<int> taskFileInfoKeys;
            IList<int> folderFileInfoKeys;

            ClassifyFileLink(targetTypes, targetKeys, null, out calendarKeys, out scheduleKeys, out taskKeys, out folderKeys, out calendarFileInfoKeys, out scheduleFileInfoKeys, out taskFileInfoKeys, out folderFileInfoKeys);

            DeleteFileLinkXxxTargetedFile(FileLinkTargetType.Calendar, calendarKeys);
            DeleteFileLinkXxxTargetedFile(FileLinkTargetType.Schedule, scheduleKeys);
            DeleteFileLinkXxxTargetedFile(FileLinkTargetType.Task, taskKeys);
            DeleteFileLinkXxxTargetedFile(FileLinkTargetType.Folder, folderKeys);
        }

        /// <summary>
        /// Removes rows for the given files from all four per-type tables, because a file key alone
        /// does not say which type table holds its links.
        /// </summary>
        private void DeleteFileLinkXxxTargetedFile(IList<int> fileInfoKeys)
        {
            if (!fileInfoKeys.Any())
            {
                return;
            }

            // The doubled braces survive this first Format as a literal {0}. The IN list is filled
            // now, and the table name is filled per table in the loop below.
            var sql = string.Format(@"
    DELETE FROM {{0}}
        WHERE FileInfoKey IN ({0})
", ToInExpression(fileInfoKeys));
            var command = CreateCommand();

            // One command is reused for all tables by swapping its CommandText, which works
            // because the statement carries no parameters.
            foreach (var tableName in CL2_FileLinkXxxTargetedFilesTableNames)
            {
                command.CommandText = string.Format(sql, tableName);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Must list one table for each FileLinkTargetType handled in ClassifyFileLink, named the
        /// way ConvertToFileLinkXxxTargetedFilesTableName builds it. Otherwise the file-key delete
        /// leaves rows behind in the table that is not listed.
        /// </summary>
        static string[] CL2_FileLinkXxxTargetedFilesTableNames = new string[] { "CL2_FileLinkCalendarTargetedFiles", "CL2_FileLinkScheduleTargetedFiles", "CL2_FileLinkTaskTargetedFiles", "CL2_FileLinkFolderTargetedFiles" };

        #endregion


        #region ICommunityDbHandler implement

        #region FileLink

        /// <summary/>
        public void AddFileLink(FileLinkTargetType targetType, int targetKey, int fileInfoKey, int ownerKey, DateTime createDate)
        {
            // The per-type row is written before the CL2_FileLinks row, each as its own command.
            // The target type is stored in CL2_FileLinks as the string from
            // FileLinkTargetTypeHelper.ConvertToString.
            AddFileLinkXxxTargetedFile(targetType, targetKey, fileInfoKey);

            var command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_FileLinks(TargetType, TargetKey, FileInfoKey, OwnerKey, CreateDate)
        VALUES(@TargetType, @TargetKey, @FileInfoKey, @OwnerKey, @CreateDate)
";
            command.Parameters.Add(CreateParameter(command, "@TargetType", DbType.String, FileLinkTargetTypeHelper.ConvertToString(targetType)));
            command.Parameters.Add(CreateParameter(command, "@TargetKey", DbType.Int32, targetKey));
            command.Parameters.Add(CreateParameter(command, "@FileInfoKey", DbType.Int32, fileInfoKey));
            command.Parameters.Add(CreateParameter(command, "@OwnerKey", DbType.Int32, ownerKey));
            command.Parameters.Add(CreateParameter(command, "@CreateDate", DbType.DateTime, createDate));
            command.ExecuteNonQuery();
        }

        /// <summary/>
        public int DeleteFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys, IList<int> fileInfoKeys)
        {
            // Per-type rows are removed first, and the returned count comes only from the
            // CL2_FileLinks delete below.
            DeleteFileLinkXxxTargetedFile(targetTypes, targetKeys, fileInfoKeys);

            var command = CreateCommand();
            var builder = new StringBuilder();
            builder.Append(@"
    DELETE FROM CL2_FileLinks
        WHERE
            1 <> 1
");

            // Each triple gets its own type parameter named with its index (@TargetType0,
            // @TargetType1, ...) so names stay unique, while the keys are inlined. With empty
            // lists only WHERE 1 <> 1 remains and zero rows are deleted.
            for (var i = 0; i < targetTypes.Count; i++)
            {
                var targetTypeParameterName = "@TargetType" + i;
                builder.AppendFormat(@"
            OR
            (TargetType = {0} AND TargetKey = {1} AND FileInfoKey = {2})
", targetTypeParameterName, targetKeys[i], fileInfoKeys[i]);
                command.Parameters.Add(CreateParameter(command, targetTypeParameterName, DbType.String, FileLinkTargetTypeHelper.ConvertToString(targetTypes[i])));
            }

            command.CommandText = builder.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary/>
        public int DeleteFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys)
        {
            // Deletes every link of each given target regardless of file, first from the per-type
            // tables and then from CL2_FileLinks. Returns the CL2_FileLinks row count.
            DeleteFileLinkXxxTargetedFile(targetTypes, targetKeys);

            var command = CreateCommand();
            var builder = new StringBuilder();
            builder.Append(@"
    DELETE FROM CL2_FileLinks
        WHERE
            1 <> 1
");

            for (var i = 0; i < targetTypes.Count; i++)
            {
                var targetTypeParameterName = "@TargetType" + i;
                builder.AppendFormat(@"
            OR
            (TargetType = {0} AND TargetKey = {1})
", targetTypeParameterName, targetKeys[i]);
                command.Parameters.Add(CreateParameter(command, targetTypeParameterName, DbType.String, FileLinkTargetTypeHelper.ConvertToString(targetTypes[i])));
            }

            command.CommandText = builder.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary/>
        public int DeleteFileLink(IList<int> fileInfoKeys)
        {
            // Clears the files' rows from every per-type table, then from CL2_FileLinks with an IN
            // list. The return value counts CL2_FileLinks rows only.
            DeleteFileLinkXxxTargetedFile(fileInfoKeys);

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    DELETE FROM CL2_FileLinks
        WHERE FileInfoKey IN ({0})
", ToInExpression(fileInfoKeys));
            return command.ExecuteNonQuery();
        }

        #endregion


        #region ServerConfig

        /// <summary/>
        IList<NameValue> ReadCommandOfGetServerConfig(IDbCommand command)
        {
            // The SELECT that built the command must return Name then Value in that order. A NULL
            // Value becomes null instead of making GetString throw.
            using (var reader = command.ExecuteReader())
            {
                var items = new List<NameValue>();

                while (reader.Read())
                {
                    items.Add(new NameValue(true) { Name = reader.GetString(0), Value = reader.IsDBNull(1) ? null : reader.GetString(1) });
                }

                return items;
            }
        }

        /// <summary/>
        public IList<NameValue> GetServerConfig(IList<string> names)
        {
            var command = CreateCommand();
            var builder = new StringBuilder();
            builder.Append(@"
    SELECT Name, Value
        FROM CL2_ServerConfigs
    WHERE 1 <> 1
");

            // Names are bound as @Name0, @Name1, and so on. For names a and b the filter reads
            // WHERE 1 <> 1 OR Name = @Name0 OR Name = @Name1, and an empty list returns no rows.
            for (var i = 0; i < names.Count; i++)
            {
                var nameParameterName = "@Name" + i;
                builder.AppendFormat(@"
        OR
        Name = {0}
", nameParameterName);
                command.Parameters.Add(CreateParameter(command, nameParameterName, DbType.String, names[i]));
            }

            command.CommandText = builder.ToString();
            return ReadCommandOfGetServerConfig(command);
        }

        /// <summary/>
        public void AddServerConfig(string name, string value)
        {
            var command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ServerConfigs(Name, Value)
        VALUES(@Name, @Value)
";
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            // The cast to object gives ?? a common type with DBNull, so a null value is stored as
            // SQL NULL.
            command.Parameters.Add(CreateParameter(command, "@Value", DbType.String, value ?? (object)DBNull.Value));
            command.ExecuteNonQuery();
        }

        /// <summary/>
        public bool EditServerConfig(string name, string value)
        {
            var command = CreateCommand();
            command.CommandText = @"
    UPDATE CL2_ServerConfigs
        SET Value = @Value
    WHERE Name = @Name
";
            command.Parameters.Add(CreateParameter(command, "@Value", DbType.String, value ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            // Returns false when no row has this name. The method never inserts, so a new name
            // needs AddServerConfig.
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary/>
        public int DeleteServerConfig(IList<string> names)
        {
            var command = CreateCommand();
            var builder = new StringBuilder();
            builder.Append(@"
    DELETE FROM CL2_ServerConfigs
        WHERE 1 <> 1
");

            // Returns the number of rows deleted. An empty list leaves only 1 <> 1 and deletes
            // nothing.
            for (var i = 0; i < names.Count; i++)
            {
                var nameParameterName = "@Name" + i;
                builder.AppendFormat(@"
        OR
        Name = {0}
", nameParameterName);
                command.Parameters.Add(CreateParameter(command, nameParameterName, DbType.String, names[i]));
            }

            command.CommandText = builder.ToString();
            return command.ExecuteNonQuery();
        }

        #endregion


        #region UserConfig

        /// <summary/>
        IList<UserNameValue> ReadCommandOfGetServerUserConfig(IDbCommand command)
        {
            using (var reader = command.ExecuteReader())
            {
                var items = new List<UserNameValue>();

                while (reader.Read())
                {
                    // Columns are read by position as UserKey, Name and Value, and a NULL Value
                    // becomes null.
                    items.Add(new UserNameValue(true) { UserKey = reader.GetInt32(0), Name = reader.GetString(1), Value = reader.IsDBNull(2) ? null : reader.GetString(2) });
                }

                return items;
            }
        }

        /// <summary/>
        public IList<UserNameValue> GetServerUserConfig(IList<int> userKeys, IList<string> names)
        {
            var command = CreateCommand();
            var builder = new StringBuilder();
            builder.Append(@"
    SELECT UserKey, Name, Value
        FROM CL2_ServerUserConfigs
    WHERE 1 <> 1
");

            // userKeys and names are paired by index, so names needs at least userKeys.Count
            // entries. For keys 4, 4 and names x, y the filter is (UserKey = 4 AND Name = @Name0)
            // OR (UserKey = 4 AND Name = @Name1), with the integer inlined and the name bound as a
            // parameter.
            for (var i = 0; i < userKeys.Count; i++)
            {
                var nameParameterName = "@Name" + i;
                builder.AppendFormat(@"
        OR
        (UserKey = {0} AND Name = {1})
", userKeys[i], nameParameterName);
                command.Parameters.Add(CreateParameter(command, nameParameterName, DbType.String, names[i]));
            }

            command.CommandText = builder.ToString();
            return ReadCommandOfGetServerUserConfig(command);
        }

        /// <summary/>
        public IList<UserNameValue> GetServerUserConfig(IList<int> userKeys)
        {
            var command = CreateCommand();
            // Returns every setting of the listed users, whatever their names.
            command.CommandText = string.Format(@"
    SELECT UserKey, Name, Value
        FROM CL2_ServerUserConfigs
    WHERE UserKey IN ({0})
", ToInExpression(userKeys));
            return ReadCommandOfGetServerUserConfig(command);
        }

        /// <summary/>
        public void AddServerUserConfig(int userKey, string name, string value)
        {
            var command = CreateCommand();
            command.CommandText = @"
    INSERT INTO CL2_ServerUserConfigs(UserKey, Name, Value)
        VALUES(@UserKey, @Name, @Value)
";
            command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            command.Parameters.Add(CreateParameter(command, "@Value", DbType.String, value ?? (object)DBNull.Value));
            command.ExecuteNonQuery();
        }

        /// <summary/>
        public bool EditServerUserConfig(int userKey, string name, string value)
        {
            // Updates only an existing (user, name) row and reports whether one matched. It never
            // inserts.
            var command = CreateCommand();
            command.CommandText = @"
    UPDATE CL2_ServerUserConfigs
        SET Value = @Value
    WHERE UserKey = @UserKey
        AND Name = @Name
";
            command.Parameters.Add(CreateParameter(command, "@Value", DbType.String, value ?? (object)DBNull.Value));
            command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
            command.Parameters.Add(CreateParameter(command, "@Name", DbType.String, name));
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary/>
        public int DeleteServerUserConfig(IList<int> userKeys, IList<string> names)
        {
            var command = CreateCommand();
            var builder = new StringBuilder();
            builder.Append(@"
    DELETE FROM CL2_ServerUserConfigs
        WHERE 1 <> 1
");

            // Uses the same index pairing as the filtered read and returns the rows deleted, zero
            // for empty lists.
            for (var i = 0; i < userKeys.Count; i++)
            {
                var nameParameterName = "@Name" + i;
                builder.AppendFormat(@"
        OR
        (UserKey = {0} AND Name = {1})
", userKeys[i], nameParameterName);
                command.Parameters.Add(CreateParameter(command, nameParameterName, DbType.String, names[i]));
            }

            command.CommandText = builder.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary/>
        public int DeleteServerUserConfig(IList<int> userKeys)
        {
            var command = CreateCommand();
            // Removes every setting of the listed users in one statement.
            command.CommandText = string.Format(@"
    DELETE FROM CL2_ServerUserConfigs
        WHERE UserKey IN ({0})
", ToInExpression(userKeys));
            return command.ExecuteNonQuery();
        }

        #endregion


        #region CryptType

        /// <summary/>
        public int GetCryptType()
        {
            // check for CD_Server
            var command = CreateCommand();
            // Looks up CD_Server in INFORMATION_SCHEMA first, so a database without that table
            // yields 0 instead of failing on the query below.
            command.CommandText =
                @"
SELECT TABLE_NAME
FROM INFORMATION_SCHEMA.TABLES 
WHERE TABLE_NAME = 'CD_Server'
";
            using (var datareader = command.ExecuteReader())
            {
                // if table not exists, return default value
                if (!datareader.Read()) return 0;
                if (datareader.IsDBNull(0)) return 0;
            }


            // The command is reused with new text only after the first reader has been disposed,
            // which frees the connection for the next reader.
            command.CommandText = @"
    SELECT CryptType
	    FROM CD_Server
";

            using (var reader = command.ExecuteReader())
            {
                // Only the first row is read. A missing row or a NULL CryptType both give 0, the
                // same default as a missing table.
                if (!reader.Read())
                {
                    return 0;
                }

                if (!reader.IsDBNull(0))
                {
                    return reader.GetInt32(0);
                }

                return 0;
            }
        }

        #endregion

        #endregion
    }
}
