/*
 * Describes the standalone server edition and loads its installed state. Load gets version and
 * path from this edition's registry key through the base helper, builds the service executable
 * path, and reads that executable's appSettings and connectionStrings. It returns null when
 * nothing is registered and throws when the registration is partial or the executable is missing.
 * The constants parallel those of the other server edition, with different values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Weldefen.Coolendar2InstallerApi.Properties;
using Microsoft.Win32;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    public class Coolendar2ServerInfo : Coolendar2ServerInfoBase
    {
        private Coolendar2ServerInfo(
            Version version, string path,
            IList<AppSetting> appSettings, IList<ConnectionString> connectionStrings)
            : base(version, path, appSettings, connectionStrings)
        {
        }

        #region Product Info

        public const string ProductName = "Melmemex Coolendar 2 Server";
        public const string ShortProductName = "Coolendar 2 Server";

        /// <summary>
        /// Evaluated at type initialization from ShortProductName, giving the company subkey under
        /// Software followed by this edition's short name.
        /// </summary>
        public static readonly string RegistryKeyPath =
            GetRegistryKeyPath(ShortProductName);

        public const string ServiceFileName = "Coolendar2WinService.exe";
        public const string ServiceName = "Coolendar2Server";

        public const string EventLogSource = ServiceName;
        public const string EventLogLogName = ShortProductName;

        public static readonly Guid ApplicationIdForPortCertificateBinding =
            new Guid("94B5BCC1-F938-4747-8C0C-1943D6B0B47F");
        #endregion

        #region Certificate

        public const string SelfSignedCertificateDistinguishedName = "CN=MelmemexCoolendar2Server";

        #endregion

        #region Paths

        public static readonly string DefaultInstallationBackupFolderPath = System.IO.Path.Combine(
            DefaultInstallationBackupFolderBasePath, ShortProductName);

        public static readonly string DefaultInstallationFolderPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            CompanyName, ShortProductName);

        public static readonly string DefaultDataFolderPath = System.IO.Path.Combine(
            DefaultDataFolderBasePath, ShortProductName);

        #endregion

        #region Installation Backup

        public static string CreateTimeBasedInstallationBackupPath()
        {
            return CreateTimeBasedInstallationBackupPath(DefaultInstallationBackupFolderPath);
        }

        #endregion

        #region Info

        public static Coolendar2ServerInfo Load()
        {
            Version version;
            string path;
            LoadFromRegistry(RegistryKeyPath, out version, out path);

            // Not installed?
            if (null == version && String.IsNullOrWhiteSpace(path)) return null;

            // LoadFromRegistry has already made sure the path is not blank here. The separator is
            // appended only when it is absent, so D:\Srv and D:\Srv\ give the same file.
            var exeFilePath = path.EndsWith("\\") ?
                path + ServiceFileName :
                path + @"\" + ServiceFileName;

            IList<AppSetting> appSettings;
            IList<ConnectionString> connectionStrings;
            // Throws InvalidOperationException if the service executable is not on disk, so a
            // registered but incomplete installation fails here instead of returning null.
            LoadFromExeConfig(exeFilePath, out appSettings, out connectionStrings);

            return new Coolendar2ServerInfo(version, path, appSettings, connectionStrings);
        }

        #endregion
    }
}
