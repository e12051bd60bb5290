using System;
using System.Configuration;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using Weldefen.Coolendar2Api.WcfServices;
using Weldefen.CoolendarMigrationApi.Data;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// Core and FileStorage hosted in-process on 127.0.0.1 as the service's start opens them, over a
    /// calendar database made by the migration API and a community database made from the stand-in
    /// schema, with the SQL CE plug-ins in DbHandlers (Server.Tests.csproj).
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public static readonly string Address = ConfigurationManager.AppSettings["Coolendar2Address_Http"];
        public static readonly string DataPath = ConfigurationManager.AppSettings["Coolendar2Data_Path"];
        public const int Admin = 1, Alice = 2, Bob = 3, Carol = 4;
        public const int Company = 10, Sales = 11, Dev = 12, Manager = 1, Staff = 2;
        public static readonly DateTime AliceBirthday = new DateTime(1990, 6, 15);

        private readonly ServiceHost coreHost;
        private readonly ServiceHost fileStorageHost;

        public ServerFixture()
        {
            if (Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
            Directory.CreateDirectory(DataPath);
            SupportedDbms.SqlCe.CreateCoolendarDb(ConfigurationManager.ConnectionStrings["Coolendar2CoolendarDb"].ConnectionString, new Version(2, 0, 1));
            CreateCommunityDb(ConfigurationManager.ConnectionStrings["Coolendar2CommunityDb"].ConnectionString);

            // Opened on a thread of their own, as the service's start does: Mono's ServiceHost.Open
            // leaves an ambient transaction on the opening thread, which would swallow the tests'
            // own writes to the community database.
            coreHost = new CoreServiceHost();
            fileStorageHost = new FileStorageServiceHost();
            Exception error = null;
            var opening = new Thread(() =>
            {
                try
                {
                    coreHost.Open();
                    fileStorageHost.Open();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            opening.Start();
            opening.Join();
            if (error != null)
                throw error;
        }

        public void Dispose()
        {
            coreHost.Close();
            fileStorageHost.Close();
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
                foreach (var member in new object[][] { new object[] { Admin, "admin", "Admin", true, DBNull.Value }, new object[] { Alice, "alice", "Alice", false, AliceBirthday }, new object[] { Bob, "bob", "Bob", false, DBNull.Value }, new object[] { Carol, "carol", "Carol", false, DBNull.Value } })
                    Execute(connection, "INSERT INTO CD_Member (K_MemberID, MemberID, MemberName, Passwd, bAdmin, BirthDay) VALUES (@p0, @p1, @p2, 'pw', @p3, @p4)", member);
                foreach (var relation in new[] { new[] { Company, Manager, Admin }, new[] { Sales, Manager, Alice }, new[] { Dev, Staff, Bob } })
                    Execute(connection, "INSERT INTO CD_Relation (K_GroupID, K_RankID, K_MemberID) VALUES (@p0, @p1, @p2)", relation[0], relation[1], relation[2]);
            }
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
                Execute(connection, sql, values);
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

        /// <summary>A Core channel with the client's binding (001 ClientExHelper.CreateCoreBinding).</summary>
        public static ICore Core()
        {
            var binding = new BasicHttpBinding
            {
                AllowCookies = true,
                MaxReceivedMessageSize = 4194304,
                MaxBufferSize = 4194304,
                ReaderQuotas = new XmlDictionaryReaderQuotas { MaxStringContentLength = 1048576 },
            };
            return new ChannelFactory<ICore>(binding, new EndpointAddress(Address + "/Core.svc")).CreateChannel();
        }

        /// <summary>
        /// A FileStorage channel with the client's binding (001 ClientExHelper.CreateFileStorageBinding),
        /// text-encoded as the host is under Mono (Mono's WCF can not read MTOM).
        /// </summary>
        public static IFileStorage FileStorage()
        {
            var binding = new BasicHttpBinding
            {
                AllowCookies = true,
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = 2147483648L,
                MaxBufferSize = 4194304,
                ReaderQuotas = new XmlDictionaryReaderQuotas { MaxStringContentLength = 1048576 },
            };
            return new ChannelFactory<IFileStorage>(binding, new EndpointAddress(Address + "/FileStorage.svc")).CreateChannel();
        }

        public static ICore SignedIn(string userId)
        {
            var core = Core();
            Assert.NotNull(core.SignIn(userId, "pw", false));
            return core;
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
