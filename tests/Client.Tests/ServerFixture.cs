using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Transactions;
using Weldefen.Coolendar2Api.Client;
using Weldefen.Coolendar2Api.WcfServices;
using Weldefen.CoolendarMigrationApi.Data;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// Core and FileStorage hosted in-process on 127.0.0.1 as the service's start opens them (behind
    /// the licence check, as Server.Tests does), over a calendar database made by the migration API
    /// and a community database made from the stand-in schema.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public static readonly string Address = ConfigurationManager.AppSettings["Coolendar2Address_Http"];
        public const int Admin = 1, Alice = 2, Bob = 3;
        public const int Company = 10, Sales = 11, Dev = 12, Manager = 1, Staff = 2;
        public static readonly DateTime AliceBirthday = new DateTime(1990, 6, 15);

        private ServiceHost coreHost;
        private ServiceHost fileStorageHost;

        public ServerFixture()
        {
            var dataPath = ConfigurationManager.AppSettings["Coolendar2Data_Path"];
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
            Directory.CreateDirectory(dataPath);
            SupportedDbms.SqlCe.CreateCoolendarDb(ConfigurationManager.ConnectionStrings["Coolendar2CoolendarDb"].ConnectionString, new Version(2, 0, 1));
            CreateCommunityDb(ConfigurationManager.ConnectionStrings["Coolendar2CommunityDb"].ConnectionString);
            OpenHosts();
        }

        public void OpenHosts()
        {
            coreHost = new CoreServiceHost();
            coreHost.Open();
            fileStorageHost = new FileStorageServiceHost();
            fileStorageHost.Open();
        }

        public void CloseHosts()
        {
            coreHost.Close();
            fileStorageHost.Close();
        }

        public void Dispose()
        {
            CloseHosts();
        }

        private static void CreateCommunityDb(string connectionString)
        {
            new SqlCeEngine(connectionString).CreateDatabase();
            using (var connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                var schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CoolMessengerCommunityDb.sql"));
                foreach (var sql in schema.Split(';'))
                    if (!string.IsNullOrWhiteSpace(sql))
                        Execute(connection, sql);
                Execute(connection, "INSERT INTO CD_Server (CryptType) VALUES (0)");
                foreach (var group in new object[][] { new object[] { Company, -1, "Company", 0 }, new object[] { Sales, Company, "Sales", 1 }, new object[] { Dev, Company, "Dev", 2 } })
                    Execute(connection, "INSERT INTO CD_Group (K_GroupID, K_GroupID_P, GroupName, Position) VALUES (@p0, @p1, @p2, @p3)", group);
                Execute(connection, "INSERT INTO CD_Rank (K_RankID, RankName) VALUES (@p0, @p1)", Manager, "Manager");
                Execute(connection, "INSERT INTO CD_Rank (K_RankID, RankName) VALUES (@p0, @p1)", Staff, "Staff");
                foreach (var member in new object[][] { new object[] { Admin, "admin", "Admin", true, DBNull.Value }, new object[] { Alice, "alice", "Alice", false, AliceBirthday }, new object[] { Bob, "bob", "Bob", false, DBNull.Value } })
                    Execute(connection, "INSERT INTO CD_Member (K_MemberID, MemberID, MemberName, Passwd, bAdmin, BirthDay) VALUES (@p0, @p1, @p2, 'pw', @p3, @p4)", member);
                foreach (var relation in new[] { new[] { Company, Manager, Admin }, new[] { Sales, Manager, Alice }, new[] { Dev, Staff, Bob } })
                    Execute(connection, "INSERT INTO CD_Relation (K_GroupID, K_RankID, K_MemberID) VALUES (@p0, @p1, @p2)", relation[0], relation[1], relation[2]);
            }
        }

        /// <summary>
        /// Switches the community to passwords stored hashed (CryptType 1, Base64 of SHA-256) or back to plain ones.
        /// Mono's ServiceHost.Open leaves an ambient transaction on the opening thread, which the writes must not join.
        /// </summary>
        public static void SetCryptType(int cryptType)
        {
            using (new TransactionScope(TransactionScopeOption.Suppress))
            using (var connection = new SqlCeConnection(ConfigurationManager.ConnectionStrings["Coolendar2CommunityDb"].ConnectionString))
            {
                connection.Open();
                Execute(connection, "UPDATE CD_Server SET CryptType = @p0", cryptType);
                Execute(connection, "UPDATE CD_Member SET Passwd = @p0", cryptType == 1 ? Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("pw"))) : "pw");
            }
        }

        private static void Execute(IDbConnection connection, string sql, params object[] values)
        {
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

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// A started engine that keeps every state event it raises.
    /// </summary>
    public sealed class TestClient : IDisposable
    {
        private readonly List<StateChangedEventArgs> events = new List<StateChangedEventArgs>();

        public TestClient()
        {
            Engine = new ClientEngine();
            Engine.StateChanged += (_, e) => { lock (events) events.Add(e); };
            Engine.StartAsync();
        }

        public ClientEngine Engine { get; private set; }

        /// <summary>A client signed in to the test server.</summary>
        public static TestClient SignedIn(string userId)
        {
            var client = new TestClient();
            Assert.False(string.IsNullOrEmpty(Wait.Success(Wait.For<string>(cb => client.Engine.SignInAsync(ServerFixture.Address, userId, "pw", false, cb)))));
            return client;
        }

        public List<T> Tags<T>(TagType tagType)
        {
            lock (events)
                return events.FindAll(p => p.TagType == tagType && p.Tag is T).ConvertAll(p => (T)p.Tag);
        }

        /// <summary>Waits for a state event with the tag type that matches.</summary>
        public T WaitTag<T>(TagType tagType, Func<T, bool> match = null, int millisecondsTimeout = 60000)
        {
            T found = default(T);
            Assert.True(Wait.Until(() => { var tags = Tags<T>(tagType).FindAll(p => match == null || match(p)); if (tags.Count > 0) found = tags[0]; return tags.Count > 0; }, millisecondsTimeout), "No " + tagType + " event.");
            return found;
        }

        public void Dispose()
        {
            Engine.Dispose();
        }
    }
}
