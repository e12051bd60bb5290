using System.Configuration;
using Weldefen.CoolendarCommonApi.Data;

// ReSharper disable CheckNamespace
namespace Weldefen.Coolendar2Api.Data
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Db handler factory that provides access to the Coolendar2 db handlers
    /// </summary>
    public class CoolendarDbHandlerFactory<T> : DbHandlerFactory<ICoolendarDbHandler, T>, ICoolendarDbHandlerFactory
        where T : ICoolendarDbHandler
    {
        public static string DefaultCoolendarDbConnectionString
        {
            get
            {
                // Re-read from configuration on each access; a missing "Coolendar2CoolendarDb"
                // entry makes the indexer return null and the property access throws.
                return ConfigurationManager.ConnectionStrings["Coolendar2CoolendarDb"].ConnectionString;
            }
        }

    }
}
