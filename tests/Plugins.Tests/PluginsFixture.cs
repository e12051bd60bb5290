using System;
using System.Configuration;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Weldefen.Coolendar2Api.Data;
using Weldefen.CoolendarMigrationApi.Data;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The databases of the configured connection strings, made as the installer and the messenger
    /// make them: the calendar database by the migration API, the community database from the
    /// stand-in schema. The plug-ins are imported by name from the DbHandlers folder beside the
    /// test assembly.
    /// </summary>
    public class PluginsFixture
    {
        public DbHandlerImporter Importer { get; private set; }

        public PluginsFixture()
        {
            var folder = Path.GetDirectoryName(new SqlCeConnectionStringBuilder(CommunityConnectionString).DataSource);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);

            using (var engine = new SqlCeEngine(CommunityConnectionString))
                engine.CreateDatabase();
            var schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CoolMessengerCommunityDb.sql"));
            foreach (var statement in schema.Split(';'))
                if (statement.Replace("\r", "").Split('\n').Any(line => line.Trim().Length > 0 && !line.Trim().StartsWith("--")))
                    ExecuteCommunity(statement);
            SeedCommunity();

            SupportedDbms.SqlCe.CreateCoolendarDb(ConfigurationManager.ConnectionStrings["Coolendar2CoolendarDb"].ConnectionString, new Version(2, 0, 1));

            Importer = new DbHandlerImporter("CoolMessengerSqlCe4", "SqlCe4");
        }

        private static string CommunityConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["Coolendar2CommunityDb"].ConnectionString; }
        }

        // Groups 1 (top) > 2, 3; 4 is a guest group. Bob stands in two groups, Carol in none.
        private static void SeedCommunity()
        {
            const string group = "INSERT INTO CD_Group (K_GroupID, K_GroupID_P, GroupName, Position, IsGuestGroup) VALUES (@p0, @p1, @p2, @p3, @p4)";
            ExecuteCommunity(group, 1, -1, "Headquarters", 0, 0);
            ExecuteCommunity(group, 2, 1, "Sales Team", 1, 0);
            ExecuteCommunity(group, 3, 1, "Dev Team", 2, 0);
            ExecuteCommunity(group, 4, -100, "Guests", 0, 1);
            ExecuteCommunity("INSERT INTO CD_Rank (K_RankID, RankName) VALUES (@p0, @p1)", 1, "Manager");
            ExecuteCommunity("INSERT INTO CD_Rank (K_RankID, RankName) VALUES (@p0, @p1)", 2, "Staff");
            const string member = "INSERT INTO CD_Member (K_MemberID, MemberID, MemberName, Passwd, bAdmin, Gender, IsGuestMember, bSolar, BirthDay) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)";
            ExecuteCommunity(member, 1, "alice", "Alice Kim", "apple", true, true, false, true, new DateTime(1990, 3, 15));
            ExecuteCommunity(member, 2, "bob", "Bob Lee", "banana", false, false, false, false, new DateTime(1985, 8, 15));
            ExecuteCommunity(member, 3, "carol", "Carol Park", "cherry", false, true, false, DBNull.Value, new DateTime(1992, 9, 25));
            ExecuteCommunity(member, 4, "dave", "Dave Choi", "durian", false, false, true, DBNull.Value, DBNull.Value);
            const string relation = "INSERT INTO CD_Relation (K_GroupID, K_RankID, K_MemberID) VALUES (@p0, @p1, @p2)";
            ExecuteCommunity(relation, 1, 1, 1);
            ExecuteCommunity(relation, 2, 2, 2);
            ExecuteCommunity(relation, 3, 2, 2);
            ExecuteCommunity(relation, 4, 2, 4);
        }

        public static void ExecuteCommunity(string sql, params object[] values)
        {
            using (var connection = new SqlCeConnection(CommunityConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = "@p" + i;
                        parameter.Value = values[i];
                        command.Parameters.Add(parameter);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }
    }

    [CollectionDefinition("Plugins")]
    public class PluginsCollection : ICollectionFixture<PluginsFixture>
    {
    }
}
