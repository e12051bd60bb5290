using System.Configuration;
using Weldefen.CoolendarCommonApi.Data;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// Db handler factory that provides access to the Coolendar2 community db handlers
    /// </summary>
    public class CommunityDbHandlerFactory<T> : DbHandlerFactory<ICommunityDbHandler, T>, ICommunityDbHandlerFactory
        where T : ICommunityDbHandler
    {
        public static string DefaultCommunityDbConnectionString
        {
            get
            {
                // Reads the "Coolendar2CommunityDb" entry on every call; if that entry is missing
                // from the configuration, the indexer returns null and this line throws.
                return ConfigurationManager.ConnectionStrings["Coolendar2CommunityDb"].ConnectionString;
            }
        }

    }
}
