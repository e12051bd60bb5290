/*
 * Static extension helpers over SupportedDbms for SQL Server and SQL Server Compact. They build
 * and run ADO.NET objects, quote names, read and reseed identity columns, and drive the whole life
 * cycle of a Coolendar database: create, back up, restore, delete, upgrade and copy. The metadata
 * read by GetCoolendarDbMetadata steers every life-cycle method: a null result means no Coolendar
 * DB, and otherwise its version and IsElledor flag pick the version-specific handler through
 * CreateCoolendarDbHandler. Data then moves as a stream of data contracts, from a handler's
 * enumeration into a backup writer or another handler, or from a backup reader into
 * ApplyDataContract after CreateSchema. The class keeps no state, so each call works only with the
 * connection or connection string it is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Weldefen.CoolendarMigrationApi.Data.Coolendar2;
using System.Data.SqlServerCe;
using Weldefen.CoolendarMigrationApi.DataContracts;
using System.Windows.Media;
using System.IO;

namespace Weldefen.CoolendarMigrationApi.Data
{
    /// <summary>
    /// Every member is static, and most are extension methods on SupportedDbms, so calls read as
    /// dbms.CreateConnection(...) or dbms.CreateCoolendarDb(...).
    /// </summary>
    public static class DbHelper
    {

        /// <summary>
        /// Only SqlCe counts as a file database. Every other member, SqlServer included, returns
        /// false.
        /// </summary>
        public static bool IsFileDb(this SupportedDbms dbms)
        {
            switch (dbms)
            {
                case SupportedDbms.SqlCe:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Reads the Data Source from a SQL CE connection string, so "Data Source=db\cal.sdf"
        /// yields "db\cal.sdf". Any DBMS other than SqlCe throws.
        /// </summary>
        public static string GetFileDbFilePath(this SupportedDbms dbms, string connectionString)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            switch (dbms)
            {
                case SupportedDbms.SqlCe:
                    return new SqlCeConnectionStringBuilder(connectionString).DataSource;

                default:
                    throw new Exception(string.Format(Properties.Resources.S_TheDbmsIsUnknownFileDbWithTheConnectionString, dbms, connectionString));
            }
        }

        /// <summary>
        /// Non-file databases always report true, so callers can apply this test to any DBMS and
        /// only SQL CE is checked on disk.
        /// </summary>
        public static bool IsFileDbFileExist(this SupportedDbms dbms, string connectionString)
        {
            if (!dbms.IsFileDb())
                return true;

            return File.Exists(dbms.GetFileDbFilePath(connectionString));
        }

        /// <summary>
        /// Creates an empty SQL CE database file when none exists yet. It returns at once if the
        /// file is already there, and it throws for DBMS types that are not file based.
        /// </summary>
        public static void EnsureFileDbFile(this SupportedDbms dbms, string connectionString)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            if (!dbms.IsFileDb())
                throw new Exception(string.Format(Properties.Resources.S_ThisMethodIsNotForTheNonFileDb, dbms));

            if (dbms.IsFileDbFileExist(connectionString))
                return;

            switch (dbms)
            {
                case SupportedDbms.SqlCe:
                    {
                        // A bare file name such as "cal.sdf" gives an empty directory, so the
                        // directory step is skipped and the file is created relative to the
                        // working directory.
                        var directory = Path.GetDirectoryName(new SqlCeConnectionStringBuilder(connectionString).DataSource);
                        if (!string.IsNullOrEmpty(directory))
                            Directory.CreateDirectory(directory);
                        using (var engine = new SqlCeEngine(connectionString))
                        {
                            // CreateDatabase writes the new file at the Data Source path, which is
                            // why the directory must already exist at this point.
                            engine.CreateDatabase();
                        }
                    }
                    return;

                default:
                    throw new Exception(string.Format(Properties.Resources.S_TheDbmsIsUnknownFileDbWithTheConnectionString, dbms, connectionString));
            }
        }

        /// <summary>
        /// Creates a connection object with the specified connection string.
        /// </summary>
        /// <param name="dbms"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static IDbConnection CreateConnection(this SupportedDbms dbms, string connectionString)
        {
            // The connection is returned without being opened. The caller must open and dispose
            // it, as GetCoolendarDbMetadata(string) does with its using block.
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            switch (dbms)
            {
                case SupportedDbms.SqlServer:
                    return new SqlConnection(connectionString);

                case SupportedDbms.SqlCe:
                    return new SqlCeConnection(connectionString);

                default:
                    throw new Exception(string.Format(Properties.Resources.S_TheDbmsIsNotSupportedWithTheConnectionString, dbms, connectionString));
            }
        }

        /// <summary>
        /// Creates a parameter object.
        /// </summary>
        /// <param name="dbCommand"></param>
        /// <param name="parameterName"></param>
        /// <param name="dbType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IDbDataParameter CreateParameter(IDbCommand dbCommand, string parameterName, DbType dbType, object value)
        {
            // Shortcut that always creates an input parameter.
            return CreateParameter(dbCommand, parameterName, dbType, value, ParameterDirection.Input);
        }

        /// <summary>
        /// Creates a parameter object.
        /// </summary>
        /// <param name="dbCommand"></param>
        /// <param name="parameterName"></param>
        /// <param name="dbType"></param>
        /// <param name="value"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public static IDbDataParameter CreateParameter(IDbCommand dbCommand, string parameterName, DbType dbType, object value, ParameterDirection direction)
        {
            // The command's own factory creates the parameter, so its provider type matches the
            // connection. The parameter is not added to the command, so callers must add it to
            // command.Parameters themselves.
            IDbDataParameter parameter = dbCommand.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.DbType = dbType;
            parameter.Value = value;
            parameter.Direction = direction;
            return parameter;
        }

        /// <summary>
        /// Creates a command object.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static IDbCommand CreateCommand(IDbConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            // Only a null check is added around connection.CreateCommand. The command still has to
            // be given its text and parameters.
            return connection.CreateCommand();
        }

        /// <summary>
        /// Converts an integer collection to an expression than can be used in SQL IN clause.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static string ToInExpression(IEnumerable<int> values)
        {
            // Builds the comma-separated list that goes inside an SQL IN clause. For example, {3,
            // 7, 9} becomes "3, 7, 9". An empty collection throws, because "IN ()" is not valid
            // SQL.
            if (values == null)
                throw new ArgumentNullException("values");

            if (!values.Any())
                throw new ArgumentException("The values can not be an empty collection.");

            StringBuilder inExpression = new StringBuilder();
            foreach (int value in values)
            {
                // A separator is written before every value except the first, so the result has no
                // leading or trailing comma.
                if (inExpression.Length > 0)
                    inExpression.Append(", ");

                inExpression.Append(value);
            }

            return inExpression.ToString();
        }

        /// <summary>
        /// Executes a select query and returns a data reader.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static IDataReader ExecuteReader(IDbCommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            try
            {
                // Any failure is rethrown as a new exception whose message holds the command text
                // and the original message. The original stays available as the inner exception.
                // The same pattern is used by ExecuteScalar and ExecuteNonQuery below.
                return command.ExecuteReader();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Properties.Resources.S_ExecuteReaderHasFailedWithTheQueryNCause, command.CommandText, ex.Message), ex);
            }
        }

        /// <summary>
        /// Executes a select query and returns the first column of the first row in the result set. Additional columns or rows are ignored.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static object ExecuteScalar(IDbCommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            try
            {
               // Returns the provider's raw result, which can be null or DBNull when the query
               // yields nothing. Callers convert it themselves.
               return command.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Properties.Resources.S_ExecuteScalarHasFailedWithTheQueryNCause, command.CommandText, ex.Message), ex);
            }
        }

        /// <summary>
        /// Executes a non-select query and returns the number of rows affected.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static int ExecuteNonQuery(IDbCommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            try
            {
                return command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Properties.Resources.S_ExecuteNonQueryHasFailedWithTheQueryNCause, command.CommandText, ex.Message), ex);
            }
        }

        /// <summary>
        /// Executes the DB statements.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="sqls"></param>
        public static int ExecuteNonQuery(IDbConnection connection, IList<string> sqls, bool isReverseOrder, bool ignoreException)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (sqls == null)
                throw new ArgumentNullException("sqls");

            // An empty list returns 0 without creating any command.
            if (!sqls.Any())
                return 0;

            int rowsAffected = 0;

            if (isReverseOrder)
            {
                for (int i = sqls.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        var command = DbHelper.CreateCommand(connection);
                        command.CommandText = sqls[i];
                        rowsAffected += DbHelper.ExecuteNonQuery(command);
                    }
                    catch (Exception)
                    {
                        // The exception caught here has already been wrapped with the failing SQL
                        // text by the single-command ExecuteNonQuery.
                        if (ignoreException)
                            continue;

                        throw;
                    }
                }
            }
            else
            {
                // Same body as the reverse loop, run from the first statement to the last.
                for (int i = 0; i < sqls.Count; i++)
                {
                    try
                    {
                        var command = DbHelper.CreateCommand(connection);
                        command.CommandText = sqls[i];
                        rowsAffected += DbHelper.ExecuteNonQuery(command);
                    }
                    catch (Exception)
                    {
                        if (ignoreException)
                            continue;

                        throw;
                    }
                }
            }

            return rowsAffected;
        }

        /// <summary>
        /// Makes a parameter name by adding prefix('@') to the specified name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string ToParameterName(this SupportedDbms dbms, string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            switch (dbms)
            {
                case SupportedDbms.SqlServer:
                case SupportedDbms.SqlCe:
                    return "@" + name;

                default:
                    throw new Exception(string.Format(Properties.Resources.S_TheDbmsIsNotSupportedWithTheText, dbms, "ToParameterName"));
            }
        }

        /// <summary>
        /// Adds '[' and ']' to make safe table names.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string ToSafeTableName(this SupportedDbms dbms, string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            switch (dbms)
            {
                case SupportedDbms.SqlServer:
                case SupportedDbms.SqlCe:
                    return '[' + name.Replace("]", "]]") + ']';

                default:
                    throw new Exception(string.Format(Properties.Resources.S_TheDbmsIsNotSupportedWithTheText, dbms, "ToSafeTableName"));
            }
        }

        /// <summary>
        /// Converts hex6 color string to color.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color? ConvertFromColorString(this string color)
        {
            if (color == null)
                return null;

            return (Color)ColorConverter.ConvertFromString('#' + color);
        }

        /// <summary>
        /// Converts color to hex6 color string.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static string ConvertToString(this Color? color)
        {
            if (color == null)
                return null;

            return color.Value.ToString().Substring(1);
        }

        /// <summary>
        /// Turns IDENTITY_INSERT on or off for one table so that explicit values can be written to
        /// its identity column. It is used for both SQL Server and SQL CE.
        /// </summary>
        public static void SetSqlServerNCeIdentityInsert(IDbConnection connection, string tableName, bool isOn)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (tableName == null)
                throw new ArgumentNullException("tableName");

            var command = DbHelper.CreateCommand(connection);
            // The SqlServer quoting is used whatever the real DBMS is, which works because
            // ToSafeTableName treats SqlCe the same way.
            command.CommandText = string.Format(
@"
    SET IDENTITY_INSERT {0} {1}
",
                SupportedDbms.SqlServer.ToSafeTableName(tableName),
                isOn ? "ON" : "OFF");
            DbHelper.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Runs the action with IDENTITY_INSERT on for the table. The finally block turns it off
        /// again even when the action throws, which matters because SQL Server allows it on for
        /// only one table per session at a time.
        /// </summary>
        public static void ExecuteInSqlServerNCeIdentityInsertOnContext(IDbConnection connection, string tableName, Action action)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (action == null)
                throw new ArgumentNullException("action");

            try
            {
                SetSqlServerNCeIdentityInsert(connection, tableName, true);
                action();
            }
            finally
            {
                SetSqlServerNCeIdentityInsert(connection, tableName, false);
            }
        }

        public static void InsertSqlServerNCeIdentityKey(IDbConnection connection, string tableName, string fieldName, int key)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (fieldName == null)
                throw new ArgumentNullException("fieldName");

            var command = DbHelper.CreateCommand(connection);
            command.CommandText = string.Format(
@"
    INSERT INTO {0}({1}, Dummy)
        VALUES({2}, DEFAULT)
",
                tableName,
                fieldName,
                SupportedDbms.SqlServer.ToParameterName(fieldName));
            command.Parameters.Add(DbHelper.CreateParameter(command, SupportedDbms.SqlServer.ToParameterName(fieldName), DbType.Int32, key));
            DbHelper.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Asks SQL Server for the table's last identity value through IDENT_CURRENT and returns
        /// the value after it, so a current value of 41 gives 42. A null result gives 1.
        /// </summary>
        public static int GetSqlServerNextIdentity(IDbConnection connection, string tableName)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (tableName == null)
                throw new ArgumentNullException("tableName");

            var command = DbHelper.CreateCommand(connection);
            command.CommandText = @"SELECT IDENT_CURRENT(@TableName)";
            command.Parameters.Add(DbHelper.CreateParameter(command, "@TableName", DbType.String, tableName));
            var nextIdentity = DbHelper.ExecuteScalar(command);
            if (nextIdentity == null)
                return 1;

            return Convert.ToInt32(nextIdentity) + 1;
        }

        /// <summary>
        /// Uses DBCC CHECKIDENT with RESEED to set the table's current identity value to the seed.
        /// The table name is bracket-quoted first.
        /// </summary>
        public static void SetSqlServerIdentitySeed(IDbConnection connection, string tableName, int seed)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (tableName == null)
                throw new ArgumentNullException("tableName");

            var command = DbHelper.CreateCommand(connection);
            command.CommandText = string.Format(@"
    DBCC CHECKIDENT ({0}, RESEED, {1})
",
                SupportedDbms.SqlServer.ToSafeTableName(tableName),
                seed);
            DbHelper.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Reads AUTOINC_NEXT from SQL CE's INFORMATION_SCHEMA.COLUMNS for the table and column.
        /// That value is already the next identity, so unlike the SQL Server variant no 1 is added.
        /// A null result, such as when no row matches, gives 1.
        /// </summary>
        public static int GetSqlCeNextIdentity(IDbConnection connection, string tableName, string fieldName)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (fieldName == null)
                throw new ArgumentNullException("fieldName");

            var command = DbHelper.CreateCommand(connection);
            command.CommandText = @"
    SELECT AUTOINC_NEXT
        FROM INFORMATION_SCHEMA.COLUMNS
    WHERE
        TABLE_NAME = @TableName
        AND
        COLUMN_NAME = @FieldName
";
            command.Parameters.Add(DbHelper.CreateParameter(command, "@TableName", DbType.String, tableName));
            command.Parameters.Add(DbHelper.CreateParameter(command, "@FieldName", DbType.String, fieldName));
            // The command is executed directly rather than through DbHelper.ExecuteScalar, so a
            // failure here surfaces without the query text added to the message.
            var nextIdentity = command.ExecuteScalar();
            if (nextIdentity == null)
                return 1;

            return Convert.ToInt32(nextIdentity);
        }

        /// <summary>
        /// Resets the SQL CE identity column to start at the seed with an increment of 1, for
        /// example IDENTITY (100, 1) when seed is 100. Only the table name is bracket-quoted.
        /// </summary>
        public static void SetSqlCeIdentitySeed(IDbConnection connection, string tableName, string fieldName, int seed)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (fieldName == null)
                throw new ArgumentNullException("fieldName");

            var command = DbHelper.CreateCommand(connection);
            command.CommandText = string.Format(@"
    ALTER TABLE {0}
        ALTER COLUMN {1} IDENTITY ({2}, 1)
",
                SupportedDbms.SqlCe.ToSafeTableName(tableName),
                fieldName,
                seed);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns Coolendar DB metadata from the specified connection. 
        /// If there is no valid Coolendar DB exists in the connection, null is returned.
        /// </summary>
        /// <returns></returns>
        public static CoolendarDbMetadata GetCoolendarDbMetadata(this SupportedDbms dbms, IDbConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            IDataReader reader = null;
            try
            {
                var command = connection.CreateCommand();
                command.CommandText = @"SELECT Name, Value FROM CL2_Metadatas";
                reader = command.ExecuteReader();
            }
            catch
            {
            }

            // The CLX_Metadatas table is queried only when the CL2_Metadatas query failed to
            // produce a reader.
            if (reader == null)
            {
                try
                {
                    var command = connection.CreateCommand();
                    command.CommandText = @"SELECT Name, Value FROM CLX_Metadatas";
                    reader = command.ExecuteReader();
                }
                catch
                {
                }
            }

            if (reader == null)
                return null;

            Version version = null;
            bool isElledor = false;
            // Rows are matched by name ignoring case, and a later "Version" row overwrites an
            // earlier one. IsElledor is true only for the value "Y" in any case, and a value that
            // Version.Parse rejects throws.
            while (reader.Read())
            {
                var name = reader.GetString(0);
                var value = reader.GetString(1);
                if (string.Compare(name, "Version", true) == 0)
                    version = Version.Parse(value);

                if (string.Compare(name, "IsElledor", true) == 0)
                    isElledor = string.Compare(value, "Y", true) == 0;
            }

            // A metadata table without a Version row is treated as an error rather than as a
            // missing DB.
            if (version == null)
                throw new Exception(Properties.Resources.S_NoVersionInDbMetadata);

            return new CoolendarDbMetadata(version, isElledor);
        }

        /// <summary>
        /// Returns Coolendar DB metadata from the specified connection. 
        /// If there is no valid Coolendar DB exists in the connection, null is returned.
        /// </summary>
        /// <param name="dbms"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static CoolendarDbMetadata GetCoolendarDbMetadata(this SupportedDbms dbms, string connectionString)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            // A missing SQL CE file returns null before any connection is opened, so asking about
            // a file that does not exist never creates it.
            if (dbms.IsFileDb() && !dbms.IsFileDbFileExist(connectionString))
                return null;

            using (IDbConnection connection = dbms.CreateConnection(connectionString))
            {
                connection.Open();
                return dbms.GetCoolendarDbMetadata(connection);
            }
        }

        /// <summary>
        /// Create a DB handler with the supplied schema version.
        /// </summary>
        /// <param name="dbms"></param>
        /// <param name="connectionString"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static ICoolendarDbHandler CreateCoolendarDbHandler(this SupportedDbms dbms, string connectionString, Version version, bool isElledor)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            if (version == null)
                throw new ArgumentNullException("version");

            // For SQL CE the database file is created here if it is missing, so the handler always
            // has a file to connect to. This also means calling this method creates the file.
            if (dbms.IsFileDb())
                dbms.EnsureFileDbFile(connectionString);

            switch (dbms)
            {
                case SupportedDbms.SqlServer:
                    if (version == new Version("2.0.0"))
                        return new Coolendar2p0p0DbHandler(new Coolendar2SqlServerDbSpecific(connectionString, isElledor));

                    if (version == new Version("2.0.1"))
                        return new Coolendar2p0p1DbHandler(new Coolendar2SqlServerDbSpecific(connectionString, isElledor));

                    break;

                case SupportedDbms.SqlCe:
                    if (version == new Version("2.0.0"))
                        return new Coolendar2p0p0DbHandler(new Coolendar2SqlCeDbSpecific(connectionString, isElledor));

                    if (version == new Version("2.0.1"))
                        return new Coolendar2p0p1DbHandler(new Coolendar2SqlCeDbSpecific(connectionString, isElledor));

                    break;
            }

            throw new Exception(string.Format(Properties.Resources.S_TheSchemaVersionOfTheDbmsIsNotSupportedWithTheConnectionString, dbms, version, connectionString));
        }

        /// <summary>
        /// Accepts only source and target versions inside the range 2.0.0 to 2.0.1, with the target
        /// not lower than the source. So 2.0.0 to 2.0.1 and 2.0.1 to 2.0.1 pass, and 2.0.1 to 2.0.0
        /// fails. The dbms argument does not affect the result.
        /// </summary>
        public static bool IsSupportedUpgrade(this SupportedDbms dbms, Version sourceVersion, Version targetVersion)
        {
            if (sourceVersion == null)
                throw new ArgumentNullException("sourceVersion");

            if (targetVersion == null)
                throw new ArgumentNullException("targetVersion");

            if (targetVersion < sourceVersion)
                return false;

            if (sourceVersion < new Version(2, 0, 0) || sourceVersion > new Version(2, 0, 1))
                return false;

            if (targetVersion < new Version(2, 0, 0) || targetVersion > new Version(2, 0, 1))
                return false;

            return true;
        }

        /// <summary>
        /// True when any readable Coolendar metadata exists, whatever its version or IsElledor
        /// flag.
        /// </summary>
        public static bool IsCoolendarDbExist(this SupportedDbms dbms, string connectionString)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            var metadata = dbms.GetCoolendarDbMetadata(connectionString);
            return metadata != null;
        }

        public static bool IsCoolendarDbExist(this SupportedDbms dbms, string connectionString, Version version)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            if (version == null)
                throw new ArgumentNullException("version");

            var metadata = dbms.GetCoolendarDbMetadata(connectionString);
            if (metadata == null)
                return false;

            // Version equality is exact, so a stored "2.0" does not match a requested 2.0.0.
            return metadata.Version == version;
        }

        public static bool IsCoolendarDbExist(this SupportedDbms dbms, string connectionString, Version version, bool isElledor)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            if (version == null)
                throw new ArgumentNullException("version");

            var metadata = dbms.GetCoolendarDbMetadata(connectionString);
            if (metadata == null)
                return false;

            // Both the version and the IsElledor flag must match.
            return metadata.Version == version && metadata.IsElledor == isElledor;
        }

        /// <summary>
        /// Write the data in the connection to the specified DB backup file.
        /// </summary>
        /// <param name="dbms"></param>
        /// <param name="connectionString"></param>
        /// <param name="backupFilePath"></param>
        /// <param name="overwrite"></param>
        public static void BackupCoolendarDb(this SupportedDbms dbms, string connectionString, string backupFilePath, bool overwrite = false)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            if (backupFilePath == null)
                throw new ArgumentNullException("backupFilePath");

            var metadata = dbms.GetCoolendarDbMetadata(connectionString);
            if (metadata == null)
                throw new ArgumentNullException(string.Format(Properties.Resources.S_NoCoolendarDbToBackupWithTheConnectionString, connectionString));

            using (var dbHandler = dbms.CreateCoolendarDbHandler(connectionString, metadata.Version, metadata.IsElledor))
            {
                // The backup writer is disposed before the handler, so the file is closed even
                // when enumeration fails part way.
                using (var backupFile = new DbBackupWriter(metadata, backupFilePath, overwrite))
                {
                    foreach (var dataContract in dbHandler.GetDataContractEnumerable())
                        backupFile.WriteObject(dataContract);
                }
            }
        }

        /// <summary>
        /// Creates new DB file on the specified path and write the objects loaded from a backup file.
        /// </summary>
        /// <param name="dbms"></param>
        /// <param name="connectionString"></param>
        /// <param name="backupFilePath"></param>
        public static void RestoreCoolendarDb(this SupportedDbms dbms, string connectionString, string backupFilePath)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            if (backupFilePath == null)
                throw new ArgumentNullException("backupFilePath");

            if (dbms.IsCoolendarDbExist(connectionString))
                throw new InvalidOperationException(string.Format(Properties.Resources.S_CanNotRestoreIfCoolendarDbExistsWithTheConnectionString, connectionString));

            using (var backupFile = new DbBackupReader(backupFilePath))
            {
                var metadata = backupFile.CoolendarDbMetadata;
                // For SQL CE, creating the handler creates the database file when it is missing.
                using (var dbHandler = dbms.CreateCoolendarDbHandler(connectionString, metadata.Version, metadata.IsElledor))
                {
                    // It must create the tables at first.
                    dbHandler.CreateSchema();
                    DataContractBase dataContract;
                    while ((dataContract = backupFile.ReadObject()) != null)
                        dbHandler.ApplyDataContract(dataContract);
                }
            }
        }

        /// <summary>
        /// Create the Coolendar DB.
        /// </summary>
        /// <param name="dbms"></param>
        /// <param name="connectionString"></param>
        public static void CreateCoolendarDb(this SupportedDbms dbms, string connectionString, Version version, bool isElledor = false)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            if (version == null)
                throw new ArgumentNullException("version");

            var metadata = dbms.GetCoolendarDbMetadata(connectionString);
            if (metadata != null)
                throw new ArgumentNullException(string.Format(Properties.Resources.S_TheSpecifiedVersionCoolendarDbIsAlreadyInstalledWithTheConnectionString, metadata.Version, metadata.IsElledor, connectionString));

            using (var dbHandler = dbms.CreateCoolendarDbHandler(connectionString, version, isElledor))
            {
                dbHandler.CreateSchema();
            }
        }

        /// <summary>
        /// Empty the Coolendar DB.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="ignoreException"></param>
        /// <returns></returns>
        public static bool DeleteCoolendarDb(this SupportedDbms dbms, string connectionString, bool ignoreException = false)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            var metadata = dbms.GetCoolendarDbMetadata(connectionString);
            if (metadata == null)
                return false;

            using (var dbHandler = dbms.CreateCoolendarDbHandler(connectionString, metadata.Version, metadata.IsElledor))
            {
                dbHandler.DeleteSchema(ignoreException);
            }

            return true;
        }

        /// <summary>
        /// Upgrade the existing DB.
        /// </summary>
        /// <param name="dbms"></param>
        /// <param name="connectionString"></param>
        /// <param name="targetVersion"></param>
        /// <param name="backupFilePath"></param>
        /// <param name="overwrite"></param>
        public static void UpgradeCoolendarDb(this SupportedDbms dbms, string connectionString, Version targetVersion,
            string backupFilePath, bool overwrite = false)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            if (targetVersion == null)
                throw new ArgumentNullException("targetVersion");

            if (backupFilePath == null)
                throw new ArgumentNullException("backupFilePath");

            var metadata = dbms.GetCoolendarDbMetadata(connectionString);
            if (metadata == null)
                throw new Exception(string.Format(Properties.Resources.S_CoolendarDbToUpgradeDoesNotExistWithTheConnectionString, connectionString));

            if (targetVersion < metadata.Version)
                throw new Exception(string.Format(Properties.Resources.S_TheInstalledCoolendarDbVersionIsHigherThanTheUpgradeVersionWithTheConnectionString, metadata.Version, targetVersion, connectionString));

            if (metadata.Version == targetVersion)
                return;

            // IsSupportedUpgrade is checked only after the equal-version return, so an unsupported
            // version that matches the target is still accepted as a no-op.
            if (!dbms.IsSupportedUpgrade(metadata.Version, targetVersion))
                throw new Exception(string.Format(Properties.Resources.S_CoolendarDbTheSourceVersionToTheTargetVersionUpgradeIsNotSupportedWithTheConnectionString, metadata.Version, targetVersion, connectionString));

            // Back up.
            dbms.BackupCoolendarDb(connectionString, backupFilePath, overwrite);

            //Delete
            dbms.DeleteCoolendarDb(connectionString);

            // Create
            dbms.CreateCoolendarDb(connectionString, targetVersion, metadata.IsElledor);

            // Restore
            using (var dbHandler = dbms.CreateCoolendarDbHandler(connectionString, targetVersion, metadata.IsElledor))
            {
                // The schema was already created by CreateCoolendarDb, so unlike
                // RestoreCoolendarDb the backup's contracts are applied directly. The backup's
                // metadata is not used for the target.
                using (var backupFile = new DbBackupReader(backupFilePath))
                {
                    DataContractBase dataContract;
                    while ((dataContract = backupFile.ReadObject()) != null)
                        dbHandler.ApplyDataContract(dataContract);
                }
            }
        }

        /// <summary>
        /// Copy the source DB to the target DB.
        /// </summary>
        /// <param name="dbms"></param>
        /// <param name="connectionString"></param>
        /// <param name="targetDbms"></param>
        /// <param name="targetConnectionString"></param>
        /// <param name="targetVersion"></param>
        public static void CopyCoolendarDb(this SupportedDbms dbms, string connectionString, SupportedDbms targetDbms, string targetConnectionString, Version targetVersion)
        {
            if (connectionString == null)
                throw new ArgumentNullException("connectionString");

            if (targetConnectionString == null)
                throw new ArgumentNullException("targetConnectionString");

            if (targetVersion == null)
                throw new ArgumentNullException("targetVersion");

            var metadata = dbms.GetCoolendarDbMetadata(connectionString);
            if (metadata == null)
                throw new Exception(string.Format(Properties.Resources.S_TheSourceDbmsDoesNotContainCoolendarDbWithTheConnectionString, dbms, connectionString));

            if (targetDbms.IsCoolendarDbExist(targetConnectionString))
                throw new Exception(string.Format(Properties.Resources.S_TheTargetDbmsAlreadyContainsCoolendarDbWithTheConnectionString, targetDbms, targetConnectionString));

            // The version check goes through the source DBMS, but IsSupportedUpgrade does not
            // depend on the DBMS, so this is the same range check used for upgrades.
            if (!dbms.IsSupportedUpgrade(metadata.Version, targetVersion))
                throw new Exception(string.Format(Properties.Resources.S_CoolendarDbTheSourceVersionToTheTargetVersionCopyIsNotSupportedWithTheConnectionString, metadata.Version, targetVersion, connectionString, targetConnectionString));

            using (var dbHandler = dbms.CreateCoolendarDbHandler(connectionString, metadata.Version, metadata.IsElledor))
            {
                // Both handlers stay open together while contracts move from source to target. For
                // SQL CE targets the database file is created at this point.
                using (var targetDbHandler = targetDbms.CreateCoolendarDbHandler(targetConnectionString, targetVersion, metadata.IsElledor))
                {
                    targetDbHandler.CreateSchema();

                    foreach (var dataContract in dbHandler.GetDataContractEnumerable())
                        targetDbHandler.ApplyDataContract(dataContract);
                }
            }
        }
    }
}
