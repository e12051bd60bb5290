using System;
using System.IO;
using Microsoft.Win32;
using Weldefen.Coolendar2InstallerApi.Configuration;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The readers the installer, uninstaller, updater and service use, over Mono's file registry
    /// in a folder of this run (MONO_REGISTRY_PATH) and a service exe config written here. No
    /// licence value is ever written.
    /// </summary>
    public class ConfigurationReaderTests : IDisposable
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "Installer.Tests");

        static ConfigurationReaderTests()
        {
            // Each run starts from an empty folder and leaves only its own behind.
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            Directory.CreateDirectory(Root);
            // Mono reads the variable when the registry is first used.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        }

        public ConfigurationReaderTests()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Melmemex", false);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Melmemex", false);
        }

        private static void SetValues(string keyPath, params string[] namesAndValues)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(keyPath))
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    key.SetValue(namesAndValues[i], namesAndValues[i + 1]);
        }

        /// <summary>
        /// Installs a service exe and its config where Load finds them (it joins the registry path
        /// and the exe name with a backslash, which MONO_IOMAP=all maps).
        /// </summary>
        private static string InstallServer(string version, string config)
        {
            var installPath = Path.Combine(Root, "Server" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(installPath);
            var exePath = Path.Combine(installPath, Coolendar2ServerForCoolMessengerInfo.ServiceFileName);
            File.WriteAllText(exePath, "");
            if (config != null) File.WriteAllText(exePath + ".config", config);
            SetValues(Coolendar2ServerForCoolMessengerInfo.RegistryKeyPath, "Version", version, "Path", installPath);
            return installPath;
        }

        [Fact]
        public void LoadReadsTheInstalledServerFromTheRegistryAndItsExeConfig()
        {
            var dataPath = Path.Combine(Root, "Data");
            var installPath = InstallServer("2.0.6",
                "<configuration><appSettings>" +
                "<add key=\"coolendar2data_path\" value=\"" + dataPath + "\" />" +
                "<add key=\"Coolendar2Address_Http\" value=\"http://127.0.0.1:22910/coolendar2\" />" +
                "</appSettings><connectionStrings>" +
                "<add name=\"COOLENDAR2COMMUNITYDB\" connectionString=\"Data Source=Cool.sdf;Max Database Size=4000\" providerName=\"System.Data.SqlServerCe\" />" +
                "<add name=\"Coolendar2CoolendarDb\" connectionString=\"Data Source=127.0.0.1;Initial Catalog=Coolendar\" providerName=\"System.Data.SqlClient\" />" +
                "</connectionStrings></configuration>");

            var info = Coolendar2ServerForCoolMessengerInfo.Load();

            Assert.Equal(new Version(2, 0, 6), info.Version);
            Assert.Equal(installPath, info.Path);
            Assert.Equal(2, info.AppSettings.Count);
            // Names are matched without regard to case.
            Assert.Equal(dataPath, info.GetDataFolderPath());
            var community = info.GetCommunityDbConnectionString();
            Assert.Equal("Data Source=Cool.sdf;Max Database Size=4000", community.Value);
            Assert.True(community.IsSqlCe);
            Assert.False(community.IsSqlServer);
            var coolendar = info.GetCoolendarDbConnectionString();
            Assert.True(coolendar.IsSqlServer);
        }

        [Fact]
        public void LoadFindsWhatTheUninstallerAndAnUpgradeNeedInTheServiceConfig()
        {
            // The service's own config (006 App.config, in the form the installer writes): the
            // names the service reads are the ones the data-folder deletion and an upgrade look up.
            InstallServer("2.0.7", File.ReadAllText(Path.Combine(
                Path.GetDirectoryName(typeof(ConfigurationReaderTests).Assembly.Location), "ServiceApp.config")));

            var info = Coolendar2ServerForCoolMessengerInfo.Load();

            Assert.Equal("data", info.GetDataFolderPath());
            Assert.True(info.GetCommunityDbConnectionString().IsSqlCe);
            Assert.True(info.GetCoolendarDbConnectionString().IsSqlCe);
        }

        [Fact]
        public void LoadWithoutSettingsGivesNoDataFolderAndNoConnectionStrings()
        {
            InstallServer("2.0.7", "<configuration />");

            var info = Coolendar2ServerForCoolMessengerInfo.Load();

            Assert.Null(info.GetDataFolderPath());
            Assert.Null(info.GetCommunityDbConnectionString());
            Assert.Null(info.GetCoolendarDbConnectionString());
        }

        [Fact]
        public void LoadReturnsNullWhenTheServerIsNotInstalled()
        {
            Assert.Null(Coolendar2ServerForCoolMessengerInfo.Load());

            // A key with both values blank also counts as not installed.
            SetValues(Coolendar2ServerForCoolMessengerInfo.RegistryKeyPath, "Version", " ", "Path", "");
            Assert.Null(Coolendar2ServerForCoolMessengerInfo.Load());
        }

        [Fact]
        public void LoadRejectsAHalfFilledRegistryKey()
        {
            SetValues(Coolendar2ServerForCoolMessengerInfo.RegistryKeyPath, "Path", Root);
            var noVersion = Assert.Throws<InvalidOperationException>(() => Coolendar2ServerForCoolMessengerInfo.Load());
            Assert.Contains("version", noVersion.Message);

            SetValues(Coolendar2ServerForCoolMessengerInfo.RegistryKeyPath, "Version", "2.0.6", "Path", "");
            var noPath = Assert.Throws<InvalidOperationException>(() => Coolendar2ServerForCoolMessengerInfo.Load());
            Assert.Contains("path", noPath.Message);
        }

        [Fact]
        public void LoadRejectsAnInstallationWithoutTheServiceExe()
        {
            var missingPath = Path.Combine(Root, "Missing");
            SetValues(Coolendar2ServerForCoolMessengerInfo.RegistryKeyPath, "Version", "2.0.6", "Path", missingPath);

            var exception = Assert.Throws<InvalidOperationException>(() => Coolendar2ServerForCoolMessengerInfo.Load());
            Assert.Contains(missingPath + @"\" + Coolendar2ServerForCoolMessengerInfo.ServiceFileName, exception.Message);
        }

        [Fact]
        public void CoolServerLoadReturnsNullUnlessBothItsKeysAreThere()
        {
            Assert.Null(CoolServerInfo.Load());

            // The services key alone, without the DataBase key, is not an installation.
            SetValues(@"Software\Melmemex\Services", "Version", "5.9.2", "Path", Root);
            Assert.Null(CoolServerInfo.Load());
        }

        [Fact]
        public void CoolServerLoadRejectsBlankValues()
        {
            SetValues(@"Software\Melmemex\Services", "Path", Root);
            Assert.Throws<InvalidOperationException>(() => CoolServerInfo.Load());

            SetValues(@"Software\Melmemex\Services", "Version", "5.9.2");
            SetValues(@"Software\Melmemex\Services\DataBase", "ConnectionString", " ", "SetDBType", "SQLCE");
            var noConnectionString = Assert.Throws<InvalidOperationException>(() => CoolServerInfo.Load());
            Assert.Contains("connection string", noConnectionString.Message);
        }
    }
}
