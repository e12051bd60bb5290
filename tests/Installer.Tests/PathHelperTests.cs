using System.IO;
using Weldefen.Coolendar2InstallerApi.Configuration;
using Weldefen.CoolendarMigrationApi.Data;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The data folder layout and connection string the installer writes for a SQL CE Coolendar
    /// database, and the names it gives firewall ports and backups.
    /// </summary>
    public class PathHelperTests
    {
        [Fact]
        public void SqlCeConnectionStringPointsIntoTheFileDatabaseFolder()
        {
            var dataPath = Path.Combine(Path.GetTempPath(), "Coolendar Data");

            var connectionString = Coolendar2ServerInfoBase.GetCoolendarDbSqlCeConnectionString(dataPath);

            var file = Path.Combine(dataPath, "File Database", "Coolendar2CoolendarDb.sdf");
            Assert.Equal(file, Coolendar2ServerInfoBase.GetCoolendarDbSqlCeFilePath(dataPath));
            Assert.Equal("Data Source=" + file + ";Max Database Size=4000;enlist=true", connectionString);
            // The migration API creates or upgrades the database at that file: the one the upgrade
            // moves a 2.0.6 database to.
            Assert.Equal(file, SupportedDbms.SqlCe.GetFileDbFilePath(connectionString));
            Assert.Equal(Path.Combine(dataPath, "Uploaded Files"), Coolendar2ServerInfoBase.GetUploadedFilesFolderPath(dataPath));
        }

        [Fact]
        public void FirewallPortAndRegistryNamesFollowTheProduct()
        {
            Assert.Equal("Port 22910 - Melmemex Coolendar 2 Server for CoolMessenger",
                Coolendar2ServerInfoBase.GetFirewallOpenPortName(22910, Coolendar2ServerForCoolMessengerInfo.ProductName));
            Assert.Equal(@"Software\Melmemex\Coolendar 2 Server for CoolMessenger", Coolendar2ServerForCoolMessengerInfo.RegistryKeyPath);
        }

        [Fact]
        public void EachInstallationBackupGetsItsOwnFolder()
        {
            var first = Coolendar2ServerForCoolMessengerInfo.CreateTimeBasedInstallationBackupPath();
            var second = Coolendar2ServerForCoolMessengerInfo.CreateTimeBasedInstallationBackupPath();

            Assert.NotEqual(first, second);
            Assert.StartsWith(Coolendar2ServerForCoolMessengerInfo.DefaultInstallationBackupFolderPath, first);
            Assert.Matches(@"[\\/]\d{14}\.[0-9A-F]{32}$", first);
        }
    }
}
