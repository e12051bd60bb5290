/*
 * Shared base for the server editions. It holds constants for default folders, configuration names
 * and SQL CE connection strings, plus helpers that the subclasses combine in their Load methods.
 * LoadFromRegistry yields version and path from a key under HKEY_LOCAL_MACHINE, and
 * LoadFromExeConfig copies the appSettings and connectionStrings of the service executable's
 * configuration into lists. The constructor stores those results, and the instance lookups then
 * search the lists by name, ignoring case. The static path helpers build the data layout from a
 * data folder path: a file database folder that holds the SQL CE file, and an uploaded files
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Weldefen.Coolendar2InstallerApi.Properties;
using Microsoft.Win32;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    public abstract class Coolendar2ServerInfoBase : ProductInfo
    {
        /// <summary>
        /// All four arguments are required, and the lists are stored as passed rather than copied.
        /// </summary>
        protected Coolendar2ServerInfoBase(
            Version version, string path, IList<AppSetting> appSettings, IList<ConnectionString> connectionStrings)
        {
            if (null == version) throw new ArgumentNullException("version");
            if (null == path) throw new ArgumentNullException("path");
            if (null == appSettings) throw new ArgumentNullException("appSettings");
            if (null == connectionStrings) throw new ArgumentNullException("connectionStrings");

            Version = version;
            Path = path;
            AppSettings = appSettings;
            ConnectionStrings = connectionStrings;
        }

        public Version Version { get; private set; }
        public string Path { get; private set; }
        public IList<AppSetting> AppSettings { get; private set; }
        public IList<ConnectionString> ConnectionStrings { get; private set; }

        #region Paths

        public const string DefaultInstallationBackupFolderBasePath =
            @"C:\Melmemex Installation Backup";

        public const string DefaultDataFolderBasePath =
            @"C:\Melmemex Coolendar 2 Data";

        public const string FileDatabaseFolderName = "File Database";
        public const string UploadedFilesFolderName = "Uploaded Files";

        #endregion

        #region Configuration

        public const string DataFolderPathAppSettingName = "Coolendar2Data_Path";
        public const string HttpAddressAppSettingName = "Coolendar2Address_Http";
        public const string HttpsAddressAppSettingName = "Coolendar2Address_Https";
        public const string AppSettingsDotConfig = "AppSettings.config";

        public const string ConnectionStringsDotConfig = "ConnectionStrings.config";

        public const string CommunityDbConnectionStringName = "Coolendar2CommunityDb";
        public const string CommunityDbSqlCeConnectionStringFormat = "Data Source={0};Max Database Size=4000";

        public const string CoolendarDbConnectionStringName = "Coolendar2CoolendarDb";
        public const string CoolendarDbSqlCeConnectionStringFormat = "Data Source={0};Max Database Size=4000;" +
                                                                     "enlist=true";
        public const string CoolendarDbSqlCeFileName = "Coolendar2CoolendarDb.sdf";
        public const string CoolendarDbBackupFileName = "Coolendar2CoolendarDbBackup.gz";

        #endregion

        /// <summary>
        /// The folder name is 14 digits of local time, a dot, then 32 uppercase hex digits, so
        /// names sort by time and two calls within the same second still differ.
        /// </summary>
        protected static string CreateTimeBasedInstallationBackupPath(
            string defaultInstallationBackupPath)
        {
            if (null == defaultInstallationBackupPath)
                throw new ArgumentNullException("defaultInstallationBackupPath");

            return System.IO.Path.Combine(
                defaultInstallationBackupPath,
                DateTime.Now.ToString("yyyyMMddHHmmss.") + Guid.NewGuid().ToString("N").ToUpper());
        }

        public static string GetFileDatabaseFolderPath(string dataFolderPath)
        {
            if (null == dataFolderPath) throw new ArgumentNullException("dataFolderPath");
            return System.IO.Path.Combine(dataFolderPath, FileDatabaseFolderName);
        }

        /// <summary>
        /// The null check comes from GetFileDatabaseFolderPath; the result is &lt;data&gt;\File
        /// Database\ followed by the SQL CE file name.
        /// </summary>
        public static string GetCoolendarDbSqlCeFilePath(string dataFolderPath)
        {
            return System.IO.Path.Combine(
                GetFileDatabaseFolderPath(dataFolderPath), CoolendarDbSqlCeFileName);
        }

        public static string GetUploadedFilesFolderPath(string dataFolderPath)
        {
            if (null == dataFolderPath) throw new ArgumentNullException("dataFolderPath");
            return System.IO.Path.Combine(dataFolderPath, UploadedFilesFolderName);
        }

        public string GetDataFolderPath()
        {
            // The first entry whose name matches, ignoring case, wins; the result is null when
            // nothing matches, so callers must handle a missing setting.
            var appSetting = AppSettings.FirstOrDefault(
                p => String.Compare(p.Name, DataFolderPathAppSettingName, true) == 0);
            if (null == appSetting) return null;

            return appSetting.Value;
        }

        public ConnectionString GetCommunityDbConnectionString()
        {
            // Follows the same rule as GetDataFolderPath: the first case-insensitive name match,
            // or null.
            return ConnectionStrings.FirstOrDefault(
                p => String.Compare(p.Name, CommunityDbConnectionStringName, true) == 0);
        }

        public ConnectionString GetCoolendarDbConnectionString()
        {
            return ConnectionStrings.FirstOrDefault(
                p => String.Compare(p.Name, CoolendarDbConnectionStringName, true) == 0);
        }

        /// <summary>
        /// For example, a data folder D:\Data gives Data Source=D:\Data\File Database\ plus the
        /// .sdf name, followed by the size limit and the enlist option.
        /// </summary>
        public static string GetCoolendarDbSqlCeConnectionString(string dataFolderPath)
        {
            return String.Format(
                CoolendarDbSqlCeConnectionStringFormat,
                GetCoolendarDbSqlCeFilePath(dataFolderPath));
        }

        #region Firewall

        public static string GetFirewallOpenPortName(int port, string productName)
        {
            if (null == productName) throw new ArgumentNullException("productName");
            // For example, port 8080 with product name X gives "Port 8080 - X".
            return String.Format("Port {0} - {1}", port, productName);
        }

        #endregion

        #region Registry

        public static string GetRegistryKeyPath(string shortProductName)
        {
            if (null == shortProductName) throw new ArgumentNullException("shortProductName");
            // Separators are not checked, so the result is the company subkey under Software plus
            // the name exactly as given.
            return ("Software\\Melmemex\\" + shortProductName);
        }

        protected static void LoadFromRegistry(
            string registryKeyPath, out Version version, out string path)
        {
            if (null == registryKeyPath) throw new ArgumentNullException("registryKeyPath");

            // Both outputs start as null, so every early return leaves a defined state for the
            // caller's not-installed test.
            version = null;
            path = null;

            using (var key = Registry.LocalMachine.OpenSubKey(registryKeyPath))
            {
                // A missing key leaves both outputs null.
                if (null == key) return;

                var versionStr = key.GetValue("Version") as string;
                path = key.GetValue("Path") as string;

                // If both values are blank, the method returns with version null and path possibly
                // blank, which callers treat as not installed. If only one is blank, it throws, so
                // callers get either a null version or two valid values.
                if (String.IsNullOrWhiteSpace(versionStr) && String.IsNullOrWhiteSpace(path)) return;
                if (String.IsNullOrWhiteSpace(versionStr))
                    throw new InvalidOperationException(Properties.Resources.S_Coolendar2ServerVersionRegistryValueIsNullOrWhitespace);
                if (String.IsNullOrWhiteSpace(path))
                    throw new InvalidOperationException(Properties.Resources.S_Coolendar2ServerPathRegistryValueIsNullOrWhitespace);

                // Version.Parse throws when the text is not a valid version.
                version = Version.Parse(versionStr);
            }
        }

        #endregion

        #region Configuration

        protected static void LoadFromExeConfig(string exeFilePath,
            out IList<AppSetting> appSettings, out IList<ConnectionString> connectionStrings)
        {
            if (null == exeFilePath) throw new ArgumentNullException("exeFilePath");
            // OpenExeConfiguration needs the executable itself to exist, and this check reports a
            // missing file as an InvalidOperationException with the path in the message.
            if (!File.Exists(exeFilePath))
                throw new InvalidOperationException(
                    String.Format(
                        Resources.S_TheCoolendar2ServerExeFileDoesNotExist, exeFilePath));

            appSettings = new List<AppSetting>();
            connectionStrings = new List<ConnectionString>();

            // Opens the configuration file that belongs to the executable, whose path is the
            // executable path with .config appended.
            var exeConfiguration = ConfigurationManager.OpenExeConfiguration(exeFilePath);

            foreach (KeyValueConfigurationElement item in exeConfiguration.AppSettings.Settings)
                appSettings.Add(new AppSetting(item.Key, item.Value));

            // The collection can also hold connection strings inherited from machine-level
            // configuration, so lookups go by name rather than by position.
            foreach (ConnectionStringSettings item in exeConfiguration.ConnectionStrings.ConnectionStrings)
                connectionStrings.Add(new ConnectionString(item.Name, item.ConnectionString, item.ProviderName));
        }

        #endregion
    }
}
