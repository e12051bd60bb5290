using System.Data.SqlClient;
using Weldefen.Coolendar2Api.Data;
using Xunit;

namespace SqlServerPlugins.Tests
{
    /// <summary>
    /// The SQL Server plug-ins, imported by the factory names the configuration uses from the DbHandlers
    /// folder beside the test assembly. SQL Server is not on this machine: each handler is created and
    /// opens its connection with the configured connection string, which points at a closed port on
    /// 127.0.0.1, so the open fails with the SqlClient connection error.
    /// </summary>
    public class SqlServerPluginsTests
    {
        [Theory]
        [InlineData("CoolMessengerSqlServer2000", "SqlServer2000")]
        [InlineData("CoolMessengerSqlServer2005", "SqlServer2005")]
        [InlineData("ElledorSqlServer2000", "ElledorSqlServer2000")]
        public void FactoriesAreFoundByNameAndHandlersOpenTheConfiguredSqlServerConnection(string community, string coolendar)
        {
            var importer = new DbHandlerImporter(community, coolendar, "DbHandlers");

            Assert.Equal(community, importer.CommunityDbHandlerMetadata.Name);
            Assert.Equal(coolendar, importer.CoolendarDbHandlerMetadata.Name);
            Assert.Throws<SqlException>(() => importer.CreateCommunityDbHandler());
            Assert.Throws<SqlException>(() => importer.CreateCoolendarDbHandler());
        }
    }
}
