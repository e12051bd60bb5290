using System;
using System.Configuration;
using System.Data.SqlServerCe;
using System.IO;
using Weldefen.CoolendarMigrationApi.Data;

namespace Server.Tests
{
    /// <summary>
    /// The databases of the configured connection strings, made as the installer and the messenger
    /// make them: the calendar database by the migration API, the community database from the
    /// stand-in schema, in the emptied folder of the community database. Shared by the fixtures of
    /// Server.Tests, Client.Tests and Plugins.Tests.
    /// </summary>
    public abstract class TestDatabases
    {
        protected TestDatabases()
        {
            var community = ConfigurationManager.ConnectionStrings["Coolendar2CommunityDb"].ConnectionString;
            var folder = Path.GetDirectoryName(new SqlCeConnectionStringBuilder(community).DataSource);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            SupportedDbms.SqlCe.CreateCoolendarDb(ConfigurationManager.ConnectionStrings["Coolendar2CoolendarDb"].ConnectionString, new Version(2, 0, 1));
            using (var engine = new SqlCeEngine(community))
                engine.CreateDatabase();
            var schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CoolMessengerCommunityDb.sql"));
            foreach (var sql in schema.Split(';'))
                if (!string.IsNullOrWhiteSpace(sql))
                    ExecuteCommunity(sql);
        }

        /// <summary>Changes the community database as the messenger server would.</summary>
        public static void ExecuteCommunity(string sql, params object[] values)
        {
            Execute("Coolendar2CommunityDb", sql, values);
        }

        /// <summary>Changes the calendar database behind the service's back.</summary>
        public static void ExecuteCoolendar(string sql, params object[] values)
        {
            Execute("Coolendar2CoolendarDb", sql, values);
        }

        private static void Execute(string connectionStringName, string sql, object[] values)
        {
            using (var connection = new SqlCeConnection(ConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (var i = 0; i < values.Length; i++)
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
}
