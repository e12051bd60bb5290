/*
 * Reads an installed server product's settings from the 32-bit view of HKEY_LOCAL_MACHINE into a
 * read-only object. Load reads version, install path and two license flags from a services key,
 * then the connection string and database type from its database subkey, and passes them all to
 * the private constructor. The constructor classifies the connection string with the
 * ConnectionString helpers, so the SQL Server and SQL CE flags are fixed at creation. Load returns
 * null when the product looks absent and throws when it is only partly registered.
 */
using System;
using Microsoft.Win32;
using System.Data.OleDb;
using Weldefen.Coolendar2InstallerApi.Properties;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    public class CoolServerInfo
    {
        private CoolServerInfo(Version version, string path,
            string connectionString, string dbType,
            bool isLicensed, bool isCoolendar2Licensed)
        {
            if (null == version) throw new ArgumentNullException("version");
            if (null == path) throw new ArgumentNullException("path");
            if (null == connectionString) throw new ArgumentNullException("connectionString");
            if (null == dbType) throw new ArgumentNullException("dbType");

            Version = version;
            Path = path;
            ConnectionString = connectionString;

            // Both flags can be false. SQL Server means an OLE DB provider of SQLOLEDB or one
            // starting with SQLNCLI; SQL CE means exactly the CE 4.0 OLE DB provider. Both tests
            // ignore case.
            IsUsingSqlServer = Configuration.ConnectionString
                .IsSqlServerOleDbConnectionString(ConnectionString);
            IsUsingSqlCe = Configuration.ConnectionString
                .IsSqlCe4OleDbConnectionString(ConnectionString);

            DbType = dbType;
            IsLicensed = isLicensed;
            IsCoolendar2Licensed = isCoolendar2Licensed;
        }

        public Version Version { get; private set; }
        public string Path { get; private set; }
        public string ConnectionString { get; private set; }
        public bool IsUsingSqlServer { get; private set; }
        public bool IsUsingSqlCe { get; private set; }
        public string DbType { get; private set; }
        public bool IsLicensed { get; private set; }
        public bool IsCoolendar2Licensed { get; private set; }

        public static CoolServerInfo Load()
        {
            // Registry32 pins the 32-bit view, so a 64-bit process reads the same keys as a 32-bit
            // one.
            using (var localmachine =
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                Version version;
                string path;
                bool isLicensed = false;
                bool isCoolendar2Licensed = false;

                using (var services = localmachine.OpenSubKey(@"Software\Melmemex\Services"))
                {
                    if (null == services) return null;

                    var versionRegValue = services.GetValue("Version") as string;
                    path = services.GetValue("Path") as string;

                    // If both values are blank the product counts as not installed and null is
                    // returned; if exactly one is blank the registration is broken and an
                    // exception is thrown.
                    if (String.IsNullOrWhiteSpace(versionRegValue) && String.IsNullOrWhiteSpace(path)) return null;
                    if (String.IsNullOrWhiteSpace(versionRegValue))
                        throw new InvalidOperationException(Properties.Resources.S_CoolServerVersionRegistryValueIsNullOrWhitespace);
                    if (String.IsNullOrWhiteSpace(path))
                        throw new InvalidOperationException(Properties.Resources.S_CoolServerPathRegistryValueIsNullOrWhitespace);

                    // Version.Parse throws on text that is not two to four dot-separated numbers.
                    version = Version.Parse(versionRegValue);

                    var isLicensedRegValue = services.GetValue("IsCoolMessengerLicensed");
                    var isCoolendar2LicensedRegValue = services.GetValue("IsCoolendar2Licensed");

                    // A flag counts only when its value, as trimmed text, is exactly "1", so a
                    // DWORD 1 or the string "1" both qualify; a missing value means false.
                    isLicensed = null != isLicensedRegValue &&
                        isLicensedRegValue.ToString().Trim() == "1";
                    // The second license flag is forced false unless the first one is set.
                    isCoolendar2Licensed = isLicensed && null != isCoolendar2LicensedRegValue &&
                        isCoolendar2LicensedRegValue.ToString().Trim() == "1";
                }

                using (var database = localmachine.OpenSubKey(@"Software\Melmemex\Services\DataBase"))
                {
                    // A missing database subkey returns null even though the services key was
                    // valid.
                    if (null == database) return null;

                    var connectionString = database.GetValue("ConnectionString") as string;
                    var dbType = database.GetValue("SetDBType") as string;

                    if (String.IsNullOrWhiteSpace(connectionString))
                        throw new InvalidOperationException(Properties.Resources.S_CoolServerConnectionStringRegistryValueIsNullOrWhitespace);
                    if (String.IsNullOrWhiteSpace(dbType))
                        throw new InvalidOperationException(Properties.Resources.S_CoolServerDbTypeRegistryValueIsNullOrWhitespace);

                    // Trim and then Trim('\0') remove surrounding whitespace and the trailing null
                    // characters that registry strings can carry; for example, "abc\0" becomes
                    // "abc".
                    return new CoolServerInfo(version, path,
                        connectionString.Trim().Trim('\0'), dbType.Trim().Trim('\0'),
                        isLicensed, isCoolendar2Licensed);
                }
            }
        }
    }
}
