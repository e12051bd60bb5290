/*
 * Serves CoolMessenger community data from SQL Server 2000 by reusing the SQL CE handler's
 * queries. It changes only how the connection is made, how a row limit is written, and which query
 * variant the group, rank and user lookups use.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// The CoolMessenger community db handler for SQL Server 2000: the queries of the shared handler (009)
    /// over a SqlConnection, with the SQL Server TOP form of SqlServerDbHandler (007).
    /// </summary>
    public class CoolMessengerSqlServer2000CommunityDbHandler : CoolMessengerSqlCeCommunityDbHandler
    {
        public CoolMessengerSqlServer2000CommunityDbHandler(string connectionString) : base(connectionString) { }
        /// <summary>
        /// With no argument, the connection string is the factory's default for this handler type.
        /// </summary>
        public CoolMessengerSqlServer2000CommunityDbHandler()
            : this(CommunityDbHandlerFactory<CoolMessengerSqlServer2000CommunityDbHandler>.DefaultCommunityDbConnectionString) { }

        protected override IDbConnection CreateConnection()
        {
            return new SqlConnection(ConnectionString);
        }

        protected override string ToTopExpression(int number)
        {
            // For example, 10 gives "TOP 10", which the inherited queries put into their SELECTs.
            return "TOP " + number;
        }

        /// <summary>
        /// Group, rank and user lookups use the variants shared by SQL Server 2000 and SQL CE 3.5,
        /// in place of the base implementations.
        /// </summary>
        public override IList<Group> GetGroup(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null)
        {
            return GetGroupForSqlServer2000NSqlCe3p5(filter, range, sort);
        }
        public override IList<Rank> GetRank(RankFilter filter, Range range = null, Sort<RankSortTarget> sort = null)
        {
            return GetRankForSqlServer2000NSqlCe3p5(filter, range, sort);
        }
        public override IList<User> GetUser(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null)
        {
            return GetUserForSqlServer2000NSqlCe3p5(filter, range, sort);
        }
    }
}
