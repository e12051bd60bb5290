using System;
using System.Data.OleDb;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    /// <summary>
    /// Connection string 정보
    /// </summary>
    public class ConnectionString
    {
        /// <summary>
        /// ConnectionString 객체를 초기화한다.
        /// </summary>
        /// <param name="name">Connection string 이름</param>
        /// <param name="value">Connection string</param>
        /// <param name="providerName">ADO.NET DB 제공자 이름</param>
        public ConnectionString(string name, string value, string providerName = null)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (value == null) throw new ArgumentNullException("value");

            Name = name;
            Value = value;
            ProviderName = providerName;
        }

        /// <summary>
        /// Connection string 이름
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Connection string
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// ADO.NET DB 제공자 이름
        /// </summary>
        public string ProviderName { get; private set; }

        /// <summary>
        /// SQL Server CE 4.0 OLE DB Connection String인지 판단
        /// </summary>
        public static bool IsSqlCe4OleDbConnectionString(string connectionString)
        {
            // A blank string returns false instead of throwing; a malformed one still throws from
            // the builder.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return false;
            }

            var oleDbConnStringBuilder = new OleDbConnectionStringBuilder(connectionString);

            // The provider name is compared case-insensitively against the CE 4.0 OLE DB provider.
            return (string.Compare(oleDbConnStringBuilder.Provider, "Microsoft.SQLSERVER.CE.OLEDB.4.0", true) == 0);
        }

        /// <summary>
        /// OLE DB Connection String에서 데이터 원본(DS) 얻기
        /// </summary>
        public static string GetDataSourceFromSqlCeOleDbConnectionString(string connectionString)
        {
            // A null result is fed straight into string.Format by the caller, which then produces
            // "Data Source=;...".
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return null;
            }

            var oleDbConnStringBuilder = new OleDbConnectionStringBuilder(connectionString);
            // The standard "Data Source" keyword is tried first; the "DataSource" spelling without
            // a space is accepted as a fallback.
            if (!string.IsNullOrWhiteSpace(oleDbConnStringBuilder.DataSource))
            {
                return oleDbConnStringBuilder.DataSource;
            }

            if (oleDbConnStringBuilder.ContainsKey("DataSource"))
            {
                return (string)oleDbConnStringBuilder["DataSource"];
            }

            return null;
        }
    }
}
