/*
 * An abstract base opens one database connection for a given DBMS when constructed and shares it
 * with derived classes. Its protected helpers pass that connection and DBMS to DbHelper to build
 * commands and parameters and run SQL. Callers construct it, use the helpers, then call Dispose to
 * release the connection; Close only closes it. CoolendarDbSpecific adds abstract, version-based
 * creation and deletion of a schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Media;

namespace Weldefen.CoolendarMigrationApi.Data
{
    public abstract class DbSpecific : IDbSpecific, IDisposable
    {
        #region Constructors

        /// <summary>
        /// A null connection string throws before any connection exists; if Open fails, its
        /// exception leaves the constructor and no object is returned.
        /// </summary>
        public DbSpecific(SupportedDbms dbms, string connectionString)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            Dbms = dbms;
            ConnectionString = connectionString;
            // Dbms is assigned first because CreateConnection needs it to pick the provider for
            // this DBMS.
            Connection = DbHelper.CreateConnection(Dbms, connectionString);
            Connection.Open();
        }

        #endregion

        #region Properties

        public SupportedDbms Dbms { get; private set; }

        /// <summary>
        /// Stays set after Close and becomes null only in Dispose(true), so members that use it
        /// after disposal get null.
        /// </summary>
        public IDbConnection Connection { get; private set; }

        protected static IDbDataParameter CreateParameter(IDbCommand dbCommand, string parameterName, DbType dbType, object value)
        {
            return DbHelper.CreateParameter(dbCommand, parameterName, dbType, value,
                ParameterDirection.Input);
        }

        protected static IDbDataParameter CreateParameter(IDbCommand dbCommand, string parameterName, DbType dbType, object value, ParameterDirection direction)
        {
            return DbHelper.CreateParameter(dbCommand, parameterName, dbType, value,
                direction);
        }

        /// <summary>
        /// Every command is created on the one shared Connection opened in the constructor.
        /// </summary>
        protected IDbCommand CreateCommand()
        {
            return DbHelper.CreateCommand(Connection);
        }

        protected static string ToInExpression(IEnumerable<int> values)
        {
            return DbHelper.ToInExpression(values);
        }



        protected static Color? ConvertFromColorString(string color)
        {
            return DbHelper.ConvertFromColorString(color);
        }

        protected static string ConvertToString(Color? color)
        {
            return DbHelper.ConvertToString(color);
        }

        protected IDataReader ExecuteReader(IDbCommand command)
        {
            return DbHelper.ExecuteReader(command);
        }

        protected object ExecuteScalar(IDbCommand command)
        {
            return DbHelper.ExecuteScalar(command);
        }

        protected int ExecuteNonQuery(IDbCommand command)
        {
            return DbHelper.ExecuteNonQuery(command);
        }

        protected int ExecuteNonQuery(IList<string> sqls, bool isReverseOrder, bool ignoreException)
        {
            // The list is run on the shared connection; both flags go to DbHelper unchanged.
            return DbHelper.ExecuteNonQuery(Connection, sqls, isReverseOrder, ignoreException);
        }

        protected string ConnectionString { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Unlike Dispose, this closes the connection but neither disposes nor clears it.
        /// </summary>
        public void Close()
        {
            if (Connection != null)
            {
                Connection.Close();
            }
        }

        public string ToParameterName(string name)
        {
            return DbHelper.ToParameterName(Dbms, name);
        }

        public string ToSafeTableName(string name)
        {
            return DbHelper.ToSafeTableName(Dbms, name);
        }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// Passes false, so the finalizer never touches Connection.
        /// </summary>
        ~DbSpecific()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases the connection, and clearing it makes a repeated
        /// Dispose skip the release through the null check.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Connection != null)
                {
                    Connection.Dispose();
                    Connection = null;
                }
            }
        }

        #endregion
    }

    public abstract class CoolendarDbSpecific : DbSpecific, ICoolendarDbSpecific
    {
        #region Constructors

        public CoolendarDbSpecific(SupportedDbms dbms, string connectionString)
            : base(dbms, connectionString)
        {
        }

        #endregion


        #region ICoolendarDbSpecific Members

        /// <summary>
        /// Each concrete DBMS class supplies its own schema creation for the requested version.
        /// </summary>
        public abstract void CreateSchema(Version version);

        public abstract void DeleteSchema(Version version, bool ignoreException);

        #endregion
    }
}
