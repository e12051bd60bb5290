using System.Data;
using System.Data.SqlClient;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// <see cref="SqlServerCoolendarDbHandler"/>는 SQL Server 핸들러의 기본 클래스로, SQL CE 핸들러(014)의 쿼리를 그대로 쓰고 연결과 TOP 식만 SQL Server의 것으로 바꾼다.
    /// </summary>
    public abstract class SqlServerCoolendarDbHandler : SqlCeCoolendarDbHandler
    {
        public SqlServerCoolendarDbHandler(string connectionString) : base(connectionString) { }

        protected override IDbConnection CreateConnection()
        {
            return new SqlConnection(ConnectionString);
        }

        protected override string ToTopExpression(int number)
        {
            return "TOP " + number;
        }
    }
}
