/*
 * Declares an empty factory tagged "CoolMessengerSqlServer2000"; all its behavior comes from the
 * generic base class, given the handler type.
 */
using System.Data.Common;
using System.Data.SqlClient;

using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    [CommunityDbHandlerFactory("CoolMessengerSqlServer2000")]
    public class CoolMessengerSqlServer2000CommunityDbHandlerFactory : CommunityDbHandlerFactory<CoolMessengerSqlServer2000CommunityDbHandler>
    {
    }
}
