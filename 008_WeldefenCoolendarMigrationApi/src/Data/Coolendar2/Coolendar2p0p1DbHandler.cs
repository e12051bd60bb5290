/*
 * Reads and writes the folder, folder-sharing, file-info and file-link tables of a 2.0.1 calendar
 * schema through ADO.NET commands, using command creation, parameter naming and execution from the
 * 2.0.0 handler it derives from. Each Get...Enumerable method is an iterator: it builds a SELECT,
 * opens a reader and yields one contract object per row, so nothing runs until enumeration starts,
 * and the reader stays open until the loop ends or the enumerator is disposed. Most Add methods
 * reject null, build a parameterized INSERT and execute it. Next-key reads and writes, AddFolder
 * and AddFileInfo go to the database-specific object given to the constructor, whose IsElledor
 * flag also adds a ServerKey column to the folder and file-info queries.
 */
using Weldefen.CoolendarMigrationApi.DataContracts.Coolendar2;
using System;
using System.Collections.Generic;
using System.Data;

namespace Weldefen.CoolendarMigrationApi.Data.Coolendar2
{
    /// <summary>
    /// Overrides the base handler's members for schema 2.0.1: the read and insert methods here use
    /// their own SQL, and the rest hand off to DbSpecific.
    /// </summary>
    public class Coolendar2p0p1DbHandler : Coolendar2p0p0DbHandler
    {
        /// <summary>
        /// Static, so one Version instance is shared by all handlers of this type; SchemaVersion
        /// returns it instead of allocating a new one on each read.
        /// </summary>
        private static readonly Version CurrentSchemaVersion = new Version(2, 0, 1);

        /// <summary>
        /// Reports 2.0.1 for this handler.
        /// </summary>
        public override Version SchemaVersion
        {
            get
            {
                return CurrentSchemaVersion;
            }
        }

        /// <summary>
        /// The dbSpecific argument goes to the base constructor. This class then reaches it only
        /// through the inherited DbSpecific property, for next keys, folder and file-info inserts
        /// and the IsElledor flag.
        /// </summary>
        public Coolendar2p0p1DbHandler(ICoolendar2DbSpecific dbSpecific)
            : base(dbSpecific)
        {
        }

        /// <summary>
        /// Returns whatever DbSpecific gives back; this class does no SQL of its own for the next
        /// key.
        /// </summary>
        public override FolderNextKey GetFolderNextKey()
        {
            return DbSpecific.GetFolderNextKey();
        }

        /// <summary>
        /// Writes the next folder key only through DbSpecific.
        /// </summary>
        public override void SetFolderNextKey(FolderNextKey folderNextKey)
        {
            DbSpecific.SetFolderNextKey(folderNextKey);
        }

        /// <summary>
        /// The SELECT is built inside the iterator, so IsElledor is read when enumeration begins,
        /// not when this method is called.
        /// </summary>
        public override IEnumerable<Folder> GetFolderEnumerable()
        {
            var command = CreateCommand();
            // Format fills {0} with either ", ServerKey" or an empty string, so the select list
            // has seven or six columns.
            command.CommandText = string.Format(@"
    SELECT ParentKey, FolderKey, OwnerKey, Name, Description, CreateDate{0}
        FROM CL2_Folders
", DbSpecific.IsElledor ? ", ServerKey" : "");
            using (var reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // When IsElledor is set, ServerKey is appended to the select list as ordinal
                    // 6, after CreateDate at 5; otherwise the reader has only six columns, so
                    // reading ordinal 6 would fail. Description is the only nullable column read
                    // here, and DBNull becomes a null string.
                    yield return new Folder(DbSpecific.IsElledor == false ? (int?)null : reader.GetInt32(6), reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2), reader.GetString(3), reader.IsDBNull(4) == true ? null : reader.GetString(4), reader.GetDateTime(5));
                }
            }
        }

        /// <summary>
        /// Unlike the other Add methods here, there is no null check before the call; the folder
        /// goes straight to DbSpecific.
        /// </summary>
        public override void AddFolder(Folder folder)
        {
            DbSpecific.AddFolder(folder);
        }

        /// <summary>
        /// Yields one FolderKey/ParentKey pair per row, both read as non-null 32-bit integers.
        /// </summary>
        public override IEnumerable<FolderParentKeyExceptRootFolder> GetFolderParentKeyExceptRootFolderEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT FolderKey, ParentKey
        FROM CL2_FolderParentKeysExceptRootFolder
";
            using (var reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    yield return new FolderParentKeyExceptRootFolder(reader.GetInt32(0), reader.GetInt32(1));
                }
            }
        }

        public override void AddFolderParentKeyExceptRootFolder(FolderParentKeyExceptRootFolder folderParentKeyExceptRootFolder)
        {
            // Checked before any command is created, so null input never reaches the database.
            if (folderParentKeyExceptRootFolder == null)
            {
                throw new ArgumentNullException("folderParentKeyExceptRootFolder");
            }

            var command = CreateCommand();
            // Placeholders in the SQL text and the parameter names below both come from
            // ToParameterName, so the two stay the same whatever naming the provider needs.
            command.CommandText = string.Format(@"
    INSERT INTO CL2_FolderParentKeysExceptRootFolder(FolderKey, ParentKey)
        VALUES({0}, {1})
", ToParameterName("FolderKey"), ToParameterName("ParentKey"));
            command.Parameters.Add(CreateParameter(command, ToParameterName("FolderKey"), DbType.Int32, folderParentKeyExceptRootFolder.FolderKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("ParentKey"), DbType.Int32, folderParentKeyExceptRootFolder.ParentKey));
            // The command's result is not inspected; a failing insert surfaces only as an
            // exception from ExecuteNonQuery.
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Authority comes back as a string column, but the contract takes a single character.
        /// </summary>
        public override IEnumerable<FolderSharedGroup> GetFolderSharedGroupEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT FolderKey, GroupKey, Authority
        FROM CL2_FolderSharedGroups
";
            using (var reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // Only the first character of Authority is kept, so a stored "AB" yields 'A';
                    // an empty string throws IndexOutOfRangeException and a DBNull value throws
                    // from GetString.
                    yield return new FolderSharedGroup(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2)[0]);
                }
            }
        }

        /// <summary>
        /// Mirror of the read above: a group row is FolderKey, GroupKey and a one-character
        /// Authority.
        /// </summary>
        public override void AddFolderSharedGroup(FolderSharedGroup folderSharedGroup)
        {
            if (folderSharedGroup == null)
            {
                throw new ArgumentNullException("folderSharedGroup");
            }

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_FolderSharedGroups(FolderKey, GroupKey, Authority)
        VALUES({0}, {1}, {2})
", ToParameterName("FolderKey"), ToParameterName("GroupKey"), ToParameterName("Authority"));
            command.Parameters.Add(CreateParameter(command, ToParameterName("FolderKey"), DbType.Int32, folderSharedGroup.FolderKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("GroupKey"), DbType.Int32, folderSharedGroup.GroupKey));
            // Authority is sent with DbType.String, matching the string column that the reader
            // takes the first character from.
            command.Parameters.Add(CreateParameter(command, ToParameterName("Authority"), DbType.String, folderSharedGroup.Authority));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Same shape as the shared-group read, with UserKey in place of GroupKey and the same
        /// first-character rule for Authority.
        /// </summary>
        public override IEnumerable<FolderSharedUser> GetFolderSharedUserEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT FolderKey, UserKey, Authority
        FROM CL2_FolderSharedUsers
";
            using (var reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    yield return new FolderSharedUser(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2)[0]);
                }
            }
        }

        /// <summary>
        /// Rejects null, then inserts one FolderKey, UserKey, Authority row.
        /// </summary>
        public override void AddFolderSharedUser(FolderSharedUser folderSharedUser)
        {
            if (folderSharedUser == null)
            {
                throw new ArgumentNullException("folderSharedUser");
            }

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_FolderSharedUsers(FolderKey, UserKey, Authority)
        VALUES({0}, {1}, {2})
", ToParameterName("FolderKey"), ToParameterName("UserKey"), ToParameterName("Authority"));
            command.Parameters.Add(CreateParameter(command, ToParameterName("FolderKey"), DbType.Int32, folderSharedUser.FolderKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("UserKey"), DbType.Int32, folderSharedUser.UserKey));
            // As for groups, the one-character Authority is bound as a string parameter.
            command.Parameters.Add(CreateParameter(command, ToParameterName("Authority"), DbType.String, folderSharedUser.Authority));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// File-info next keys, like folder next keys, are read through DbSpecific.
        /// </summary>
        public override FileInfoNextKey GetFileInfoNextKey()
        {
            return DbSpecific.GetFileInfoNextKey();
        }

        /// <summary>
        /// Stores the next file-info key through DbSpecific.
        /// </summary>
        public override void SetFileInfoNextKey(FileInfoNextKey fileInfoNextKey)
        {
            DbSpecific.SetFileInfoNextKey(fileInfoNextKey);
        }

        /// <summary>
        /// Mirrors GetFolderEnumerable: the optional ServerKey column is chosen when enumeration
        /// starts.
        /// </summary>
        public override IEnumerable<FileInfo> GetFileInfoEnumerable()
        {
            var command = CreateCommand();
            // Columns 0 to 5 are FileInfoKey, OwnerKey, Name, Size, IsUploaded and CreateDate;
            // ServerKey is added as column 6 only when IsElledor is set.
            command.CommandText = string.Format(@"
    SELECT FileInfoKey, OwnerKey, Name, Size, IsUploaded, CreateDate{0}
        FROM CL2_FileInfos
", DbSpecific.IsElledor ? ", ServerKey" : "");
            using (var reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // As with folders, ServerKey sits at ordinal 6 only when IsElledor is set, so
                    // the null branch must be taken whenever the column is left out of the query.
                    // Size is read as a 64-bit value, so the column must map to bigint; GetInt64
                    // on an int column throws.
                    yield return new FileInfo(DbSpecific.IsElledor == false ? (int?)null : reader.GetInt32(6), reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2), reader.GetInt64(3), reader.GetBoolean(4), reader.GetDateTime(5));
                }
            }
        }

        /// <summary>
        /// As with AddFolder, there is no null check here; the value is handed to DbSpecific
        /// unchanged.
        /// </summary>
        public override void AddFileInfo(FileInfo fileInfo)
        {
            DbSpecific.AddFileInfo(fileInfo);
        }

        /// <summary>
        /// TargetType is read as a string, and no column is checked for DBNull, so a null in any of
        /// the five columns throws.
        /// </summary>
        public override IEnumerable<FileLink> GetFileLinkEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT TargetType, TargetKey, FileInfoKey, OwnerKey, CreateDate
        FROM CL2_FileLinks
";
            using (var reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    yield return new FileLink(reader.GetString(0), reader.GetInt32(1), reader.GetInt32(2), reader.GetInt32(3), reader.GetDateTime(4));
                }
            }
        }

        /// <summary>
        /// Rejects null before any command is built.
        /// </summary>
        public override void AddFileLink(FileLink fileLink)
        {
            if (fileLink == null)
            {
                throw new ArgumentNullException("fileLink");
            }

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_FileLinks(TargetType, TargetKey, FileInfoKey, OwnerKey, CreateDate)
        VALUES({0}, {1}, {2}, {3}, {4})
", ToParameterName("TargetType"), ToParameterName("TargetKey"), ToParameterName("FileInfoKey"), ToParameterName("OwnerKey"), ToParameterName("CreateDate"));
            // Five parameters are added in the same order as the column list; each is bound by the
            // name that ToParameterName produces.
            command.Parameters.Add(CreateParameter(command, ToParameterName("TargetType"), DbType.String, fileLink.TargetType));
            command.Parameters.Add(CreateParameter(command, ToParameterName("TargetKey"), DbType.Int32, fileLink.TargetKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("FileInfoKey"), DbType.Int32, fileLink.FileInfoKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("OwnerKey"), DbType.Int32, fileLink.OwnerKey));
            // CreateDate is bound as DbType.DateTime, the type GetFileLinkEnumerable reads back
            // with GetDateTime.
            command.Parameters.Add(CreateParameter(command, ToParameterName("CreateDate"), DbType.DateTime, fileLink.CreateDate));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Each row pairs a CalendarKey with a FileInfoKey.
        /// </summary>
        public override IEnumerable<FileLinkCalendarTargetedFile> GetFileLinkCalendarTargetedFileEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT CalendarKey, FileInfoKey
        FROM CL2_FileLinkCalendarTargetedFiles
";
            using (var reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    yield return new FileLinkCalendarTargetedFile(reader.GetInt32(0), reader.GetInt32(1));
                }
            }
        }

        /// <summary>
        /// Rejects null, then inserts one CalendarKey/FileInfoKey pair.
        /// </summary>
        public override void AddFileLinkCalendarTargetedFile(FileLinkCalendarTargetedFile fileLinkCalendarTargetedFile)
        {
            if (fileLinkCalendarTargetedFile == null)
            {
                throw new ArgumentNullException("fileLinkCalendarTargetedFile");
            }

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_FileLinkCalendarTargetedFiles(CalendarKey, FileInfoKey)
        VALUES({0}, {1})
", ToParameterName("CalendarKey"), ToParameterName("FileInfoKey"));
            command.Parameters.Add(CreateParameter(command, ToParameterName("CalendarKey"), DbType.Int32, fileLinkCalendarTargetedFile.CalendarKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("FileInfoKey"), DbType.Int32, fileLinkCalendarTargetedFile.FileInfoKey));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Each row pairs a ScheduleKey with a FileInfoKey, read the same way as the
        /// calendar-targeted rows.
        /// </summary>
        public override IEnumerable<FileLinkScheduleTargetedFile> GetFileLinkScheduleTargetedFileEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT ScheduleKey, FileInfoKey
        FROM CL2_FileLinkScheduleTargetedFiles
";
            using (var reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    yield return new FileLinkScheduleTargetedFile(reader.GetInt32(0), reader.GetInt32(1));
                }
            }
        }

        /// <summary>
        /// Same pattern as the calendar-targeted insert, with ScheduleKey as the first column.
        /// </summary>
        public override void AddFileLinkScheduleTargetedFile(FileLinkScheduleTargetedFile fileLinkScheduleTargetedFile)
        {
            if (fileLinkScheduleTargetedFile == null)
            {
                throw new ArgumentNullException("fileLinkScheduleTargetedFile");
            }

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_FileLinkScheduleTargetedFiles(ScheduleKey, FileInfoKey)
        VALUES({0}, {1})
", ToParameterName("ScheduleKey"), ToParameterName("FileInfoKey"));
            command.Parameters.Add(CreateParameter(command, ToParameterName("ScheduleKey"), DbType.Int32, fileLinkScheduleTargetedFile.ScheduleKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("FileInfoKey"), DbType.Int32, fileLinkScheduleTargetedFile.FileInfoKey));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Each row pairs a TaskKey with a FileInfoKey.
        /// </summary>
        public override IEnumerable<FileLinkTaskTargetedFile> GetFileLinkTaskTargetedFileEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT TaskKey, FileInfoKey
        FROM CL2_FileLinkTaskTargetedFiles
";
            using (var reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    yield return new FileLinkTaskTargetedFile(reader.GetInt32(0), reader.GetInt32(1));
                }
            }
        }

        /// <summary>
        /// Rejects null, then inserts one TaskKey/FileInfoKey pair.
        /// </summary>
        public override void AddFileLinkTaskTargetedFile(FileLinkTaskTargetedFile fileLinkTaskTargetedFile)
        {
            if (fileLinkTaskTargetedFile == null)
            {
                throw new ArgumentNullException("fileLinkTaskTargetedFile");
            }

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_FileLinkTaskTargetedFiles(TaskKey, FileInfoKey)
        VALUES({0}, {1})
", ToParameterName("TaskKey"), ToParameterName("FileInfoKey"));
            command.Parameters.Add(CreateParameter(command, ToParameterName("TaskKey"), DbType.Int32, fileLinkTaskTargetedFile.TaskKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("FileInfoKey"), DbType.Int32, fileLinkTaskTargetedFile.FileInfoKey));
            ExecuteNonQuery(command);
        }

        /// <summary>
        /// Each row pairs a FolderKey with a FileInfoKey, for files linked to folders.
        /// </summary>
        public override IEnumerable<FileLinkFolderTargetedFile> GetFileLinkFolderTargetedFileEnumerable()
        {
            var command = CreateCommand();
            command.CommandText = @"
    SELECT FolderKey, FileInfoKey
        FROM CL2_FileLinkFolderTargetedFiles
";
            using (var reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    yield return new FileLinkFolderTargetedFile(reader.GetInt32(0), reader.GetInt32(1));
                }
            }
        }

        /// <summary>
        /// The last of the two-column link inserts: it rejects null, binds FolderKey and
        /// FileInfoKey as Int32, and runs one INSERT.
        /// </summary>
        public override void AddFileLinkFolderTargetedFile(FileLinkFolderTargetedFile fileLinkFolderTargetedFile)
        {
            if (fileLinkFolderTargetedFile == null)
            {
                throw new ArgumentNullException("fileLinkFolderTargetedFile");
            }

            var command = CreateCommand();
            command.CommandText = string.Format(@"
    INSERT INTO CL2_FileLinkFolderTargetedFiles(FolderKey, FileInfoKey)
        VALUES({0}, {1})
", ToParameterName("FolderKey"), ToParameterName("FileInfoKey"));
            command.Parameters.Add(CreateParameter(command, ToParameterName("FolderKey"), DbType.Int32, fileLinkFolderTargetedFile.FolderKey));
            command.Parameters.Add(CreateParameter(command, ToParameterName("FileInfoKey"), DbType.Int32, fileLinkFolderTargetedFile.FileInfoKey));
            ExecuteNonQuery(command);
        }
    }
}
