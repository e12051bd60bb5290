using System;
using System.Data;
using System.Data.SqlClient;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// SQL Server용 Coolendar 데이터 핸들러 기본 클래스. The queries are those of the shared SQL Server / SQL CE
    /// handler (014); only the connection, identity and TOP forms of SqlServerDbHandler (007) differ.
    /// </summary>
    public abstract class SqlServerCoolendarDbHandler : SqlCeCoolendarDbHandler
    {
        public SqlServerCoolendarDbHandler(string connectionString) : base(connectionString) { }

        protected override IDbConnection CreateConnection()
        {
            return new SqlConnection(ConnectionString);
        }

        protected override int GetScopeIdentity()
        {
            IDbCommand command = CreateCommand();
            command.CommandText = "SELECT SCOPE_IDENTITY()";
            command.CommandType = CommandType.Text;
            return Convert.ToInt32(command.ExecuteScalar());
        }

        protected override string ToTopExpression(int number)
        {
            return "TOP " + number;
        }
    }
}
