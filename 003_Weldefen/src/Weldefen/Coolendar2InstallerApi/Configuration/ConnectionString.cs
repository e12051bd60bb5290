using System;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    public class ConnectionString
    {
        public ConnectionString(string name, string value, string providerName = null)
        {
            if (null == name) throw new ArgumentNullException("name");
            if (null == value) throw new ArgumentNullException("value");

            Name = name;
            Value = value;
            ProviderName = providerName;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
        public string ProviderName { get; private set; }

        public const string SqlServerProviderName = "System.Data.SqlClient";
        public const string SqlCeProviderName = "System.Data.SqlServerCe";

        public bool IsSqlServer { get { return (String.Compare(ProviderName, SqlServerProviderName, true) == 0); } }
        public bool IsSqlCe { get { return (String.Compare(ProviderName, SqlCeProviderName, true) == 0); } }

        /// <summary>
        /// True for the SQLOLEDB provider or any SQLNCLI version, such as SQLNCLI10 or SQLNCLI11;
        /// other providers and a blank input give false.
        /// </summary>
        public static bool IsSqlServerOleDbConnectionString(string connectionString)
        {
            if (String.IsNullOrWhiteSpace(connectionString)) return false;

            var ocsb = new OleDbConnectionStringBuilder(connectionString);
            return (null != ocsb.Provider &&
                (String.Compare(ocsb.Provider, "SQLOLEDB", true) == 0 ||
                ocsb.Provider.StartsWith("SQLNCLI", StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Converts a SQL Server OLE DB connection string to a SQL client connection string by
        /// taking as much as of a source one as possible.
        /// </summary>
        /// <param name="connectionString">OLE DB connection string for SQL Server.</param>
        /// <returns>Approximated SQL Server connection string for SQL Server.</returns>
        public static string ConvertSqlServerAdoConnectionStringToApproximatedSqlConnectionString(
            string connectionString)
        {
            if (null == connectionString) throw new ArgumentNullException("connectionString");
            var ocsb = new OleDbConnectionStringBuilder(connectionString);
            var csb = new SqlConnectionStringBuilder();

            csb.DataSource = ocsb.DataSource;
            // Only catalog, user and password are copied, so other options, including integrated
            // security, are lost.
            if (ocsb["Initial Catalog"] != null) csb.InitialCatalog = ocsb["Initial Catalog"].ToString();
            if (ocsb["User ID"] != null) csb.UserID = ocsb["User ID"].ToString();
            if (ocsb["Password"] != null) csb.Password = ocsb["Password"].ToString();
            // Forces the TCP/IP network library.
            csb.NetworkLibrary = "dbmssocn";
            return csb.ConnectionString;
        }

        /// <summary>
        /// Determines whether a connection string is a SQL CE connection string.
        /// </summary>
        /// <param name="connectionString">An OLE DB connection string.</param>
        /// <returns>true if a connection string is a connection string for SQL CE 4.0; otherwise, false.</returns>
        public static bool IsSqlCe4OleDbConnectionString(string connectionString)
        {
            if (String.IsNullOrWhiteSpace(connectionString)) return false;

            var ocsb = new OleDbConnectionStringBuilder(connectionString);
            return String.Compare(ocsb.Provider, "Microsoft.SQLSERVER.CE.OLEDB.4.0", true) == 0;
        }

        public static string GetDataSourceFromSqlCeOleDbConnectionString(string connectionString)
        {
            if (String.IsNullOrWhiteSpace(connectionString)) return null;

            var csb = new OleDbConnectionStringBuilder(connectionString);
            if (!String.IsNullOrWhiteSpace(csb.DataSource)) return csb.DataSource;
            // Also accepts a "DataSource" key without the space, which the builder's DataSource
            // property does not pick up.
            if (csb.ContainsKey("DataSource")) return (string)csb["DataSource"];
            return null;
        }
    }
}
