/*
 * Describes this server edition through its constants, default folders and registry key, and loads
 * its installed state. Load reads version and path through the base class's registry helper,
 * builds the service executable path, then reads appSettings and connectionStrings from that
 * executable's configuration file. It returns null when the registry key or both values are
 * absent. It throws when the registration is partial or the executable is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Weldefen.Coolendar2InstallerApi.Properties;
using Microsoft.Win32;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    public class Coolendar2ServerForCoolMessengerInfo : Coolendar2ServerInfoBase
    {
        private Coolendar2ServerForCoolMessengerInfo(
            Version version, string path,
            IList<AppSetting> appSettings, IList<ConnectionString> connectionStrings)
            : base(version, path, appSettings, connectionStrings)
        {
        }

        #region Product Info
        public const string ProductName = "Melmemex Coolendar 2 Server for CoolMessenger";
        public const string ShortProductName = "Coolendar 2 Server for CoolMessenger";

        /// <summary>
        /// Built once from the short product name via GetRegistryKeyPath, which places it under the
        /// same company subkey that the other loaders use.
        /// </summary>
        public static readonly string RegistryKeyPath =
            GetRegistryKeyPath(ShortProductName);

        public const string ServiceFileName = "Coolendar2WinServiceForCoolMessenger.exe";
        public const string ServiceName = "Coolendar2ServerForCoolMessenger";

        public const string EventLogSource = ServiceName;
        public const string EventLogLogName = ShortProductName;

        /// <summary>
        /// Fixed GUID that differs from the one in the other server edition class, so each edition
        /// has its own identifier for the port certificate binding.
        /// </summary>
        public static readonly Guid ApplicationIdForPortCertificateBinding =
            new Guid("8838C831-1BDE-4cfb-ABE2-5387EF3EDDB6");
        #endregion

        #region Certificate

        public const string SelfSignedCertificateDistinguishedName = "CN=MelmemexCoolendar2ServerforCoolMessenger";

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

        /// <summary>
        /// Each call yields a new folder name under this edition's backup folder, made from the
        /// local time and a fresh GUID.
        /// </summary>
        public static string CreateTimeBasedInstallationBackupPath()
        {
            return CreateTimeBasedInstallationBackupPath(DefaultInstallationBackupFolderPath);
        }

        #endregion

        #region Info

        public static Coolendar2ServerForCoolMessengerInfo Load()
        {
            Version version;
            string path;
            LoadFromRegistry(RegistryKeyPath, out version, out path);

            // Not installed?
            if (null == version && String.IsNullOrWhiteSpace(path)) return null;

            // A separator is added only when it is missing, so D:\Svc and D:\Svc\ both lead to the
            // same executable path.
            var exeFilePath = path.EndsWith("\\") ?
                path + ServiceFileName :
                path + @"\" + ServiceFileName;

            IList<AppSetting> appSettings;
            IList<ConnectionString> connectionStrings;
            LoadFromExeConfig(exeFilePath, out appSettings, out connectionStrings);

            return new Coolendar2ServerForCoolMessengerInfo(
                version, path, appSettings, connectionStrings);
        }

        #endregion
    }
}
