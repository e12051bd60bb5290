/*
 * Two factory classes bind the ElledorSqlServer2000DbHandler type to the generic Coolendar and
 * Community handler factory bases, each registered under the key "ElledorSqlServer2000".
 */
using System.Data.OleDb;
using System.Data.Common;

using Weldefen.Coolendar2Api;
using Weldefen.Coolendar2Api.Data;

namespace Weldefen.Coolendar2Api.Data
{
    [CoolendarDbHandlerFactory("ElledorSqlServer2000")]
    public class ElledorSqlServer2000CoolendarDbHandlerFactory : CoolendarDbHandlerFactory<ElledorSqlServer2000DbHandler>
    {
        public ElledorSqlServer2000CoolendarDbHandlerFactory()
            : base()
        {
        }
    }

    /// <summary>
    /// Uses the same key string as the Coolendar factory, but under the Community attribute.
    /// </summary>
    [CommunityDbHandlerFactory("ElledorSqlServer2000")]
    public class ElledorSqlServer2000CommunityDbHandlerFactory : CommunityDbHandlerFactory<ElledorSqlServer2000DbHandler>
    {
        public ElledorSqlServer2000CommunityDbHandlerFactory()
            : base()
        {
        }
    }
}
