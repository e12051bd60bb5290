/*
 * Stores and queries file links and server configuration rows through ADO.NET commands built with
 * this handler's CreateCommand and CreateParameter. Each file link is kept in two places. One is a
 * row in CL2_FileLinks holding type, target key, file key, owner and date. The other is a row in a
 * per-type table (calendar, schedule, task or folder) whose name is derived from the target type.
 * Adding writes the per-type row first, and every delete clears the per-type rows before the
 * matching CL2_FileLinks rows. Batch reads and deletes start from an always-false condition,
 * append one OR branch per input item, and read parallel lists by the same index; server-wide and
 * per-user settings are plain name/value tables handled with the same query patterns.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using Weldefen.CoolendarCommonApi.Collections;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.Security;
using Weldefen.Coolendar2Api.DataContracts;


#endregion

namespace Weldefen.Coolendar2Api.Data
{

/// <summary>
/// Coolendar 데이터베이스에 대한 명령 기능을 하는 SqlCeDbHandler 나 그 자식 타입들이 상속해서 구현해야 하는 추상 클래스 입니다.
/// </summary>
public abstract partial class SqlCeCoolendarDbHandler : SqlCeDbHandler, ICoolendarDbHandler
{

#region Notice File

    #region FileLink

        #region Read

        /// <summary>
        /// The four per-type link tables, spelled exactly as
        /// ConvertToFileLinkXxxTargetedFilesTableName builds them from the Calendar, Schedule, Task
        /// and Folder values. The delete by file key walks this array because it has no target type
        /// from which to derive a single table name.
        /// </summary>
        private static string[] CL2_FileLinkXxxTargetedFilesTableNames = new [] {
            "CL2_FileLinkCalendarTargetedFiles",
            "CL2_FileLinkScheduleTargetedFiles",
            "CL2_FileLinkTaskTargetedFiles",
            "CL2_FileLinkFolderTargetedFiles",
        };

        /// <summary>
        /// <see cref="FileLink"/>를 읽습니다.
        /// </summary>
        /// <param name="targetTypes">대상 종류의 컬렉션</param>
        /// <param name="targetKeys">대상 키의 컬렉션</param>
        public IList<FileLink> GetFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys)
        {
            IDbCommand cmd = this.CreateCommand();

            StringBuilder sb = new StringBuilder();
            // The query starts from the always-false "1 <> 1" so every pair can be appended the
            // same way as an OR branch. When targetTypes is empty no branch is added and the
            // select matches no rows.
            sb.Append(
@"
    SELECT TargetType, TargetKey, FileInfoKey, OwnerKey, CreateDate
        FROM CL2_FileLinks
    WHERE 
        1 <> 1
");
            // targetTypes and targetKeys are parallel: entry i of each forms one pair, and the
            // loop runs over targetTypes.Count, so targetKeys must have at least that many items.
            // For two pairs the WHERE reads 1 <> 1 OR (TargetType = @TargetType0 AND TargetKey =
            // 5) OR (TargetType = @TargetType1 AND TargetKey = 9).
            for(int i = 0; i < targetTypes.Count; ++i)
            {
                string parameterName = "@TargetType" + i;
                sb.AppendFormat(
@"
        OR
        (TargetType = {0} AND TargetKey = {1})
", parameterName, targetKeys[i]);
                // The target type goes in as a numbered string parameter converted by
                // FileLinkTargetTypeHelper, while the integer key is written straight into the SQL
                // text.
                cmd.Parameters.Add(CreateParameter(cmd, parameterName, DbType.String, FileLinkTargetTypeHelper.ConvertToString(targetTypes[i])));
            }

            cmd.CommandText = sb.ToString();

            // Row reading is shared with the other FileLink query through ReadCommandOfFileLink;
            // both of its extra arguments are passed as null here.
            return ReadCommandOfFileLink(cmd, null, null);
        }

        /// <summary>
        /// <see cref="FileLink"/> 를 읽습니다.
        /// </summary>
        /// <param name="fileInfoKeys">내부 파일 키의 컬렉션</param>
        public IList<FileLink> GetFileLink(IList<int> fileInfoKeys)
        {
            IDbCommand cmd = this.CreateCommand();

            // The file keys are formatted into an IN list by ToInExpression, so links to any of
            // the given files are returned whatever their target type.
            cmd.CommandText = string.Format(
@"
    SELECT TargetType, TargetKey, FileInfoKey, OwnerKey, CreateDate
        FROM CL2_FileLinks
    WHERE FileInfoKey IN ({0})
", ToInExpression(fileInfoKeys));


            return ReadCommandOfFileLink(cmd, null, null);
        }

        #endregion

        #region Add, Delete

        /// <summary>
        /// Splits parallel type/key lists into one key list per target type. When fileInfoKeys is
        /// given it also builds a file key list per type in the same order, so entry j of
        /// calendarKeys pairs with entry j of calendarFileInfoKeys. For example, types [Task,
        /// Calendar, Task], keys [3, 7, 8] and file keys [10, 11, 12] give taskKeys [3, 8],
        /// taskFileInfoKeys [10, 12], calendarKeys [7] and calendarFileInfoKeys [11].
        /// </summary>
        static private void ClassifyFileLink(
            IList<FileLinkTargetType> targetTypes
            , IList<int> targetKeys
            , IList<int> fileInfoKeys
            , out IList<int> calendarKeys
            , out IList<int> scheduleKeys
            , out IList<int> taskKeys
            , out IList<int> folderKeys
            , out IList<int> calendarFileInfoKeys
            , out IList<int> scheduleFileInfoKeys
            , out IList<int> taskFileInfoKeys
            , out IList<int> folderFileInfoKeys
        )
        {
            // Every output starts as the shared empty array. The reference comparisons below treat
            // that instance as "no list yet" and swap in a new List<int> on the first item of that
            // type, so nothing is ever added to the shared array. Types that never appear leave
            // their outputs as that empty instance.
            calendarKeys = EmptyArray<int>.Value;
            scheduleKeys = EmptyArray<int>.Value;
            taskKeys = EmptyArray<int>.Value;
            folderKeys = EmptyArray<int>.Value;

            calendarFileInfoKeys = EmptyArray<int>.Value;
            scheduleFileInfoKeys = EmptyArray<int>.Value;
            taskFileInfoKeys = EmptyArray<int>.Value;
            folderFileInfoKeys = EmptyArray<int>.Value;

            for(int i = 0; i < targetTypes.Count; ++i)
            {
                switch(targetTypes[i])
                {
                    case FileLinkTargetType.Calendar:
                        if(calendarKeys == EmptyArray<int>.Value)
                        {
                            calendarKeys = new List<int>();
                        }
                        calendarKeys.Add(targetKeys[i]);
                        // With fileInfoKeys null, as on the delete-by-target path, the file key
                        // outputs stay empty and only target keys are collected.
                        if(fileInfoKeys != null)
                        {
                            if(calendarFileInfoKeys == EmptyArray<int>.Value)
                            {
                                calendarFileInfoKeys = new List<int>();
                            }
                            calendarFileInfoKeys.Add(fileInfoKeys[i]);
                        }
                        break;

                    case FileLinkTargetType.Schedule:
                        if(scheduleKeys == EmptyArray<int>.Value)
                        {
                            scheduleKeys = new List<int>();
                        }
                        scheduleKeys.Add(targetKeys[i]);
                        if(fileInfoKeys != null)
                        {
                            if(scheduleFileInfoKeys == EmptyArray<int>.Value)
                            {
                                scheduleFileInfoKeys = new List<int>();
                            }
                            scheduleFileInfoKeys.Add(fileInfoKeys[i]);
                        }
                        break;

                    case FileLinkTargetType.Task:
                        if(taskKeys == EmptyArray<int>.Value)
                        {
                            taskKeys = new List<int>();
                        }
                        taskKeys.Add(targetKeys[i]);
                        if(fileInfoKeys != null)
                        {
                            if(taskFileInfoKeys == EmptyArray<int>.Value)
                            {
                                taskFileInfoKeys = new List<int>();
                            }
                            taskFileInfoKeys.Add(fileInfoKeys[i]);
                        }
                        break;

                    case FileLinkTargetType.Folder:
                        if(folderKeys == EmptyArray<int>.Value)
                        {
                            folderKeys = new List<int>();
                        }
                        folderKeys.Add(targetKeys[i]);
                        if(fileInfoKeys != null)
                        {
                            if(folderFileInfoKeys == EmptyArray<int>.Value)
                            {
                                folderFileInfoKeys = new List<int>();
                            }
                            folderFileInfoKeys.Add(fileInfoKeys[i]);
                        }
                        break;

                    default:
                        // Any value outside the four handled types aborts the whole
                        // classification. Both callers classify before issuing any DELETE, so
                        // nothing is removed for a batch containing such a value.
                        throw new InvalidOperationException(string.Format("Unknown FileLinkTargetType '{0}'", targetTypes[i]));
                }
            }
        }

        #region FileLinkXxxTargetedFiles

        /// <summary>
        /// Builds the per-type table name from the enum member's name; for example, Folder gives
        /// "CL2_FileLinkFolderTargetedFiles". The table used therefore follows the enum's ToString
        /// text.
        /// </summary>
        private static string ConvertToFileLinkXxxTargetedFilesTableName(FileLinkTargetType targetType)
        {
            return String.Concat("CL2_FileLink", targetType.ToString(), "TargetedFiles");
        }

        /// <summary>
        /// The key column in each per-type table is named after the type; for example, Schedule
        /// gives "ScheduleKey".
        /// </summary>
        private static string ConvertToFileLinkXxxTargetedFilesXxxKeyName(FileLinkTargetType targetType)
        {
            return String.Concat(targetType.ToString(), "Key");
        }

        /// <summary>
        /// Writes the per-type row that accompanies a CL2_FileLinks row. The table and column names
        /// are formatted into the text from the type, while the two keys are bound as parameters.
        /// </summary>
        private void AddFileLinkXxxTargetedFile(FileLinkTargetType targetType, int targetKey, int fileInfoKey)
        {
            IDbCommand cmd = this.CreateCommand();

            cmd.CommandText = string.Format(
@"
    INSERT INTO {0}({1}, FileInfoKey)
        VALUES(@TargetKey, @FileInfoKey)
", ConvertToFileLinkXxxTargetedFilesTableName(targetType), ConvertToFileLinkXxxTargetedFilesXxxKeyName(targetType));
            cmd.Parameters.Add(CreateParameter(cmd, "@TargetKey", DbType.Int32, targetKey));
            cmd.Parameters.Add(CreateParameter(cmd, "@FileInfoKey", DbType.Int32, fileInfoKey));
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes specific (target key, file key) pairs from one per-type table, reading
        /// targetKeys and fileInfoKeys by the same index. An empty targetKeys returns before any
        /// command is created, so callers can pass the empty lists ClassifyFileLink leaves for
        /// absent types.
        /// </summary>
        private void DeleteFileLinkXxxTargetedFile(FileLinkTargetType targetType, IList<int> targetKeys, IList<int> fileInfoKeys)
        {
            if(!targetKeys.Any())
            {
                return;
            }

            IDbCommand cmd = this.CreateCommand();

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(
@"
    DELETE FROM {0}
        WHERE
            1 <> 1
", ConvertToFileLinkXxxTargetedFilesTableName(targetType));

            string keyColumnName = ConvertToFileLinkXxxTargetedFilesXxxKeyName(targetType);

            // For task keys [3, 8] and file keys [10, 12] this yields 1 <> 1 OR (TaskKey = 3 AND
            // FileInfoKey = 10) OR (TaskKey = 8 AND FileInfoKey = 12), with all values written
            // into the text.
            for(int i = 0; i < targetKeys.Count; ++i)
            {
                sb.AppendFormat(
@"
                OR
                ({0} = {1} AND FileInfoKey = {2})
", keyColumnName, targetKeys[i], fileInfoKeys[i]);
            }

            cmd.CommandText = sb.ToString();

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes exact link pairs from the per-type tables. The mixed batch is split by type, and
        /// each type's table gets at most one DELETE, which is skipped when that type had no
        /// entries. An empty targetTypes returns before classification.
        /// </summary>
        private void DeleteFileLinkXxxTargetedFile(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys, IList<int> fileInfoKeys)
        {
            if(!targetTypes.Any())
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
        /// Removes every row for the given targets from one per-type table, whatever file they
        /// point to; an empty key list does nothing.
        /// </summary>
        private void DeleteFileLinkXxxTargetedFile(FileLinkTargetType targetType, IList<int> targetKeys)
        {
            if(!targetKeys.Any())
            {
                return;
            }

            IDbCommand cmd = this.CreateCommand();

            cmd.CommandText = string.Format(
@"
    DELETE FROM {0}
        WHERE {1} IN ({2})
", ConvertToFileLinkXxxTargetedFilesTableName(targetType), ConvertToFileLinkXxxTargetedFilesXxxKeyName(targetType), ToInExpression(targetKeys));

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Same split as the pair version but without file keys, so each per-type table loses all
        /// rows for its listed targets.
        /// </summary>
        private void DeleteFileLinkXxxTargetedFile(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys)
        {
            if(!targetTypes.Any())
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
        /// Clears the given files from all four per-type tables, since a file key alone does not
        /// say which type it was linked under.
        /// </summary>
        private void DeleteFileLinkXxxTargetedFile(IList<int> fileInfoKeys)
        {
            if(!fileInfoKeys.Any())
            {
                return;
            }

            // The doubled braces survive this first Format as a literal {0}. The IN list from
            // ToInExpression is therefore fixed once, and only the table name is filled in on each
            // pass of the loop below.
            string sqlTemplate = string.Format(
@"
    DELETE FROM {{0}}
        WHERE FileInfoKey IN ({0})
", ToInExpression(fileInfoKeys));

            // One command object is reused for all four statements; only its text changes between
            // executions.
            IDbCommand cmd = this.CreateCommand();

            foreach(string tableName in CL2_FileLinkXxxTargetedFilesTableNames)
            {
                cmd.CommandText = string.Format(sqlTemplate, tableName);
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        /// <summary>
        /// <see cref="FileLink"/> 를 추가합니다.
        /// </summary>
        /// <param name="targetType">대상 종류</param>
        /// <param name="targetKey">대상 키</param>
        /// <param name="fileInfoKey">내부 파일 키</param>
        /// <param name="ownerKey">소유자 키</param>
        /// <param name="createDate">생성일</param>
        public void AddFileLink(FileLinkTargetType targetType, int targetKey, int fileInfoKey, int ownerKey, DateTime createDate)
        {
            // The per-type row is inserted before the CL2_FileLinks row, so if that insert throws,
            // this call never reaches the main table.
            AddFileLinkXxxTargetedFile(targetType, targetKey, fileInfoKey);

            IDbCommand cmd = this.CreateCommand();

            cmd.CommandText =
@"
    INSERT INTO CL2_FileLinks(TargetType, TargetKey, FileInfoKey, OwnerKey, CreateDate)
        VALUES(@TargetType, @TargetKey, @FileInfoKey, @OwnerKey, @CreateDate)
";
            cmd.Parameters.Add(CreateParameter(cmd, "@TargetType", DbType.String, FileLinkTargetTypeHelper.ConvertToString(targetType)));
            cmd.Parameters.Add(CreateParameter(cmd, "@TargetKey", DbType.Int32, targetKey));
            cmd.Parameters.Add(CreateParameter(cmd, "@FileInfoKey", DbType.Int32, fileInfoKey));
            cmd.Parameters.Add(CreateParameter(cmd, "@OwnerKey", DbType.Int32, ownerKey));
            cmd.Parameters.Add(CreateParameter(cmd, "@CreateDate", DbType.DateTime, createDate));

            cmd.ExecuteNonQuery();
        }
        
        /// <summary>
        /// <see cref="FileLink"/> 를 삭제합니다.
        /// </summary>
        /// <param name="targetTypes">대상 종류의 컬렉션</param>
        /// <param name="targetKeys">대상 키의 컬렉션</param>
        /// <param name="fileInfoKeys">내부 파일 키의 컬렉션</param>
        /// <returns>영향 받은 개수</returns>
        public int DeleteFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys, IList<int> fileInfoKeys)
        {
            // Per-type rows go first, matched on the same triples. The count returned below comes
            // only from CL2_FileLinks and does not include these rows.
            DeleteFileLinkXxxTargetedFile(targetTypes, targetKeys, fileInfoKeys);

            IDbCommand cmd = this.CreateCommand();

            StringBuilder sb = new StringBuilder();
            sb.Append(
@"
    DELETE FROM CL2_FileLinks
        WHERE
            1 <> 1
");
            // Each triple becomes one OR branch, with the type as a numbered string parameter and
            // the two keys inlined, so a link is removed only when all three match. An empty
            // targetTypes leaves only the always-false condition, deletes nothing and returns 0.
            for(int i = 0; i < targetTypes.Count; ++i)
            {
                string parameterName = "@TargetType" + i;
                sb.AppendFormat(
@"
            OR
            (TargetType = {0} AND TargetKey = {1} AND FileInfoKey = {2})
", parameterName, targetKeys[i], fileInfoKeys[i]);
                cmd.Parameters.Add(CreateParameter(cmd, parameterName, DbType.String, FileLinkTargetTypeHelper.ConvertToString(targetTypes[i])));
            }

            cmd.CommandText = sb.ToString();

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// <see cref="FileLink"/> 를 삭제합니다.
        /// </summary>
        /// <param name="targetTypes">대상 종류의 컬렉션</param>
        /// <param name="targetKeys">대상 키의 컬렉션</param>
        /// <returns>영향 받은 개수</returns>
        public int DeleteFileLink(IList<FileLinkTargetType> targetTypes, IList<int> targetKeys)
        {
            // Clears every per-type row for the listed targets, whatever files they link, before
            // removing their CL2_FileLinks rows.
            DeleteFileLinkXxxTargetedFile(targetTypes, targetKeys);

            IDbCommand cmd = this.CreateCommand();

            StringBuilder sb = new StringBuilder();
            sb.Append(
@"
    DELETE FROM CL2_FileLinks
        WHERE
            1 <> 1
");
            // Branches match on type and target key only, so every file linked to each listed
            // target is deleted. The returned count covers CL2_FileLinks rows alone.
            for(int i = 0; i < targetTypes.Count; ++i)
            {
                string parameterName = "@TargetType" + i;
                sb.AppendFormat(
@"
            OR
            (TargetType = {0} AND TargetKey = {1})
", parameterName, targetKeys[i]);
                cmd.Parameters.Add(CreateParameter(cmd, parameterName, DbType.String, FileLinkTargetTypeHelper.ConvertToString(targetTypes[i])));
            }

            cmd.CommandText = sb.ToString();

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// <see cref="FileLink"/> 를 삭제합니다.
        /// </summary>
        /// <param name="fileInfoKeys">내부 파일 키의 컬렉션</param>
        /// <returns>영향 받은 개수</returns>
        public int DeleteFileLink(IList<int> fileInfoKeys)
        {
            // Sweeps the four per-type tables for these files first; the returned count covers
            // only CL2_FileLinks.
            DeleteFileLinkXxxTargetedFile(fileInfoKeys);

            IDbCommand cmd = this.CreateCommand();

            cmd.CommandText = string.Format(
@"
    DELETE FROM CL2_FileLinks
        WHERE FileInfoKey IN ({0})
", ToInExpression(fileInfoKeys));

            return cmd.ExecuteNonQuery();
        }

        #endregion

    #endregion

#endregion

#region Server Configuration

    #region ServerConfig

        #region Read

        /// <summary>
        /// <see cref="NameValue"/> 을 읽습니다.
        /// </summary>
        /// <param name="command">명령</param>
        private IList<NameValue> ReadCommandOfGetServerConfig(IDbCommand command)
        {
            // Column 0 is read as the name and column 1 as the value, with a database NULL value
            // mapped to a null string. The reader is disposed when the list is returned.
            using(IDataReader reader = command.ExecuteReader())
            {
                List<NameValue> nvs = new List<NameValue>();

                while(reader.Read())
                {
                    nvs.Add(new NameValue(true)
                    {
                        Name = reader.GetString(0),
                        Value = reader.IsDBNull(1) ? null : reader.GetString(1),
                    });
                }

                return nvs;
            }
        }

        /// <summary>
        /// <see cref="NameValue"/> 을 읽습니다.
        /// </summary>
        /// <param name="names">이름의 컬렉션</param>
        public IList<NameValue> GetServerConfig(IList<string> names)
        {
            IDbCommand cmd = this.CreateCommand();

            StringBuilder sb = new StringBuilder();
            // Each name is bound as its own numbered @Name parameter. An empty names list leaves
            // only 1 <> 1 and yields an empty list.
            sb.Append(
@"
    SELECT Name, Value
        FROM CL2_ServerConfigs
    WHERE 1 <> 1
");
            for(int i = 0; i < names.Count; ++i)
            {
                string parameterName = "@Name" + i;
                sb.AppendFormat(
@"
        OR
        Name = {0}
", parameterName);
                cmd.Parameters.Add(CreateParameter(cmd, parameterName, DbType.String, names[i]));
            }

            cmd.CommandText = sb.ToString();

            return ReadCommandOfGetServerConfig(cmd);
        }

        #endregion

        #region Add, Edit, Delete

        /// <summary>
        /// <see cref="NameValue"/> 을 추가합니다.
        /// </summary>
        /// <param name="name">이름</param>
        /// <param name="value">값</param>
        public void AddServerConfig(string name, string value)
        {
            IDbCommand cmd = this.CreateCommand();
            cmd.CommandText =
@"
    INSERT INTO CL2_ServerConfigs(Name, Value)
        VALUES(@Name, @Value)
";
            cmd.Parameters.Add(CreateParameter(cmd, "@Name", DbType.String, name));
            // A null value is stored as database NULL, which ReadCommandOfGetServerConfig turns
            // back into null.
            cmd.Parameters.Add(CreateParameter(cmd, "@Value", DbType.String, value ?? (object)DBNull.Value));

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// <see cref="NameValue"/> 을 수정합니다.
        /// </summary>
        /// <param name="name">이름</param>
        /// <param name="value">값</param>
        /// <returns>수정되면 true, 아니면 false</returns>
        public bool EditServerConfig(string name, string value)
        {
            IDbCommand cmd = this.CreateCommand();
            cmd.CommandText =
@"
    UPDATE CL2_ServerConfigs
        SET Value = @Value
    WHERE Name = @Name
";
            cmd.Parameters.Add(CreateParameter(cmd, "@Value", DbType.String, value ?? (object)DBNull.Value));
            cmd.Parameters.Add(CreateParameter(cmd, "@Name", DbType.String, name));

            // Returns true when at least one row had that name. A missing name updates nothing and
            // returns false without inserting; AddServerConfig is the path that creates rows.
            return (cmd.ExecuteNonQuery() > 0);
        }

        /// <summary>
        /// <see cref="NameValue"/> 을 삭제합니다.
        /// </summary>
        /// <param name="names">이름의 컬렉션</param>
        /// <returns>영향 받은 개수</returns>
        public int DeleteServerConfig(IList<string> names)
        {
            IDbCommand cmd = this.CreateCommand();

            StringBuilder sb = new StringBuilder();
            // Built the same way as GetServerConfig; the return value is the number of rows
            // deleted, and an empty list returns 0.
            sb.Append(
@"
    DELETE FROM CL2_ServerConfigs
        WHERE 1 <> 1
");
            for(int i = 0; i < names.Count; ++i)
            {
                string parameterName = "@Name" + i;
                sb.AppendFormat(
@"
        OR
        Name = {0}
", parameterName);
                cmd.Parameters.Add(CreateParameter(cmd, parameterName, DbType.String, names[i]));
            }

            cmd.CommandText = sb.ToString();

            return cmd.ExecuteNonQuery();
        }

        #endregion

    #endregion

    #region ServerUserConfig

        #region Read

        /// <summary>
        /// <see cref="UserNameValue"/> 을 읽습니다.
        /// </summary>
        /// <param name="command">명령</param>
        private IList<UserNameValue> ReadCommandOfGetServerUserConfig(IDbCommand command)
        {
            // Column order matches the SELECT lists below: 0 is the user key, 1 the name and 2 the
            // nullable value.
            using(IDataReader reader = command.ExecuteReader())
            {
                List<UserNameValue> nvs = new List<UserNameValue>();

                while(reader.Read())
                {
                    nvs.Add(new UserNameValue(true)
                    {
                        UserKey = reader.GetInt32(0),
                        Name = reader.GetString(1),
                        Value = reader.IsDBNull(2) ? null : reader.GetString(2),
                    });
                }

                return nvs;
            }
        }

        /// <summary>
        /// <see cref="UserNameValue"/> 을 읽습니다.
        /// </summary>
        /// <param name="userKeys">사용자 키의 컬렉션</param>
        /// <param name="names">이름의 컬렉션</param>
        public IList<UserNameValue> GetServerUserConfig(IList<int> userKeys, IList<string> names)
        {
            IDbCommand cmd = this.CreateCommand();

            StringBuilder sb = new StringBuilder();
            sb.Append(
@"
    SELECT UserKey, Name, Value
        FROM CL2_ServerUserConfigs
    WHERE 1 <> 1
");
            // userKeys and names are parallel, and the loop length comes from userKeys, so names
            // needs at least as many entries. User key 2 with the first name becomes (UserKey = 2
            // AND Name = @Name0), with the key inlined and the name bound.
            for(int i = 0; i < userKeys.Count; ++i)
            {
                string parameterName = "@Name" + i;
                sb.AppendFormat(
@"
        OR
        (UserKey = {0} AND Name = {1})
", userKeys[i], parameterName);
                cmd.Parameters.Add(CreateParameter(cmd, parameterName, DbType.String, names[i]));
            }

            cmd.CommandText = sb.ToString();

            return ReadCommandOfGetServerUserConfig(cmd);
        }

        /// <summary>
        /// <see cref="UserNameValue"/> 을 읽습니다.
        /// </summary>
        /// <param name="userKeys">사용자 키의 컬렉션</param>
        public IList<UserNameValue> GetServerUserConfig(IList<int> userKeys)
        {
            IDbCommand cmd = this.CreateCommand();

            // Returns every setting of the listed users, with the IN list formatted by
            // ToInExpression.
            cmd.CommandText = string.Format(
@"
    SELECT UserKey, Name, Value
        FROM CL2_ServerUserConfigs
    WHERE UserKey IN ({0})
", ToInExpression(userKeys));

            return ReadCommandOfGetServerUserConfig(cmd);
        }

        #endregion

        #region Add, Edit, Delete

        /// <summary>
        /// <see cref="UserNameValue"/> 을 추가합니다.
        /// </summary>
        /// <param name="userKey">사용자 키</param>
        /// <param name="name">이름</param>
        /// <param name="value">값</param>
        public void AddServerUserConfig(int userKey, string name, string value)
        {
            IDbCommand cmd = this.CreateCommand();
            cmd.CommandText =
@"
    INSERT INTO CL2_ServerUserConfigs(UserKey, Name, Value)
        VALUES(@UserKey, @Name, @Value)
";
            cmd.Parameters.Add(CreateParameter(cmd, "@UserKey", DbType.Int32, userKey));
            cmd.Parameters.Add(CreateParameter(cmd, "@Name", DbType.String, name));
            // A null value is stored as database NULL, which ReadCommandOfGetServerUserConfig maps
            // back to null.
            cmd.Parameters.Add(CreateParameter(cmd, "@Value", DbType.String, value ?? (object)DBNull.Value));

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// <see cref="UserNameValue"/> 을 수정합니다.
        /// </summary>
        /// <param name="userKey">사용자 키</param>
        /// <param name="name">이름</param>
        /// <param name="value">값</param>
        /// <returns>수정되면 true, 아니면 false</returns>
        public bool EditServerUserConfig(int userKey, string name, string value)
        {
            IDbCommand cmd = this.CreateCommand();
            cmd.CommandText =
@"
    UPDATE CL2_ServerUserConfigs
        SET Value = @Value
    WHERE UserKey = @UserKey
        AND Name = @Name
";
            cmd.Parameters.Add(CreateParameter(cmd, "@Value", DbType.String, value ?? (object)DBNull.Value));
            cmd.Parameters.Add(CreateParameter(cmd, "@UserKey", DbType.Int32, userKey));
            cmd.Parameters.Add(CreateParameter(cmd, "@Name", DbType.String, name));

            // Returns true only when a row for that user key and name already existed; nothing is
            // inserted otherwise.
            return (cmd.ExecuteNonQuery() > 0);
        }

        /// <summary>
        /// <see cref="UserNameValue"/> 을 삭제합니다.
        /// </summary>
        /// <param name="userKeys">사용자 키의 컬렉션</param>
        /// <param name="names">이름의 컬렉션</param>
        /// <returns>영향 받은 개수</returns>
        public int DeleteServerUserConfig(IList<int> userKeys, IList<string> names)
        {
            IDbCommand cmd = this.CreateCommand();

            StringBuilder sb = new StringBuilder();
            sb.Append(
@"
    DELETE FROM CL2_ServerUserConfigs
        WHERE 1 <> 1
");
            // Uses the same parallel pairing as GetServerUserConfig, with the key inlined and the
            // name bound; it returns the number of rows deleted.
            for(int i = 0; i < userKeys.Count; ++i)
            {
                string parameterName = "@Name" + i;
                sb.AppendFormat(
@"
        OR
        (UserKey = {0} AND Name = {1})
", userKeys[i], parameterName);
                cmd.Parameters.Add(CreateParameter(cmd, parameterName, DbType.String, names[i]));
            }

            cmd.CommandText = sb.ToString();

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// <see cref="UserNameValue"/> 을 삭제합니다.
        /// </summary>
        /// <param name="userKeys">사용자 키의 컬렉션</param>
        /// <returns>영향 받은 개수</returns>
        public int DeleteServerUserConfig(IList<int> userKeys)
        {
            IDbCommand cmd = this.CreateCommand();

            // Removes all settings of the listed users, whatever their names.
            cmd.CommandText = String.Format(
@"
    DELETE FROM CL2_ServerUserConfigs
        WHERE UserKey IN ({0})
", ToInExpression(userKeys));

            return cmd.ExecuteNonQuery();
        }

        #endregion

    #endregion

#endregion

}

/// <summary>
/// The attribute tags this factory with the key "SqlCe4". The class adds no members, so its
/// behaviour is whatever CoolendarDbHandlerFactory&lt;SqlCe4CoolendarDbHandler&gt; provides.
/// </summary>
[CoolendarDbHandlerFactoryAttribute("SqlCe4")]
public class SqlCe4CoolendarDbHandlerFactory : CoolendarDbHandlerFactory<SqlCe4CoolendarDbHandler>
{
}

}
