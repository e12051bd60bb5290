using System;
using System.Configuration;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml;
using Weldefen.Coolendar2Api.WcfServices;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// Core and FileStorage hosted in-process on 127.0.0.1 as the service's start opens them (behind
    /// the licence check), over the test databases, with the SQL CE plug-ins in DbHandlers
    /// (Server.Tests.csproj). Client.Tests compiles this file too.
    /// </summary>
    public sealed class ServerFixture : TestDatabases, IDisposable
    {
        public static readonly string Address = ConfigurationManager.AppSettings["Coolendar2Address_Http"];
        public static readonly string DataPath = ConfigurationManager.AppSettings["Coolendar2Data_Path"];
        public const int Admin = 1, Alice = 2, Bob = 3, Carol = 4;
        public const int Company = 10, Sales = 11, Dev = 12, Manager = 1, Staff = 2;
        public static readonly DateTime AliceBirthday = new DateTime(1990, 6, 15);

        private ServiceHost coreHost;
        private ServiceHost fileStorageHost;

        public ServerFixture()
        {
            ExecuteCommunity("INSERT INTO CD_Server (CryptType) VALUES (0)");
            foreach (var group in new object[][] { new object[] { Company, -1, "Company", 0 }, new object[] { Sales, Company, "Sales", 1 }, new object[] { Dev, Company, "Dev", 2 } })
                ExecuteCommunity("INSERT INTO CD_Group (K_GroupID, K_GroupID_P, GroupName, Position) VALUES (@p0, @p1, @p2, @p3)", group);
            ExecuteCommunity("INSERT INTO CD_Rank (K_RankID, RankName) VALUES (@p0, @p1)", Manager, "Manager");
            ExecuteCommunity("INSERT INTO CD_Rank (K_RankID, RankName) VALUES (@p0, @p1)", Staff, "Staff");
            foreach (var member in new object[][] { new object[] { Admin, "admin", "Admin", true, DBNull.Value }, new object[] { Alice, "alice", "Alice", false, AliceBirthday }, new object[] { Bob, "bob", "Bob", false, DBNull.Value }, new object[] { Carol, "carol", "Carol", false, DBNull.Value } })
                ExecuteCommunity("INSERT INTO CD_Member (K_MemberID, MemberID, MemberName, Passwd, bAdmin, BirthDay) VALUES (@p0, @p1, @p2, 'pw', @p3, @p4)", member);
            foreach (var relation in new[] { new[] { Company, Manager, Admin }, new[] { Sales, Manager, Alice }, new[] { Dev, Staff, Bob } })
                ExecuteCommunity("INSERT INTO CD_Relation (K_GroupID, K_RankID, K_MemberID) VALUES (@p0, @p1, @p2)", relation[0], relation[1], relation[2]);
            OpenHosts();
        }

        /// <summary>
        /// Opens the hosts on a thread of their own, as the service's start does: Mono's ServiceHost.Open
        /// leaves an ambient transaction on the opening thread, which would swallow the tests' own
        /// writes to the community database.
        /// </summary>
        public void OpenHosts()
        {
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

        public void CloseHosts()
        {
            coreHost.Close();
            fileStorageHost.Close();
        }

        public void Dispose()
        {
            CloseHosts();
        }

        /// <summary>Switches the community to passwords stored hashed (CryptType 1, Base64 of SHA-256) or back to plain ones.</summary>
        public static void SetCryptType(int cryptType)
        {
            ExecuteCommunity("UPDATE CD_Server SET CryptType = @p0", cryptType);
            ExecuteCommunity("UPDATE CD_Member SET Passwd = @p0", cryptType == 1 ? Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("pw"))) : "pw");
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
