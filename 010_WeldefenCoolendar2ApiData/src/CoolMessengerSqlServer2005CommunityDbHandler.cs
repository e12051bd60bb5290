/*
 * Registers the community handler under the factory name CoolMessengerSqlServer2005. Its group,
 * rank and user reads call the ForSqlServer2005 query methods inherited from the SQL Server 2000
 * handler. Every other member, connection handling included, is inherited unchanged.
 */
using System.Collections.Generic;

using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// The installer writes this name for a SQL Server community database.
    /// </summary>
    [CommunityDbHandlerFactory("CoolMessengerSqlServer2005")]
    public class CoolMessengerSqlServer2005CommunityDbHandlerFactory : CommunityDbHandlerFactory<CoolMessengerSqlServer2005CommunityDbHandler>
    {
    }
    /// <summary>
    /// The SQL Server 2000 handler with the paging queries of SQL Server 2005 (ROW_NUMBER).
    /// </summary>
    public class CoolMessengerSqlServer2005CommunityDbHandler : CoolMessengerSqlServer2000CommunityDbHandler
    {
        public CoolMessengerSqlServer2005CommunityDbHandler(string connectionString) : base(connectionString) { }
        /// <summary>
        /// With no argument, the connection string comes from the factory's
        /// DefaultCommunityDbConnectionString through the constructor above.
        /// </summary>
        public CoolMessengerSqlServer2005CommunityDbHandler()
            : this(CommunityDbHandlerFactory<CoolMessengerSqlServer2005CommunityDbHandler>.DefaultCommunityDbConnectionString) { }

        /// <summary>
        /// Filter, range and sort are passed through unchanged, null range and sort included; the
        /// rank and user overrides below follow the same pattern.
        /// </summary>
        public override IList<Group> GetGroup(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null)
        {
            return GetGroupForSqlServer2005(filter, range, sort);
        }
        public override IList<Rank> GetRank(RankFilter filter, Range range = null, Sort<RankSortTarget> sort = null)
        {
            return GetRankForSqlServer2005(filter, range, sort);
        }
        public override IList<User> GetUser(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null)
        {
            return GetUserForSqlServer2005(filter, range, sort);
        }
    }
}
