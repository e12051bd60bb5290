// Stand-in for SQL Server Compact 4.0 (System.Data.SqlServerCe): the connection, command, connection
// string builder and engine the code calls, over a SQLite file (Mono.Data.Sqlite). Commands are
// rewritten from the SQL CE dialect by SqlCeDialect; readers are Mono.Data.Sqlite's own, which read
// values back by the declared column type (INT as Int32, BIT as Boolean, DATETIME as DateTime).
using System.Data.Common;
using System.IO;
using System.Transactions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        public SqlCeConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string DataSource
        {
            get { return TryGetValue("Data Source", out var value) ? (string)value : ""; }
        }
    }

    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>Creates the empty database file; like SQL CE it refuses an existing one.</summary>
        public void CreateDatabase()
        {
            var path = new SqlCeConnectionStringBuilder(connectionString).DataSource;
            if (File.Exists(path))
                throw new IOException("The database file already exists: " + path);
            SqliteConnection.CreateFile(path);
        }

        public void Dispose() { }
    }

    public sealed class SqlCeConnection : IDbConnection
    {
        private readonly SqliteConnection connection = new SqliteConnection();

        internal SqliteConnection Inner => connection;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public int ConnectionTimeout => 0;

        public string Database => "";

        public ConnectionState State => connection.State;

        /// <summary>
        /// Like SQL CE, a missing database file is an error, not a new database. Backslashes are
        /// taken as folder separators, as MONO_IOMAP takes them for the managed file calls.
        /// </summary>
        public void Open()
        {
            var options = new SqlCeConnectionStringBuilder(ConnectionString);
            var sqlite = new SqliteConnectionStringBuilder { DataSource = options.DataSource.Replace('\\', Path.DirectorySeparatorChar), FailIfMissing = true };
            sqlite["Enlist"] = "N";
            connection.ConnectionString = sqlite.ConnectionString;
            connection.Open();
            // SQL CE enforces REFERENCES (e.g. a folder with a child can not be deleted); SQLite only with this,
            // which must run before a transaction begins.
            using (var pragma = new SqliteCommand("PRAGMA foreign_keys = ON", connection)) pragma.ExecuteNonQuery();
            // Like SQL CE, a connection whose string says enlist=true joins the ambient transaction.
            if (Transaction.Current != null && options.TryGetValue("enlist", out var enlist) && Convert.ToBoolean(enlist))
                connection.EnlistTransaction(Transaction.Current);
        }

        public void Close() => connection.Close();

        public IDbCommand CreateCommand() => new SqlCeCommand(null, this);

        public IDbTransaction BeginTransaction() => connection.BeginTransaction();

        public IDbTransaction BeginTransaction(IsolationLevel il) => connection.BeginTransaction(il);

        public void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        public void Dispose() => connection.Dispose();
    }

    public sealed class SqlCeCommand : IDbCommand
    {
        private readonly SqliteCommand command = new SqliteCommand();
        private SqlCeConnection connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public IDbConnection Connection
        {
            get { return connection; }
            set
            {
                connection = (SqlCeConnection)value;
                command.Connection = connection?.Inner;
            }
        }

        public int CommandTimeout { get { return command.CommandTimeout; } set { command.CommandTimeout = value; } }

        public CommandType CommandType { get { return command.CommandType; } set { command.CommandType = value; } }

        public IDataParameterCollection Parameters => command.Parameters;

        public IDbTransaction Transaction { get { return command.Transaction; } set { command.Transaction = (SqliteTransaction)value; } }

        public UpdateRowSource UpdatedRowSource { get { return command.UpdatedRowSource; } set { command.UpdatedRowSource = value; } }

        public IDbDataParameter CreateParameter() => command.CreateParameter();

        /// <summary>Hands the rewritten text to SQLite; false when nothing is left to run (SET IDENTITY_INSERT).</summary>
        private bool Rewrite(string sql)
        {
            command.CommandText = SqlCeDialect.Rewrite(sql);
            return command.CommandText.Trim().Length > 0;
        }

        public int ExecuteNonQuery() => Rewrite(CommandText) ? command.ExecuteNonQuery() : 0;

        public object ExecuteScalar() => Rewrite(CommandText) ? command.ExecuteScalar() : null;

        public IDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            Rewrite(CommandText);
            return command.ExecuteReader(behavior);
        }

        void IDbCommand.Prepare() { }

        public void Cancel() => command.Cancel();

        public void Dispose() => command.Dispose();
    }
}
