/*
 * Runs a server install or upgrade on a thread-pool thread and reports its progress, cancellation
 * and outcome to a WPF view. StartAsync checks its arguments, marks the view model started and
 * queues Install. Install calls the step methods in a fixed order: connection strings and a backup
 * folder, stopping the existing service, SQL Server Compact, a certificate, the data folder and
 * database, the MSI and the service configuration, then port binding, firewall, NGen and service
 * start. Progress text and the final state go back through BeginInvoke, and exactly one of
 * Canceled, Error or Completed is raised at the end. Cancel sets a shared ManualResetEvent that is
 * only checked during preparation.
 */
using System;
using System.EnterpriseServices.Internal;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi;
using Weldefen.Coolendar2InstallerApi.Configuration;
using Weldefen.Coolendar2InstallerApi.SourceLibrary;
using Weldefen.Coolendar2InstallerApi.ViewModels;
using Weldefen.Coolendar2ServerForCoolMessenger.Installer.Properties;
using Weldefen.CoolendarMigrationApi.Data;
using Weldefen.CoolendarMigrationApi.DataContracts;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    public class InstallationViewModel : DispatcherViewModel
    {
        /// <summary>
        /// Manual-reset, so once Cancel sets it, it stays signaled until Reset is called.
        /// StartAsync resets it before each run, and SetProgressTextNWaitCancel resets it when the
        /// user declines to cancel.
        /// </summary>
        private ManualResetEvent cancelRequestedEvent = new ManualResetEvent(false);

        private bool isStarted;
        private string progressText;
        private DelegateCommand cancelCommand;
        /// <summary>
        /// True from StartAsync until PrepareInstallation has returned. It gates CanCancel, so the
        /// cancel command is refused once the steps that change the machine have begun.
        /// </summary>
        private bool isInCancelableInstallation;

        public InstallationViewModel(
            Dispatcher dispatcher) : base(dispatcher)
        {
        }

        /// <summary>
        /// Set to true by StartAsync and back to false only in the completion callback that the
        /// worker posts. A second StartAsync call in between throws, and CanCancel needs this to be
        /// true.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return this.isStarted;
            }
            set
            {
                this.SetProperty(ref this.isStarted, value, "IsStarted");
            }
        }

        /// <summary>
        /// The worker never sets this directly. It posts each step's text through BeginInvoke at
        /// Loaded priority so the setter runs on the dispatcher thread.
        /// </summary>
        public string ProgressText
        {
            get
            {
                return this.progressText;
            }
            set
            {
                this.SetProperty(ref this.progressText, value, "ProgressText");
            }
        }

        /// <summary>
        /// Built on first access and then reused, pairing Cancel with CanCancel.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if(this.cancelCommand == null)
                {
                    this.cancelCommand = new DelegateCommand(this.Cancel, this.CanCancel);
                }

                return this.cancelCommand;
            }
        }

        /// <summary>
        /// Copies a folder tree recursively and overwrites files that already exist. The source is
        /// left in place. For example, copying C:\A holding x.txt and sub\y.txt into D:\B creates
        /// D:\B\x.txt and D:\B\sub\y.txt, making D:\B and D:\B\sub as needed.
        /// </summary>
        private static void CopyFolder(
            string sourceFolderPath,
            string targetFolderPath)
        {
            if(sourceFolderPath == null)
            {
                throw new ArgumentNullException("sourceFolderPath");
            }

            if(targetFolderPath == null)
            {
                throw new ArgumentNullException("targetFolderPath");
            }

            // Creating the target first lets File.Copy write into it. It does nothing if the
            // folder already exists.
            Directory.CreateDirectory(targetFolderPath);

            foreach(string filePath in Directory.GetFiles(sourceFolderPath))
            {
                File.Copy(filePath,
                    Path.Combine(
                        targetFolderPath,
                        Path.GetFileName(filePath)),
                    true);
            }

            foreach(string subDirPath in Directory.GetDirectories(sourceFolderPath))
            {
                CopyFolder(
                    subDirPath,
                    Path.Combine(
                        targetFolderPath,
                        Path.GetFileName(subDirPath)));
            }
        }

        private static string RemoveLastCoreDotSvc(
            string url)
        {
            if(url == null)
            {
                throw new ArgumentNullException("url");
            }

            int startIndex = url.LastIndexOf(
                "/Core.svc",
                StringComparison.OrdinalIgnoreCase);
            if(startIndex != -1)
            {
                url = url.Remove(startIndex);
            }

            return url;
        }

        /// <summary>
        /// Shows the text, then waits up to one second for a cancel request. If a request arrives
        /// and the user answers Yes, it throws CanceledByUserException, which StartAsync's work
        /// item turns into the Canceled event. If the user answers No, the event is reset so the
        /// next wait does not fire again at once.
        /// </summary>
        private void SetProgressTextNWaitCancel(
            string progressText)
        {
            this.BeginInvoke(
                new Action(() =>
                {
                    this.ProgressText = progressText;
                }),
                DispatcherPriority.Loaded);

            if(this.cancelRequestedEvent.WaitOne(1000))
            {
                if(UIHelper.AskYesNo(Resources.S_CancelInstallationQ) ==
                    MessageBoxResult.Yes)
                {
                    throw new CanceledByUserException();
                }
                else
                {
                    this.cancelRequestedEvent.Reset();
                }
            }
        }

        /// <summary>
        /// Shows the text and pauses half a second so each step stays visible. Unlike
        /// SetProgressTextNWaitCancel it never looks at the cancel event.
        /// </summary>
        private void SetProgressTextNSleep(
            string progressText)
        {
            this.BeginInvoke(
                new Action(() =>
                {
                    this.ProgressText = progressText;
                }),
                DispatcherPriority.Loaded);
            Thread.Sleep(500);
        }

        /// <summary>
        /// Fixes both connection strings and creates a time-based backup folder before anything on
        /// the machine changes. It is the only step that can be cancelled. There are three cases:
        /// an upgrade reuses the installed server's strings; a fresh install on SQL Server uses the
        /// user's string for both databases; a fresh install on SQL Server Compact derives both
        /// from the existing server and the data folder. Any other database kind throws.
        /// </summary>
        private InstallContext PrepareInstallation(
            string dataFolderPath,
            CoolServerInfo installedCoolServerInfo,
            Coolendar2ServerForCoolMessengerInfo installedServerInfo = null,
            string userInputConnectionString = null)
        {
            this.SetProgressTextNWaitCancel(
                Resources.S_Preparing);

            // The folder is created here so that InitializeDatabase and InstallServer can copy
            // files into it. Install's finally block tries to remove it afterwards.
            string backupFolderPath = Coolendar2ServerForCoolMessengerInfo.CreateTimeBasedInstallationBackupPath();
            Directory.CreateDirectory(backupFolderPath);

            ConnectionString communityDbConnectionString = null;
            ConnectionString coolendarDbConnectionString = null;

            if(installedServerInfo != null)
            {
                communityDbConnectionString = installedServerInfo.GetCommunityDbConnectionString();
                if(communityDbConnectionString == null)
                {
                    throw new InvalidOperationException(
                        Resources.InstallationViewModel_S_NoCommunityDbConnectionString);
                }

                coolendarDbConnectionString = installedServerInfo.GetCoolendarDbConnectionString();
                if(coolendarDbConnectionString == null)
                {
                    throw new InvalidOperationException(
                        Resources.InstallationViewModel_S_NoCoolendarDbConnectionString);
                }
                // A file-based database is moved into the new data folder, so only its data source
                // is rebuilt. The name and provider stay the same, and this matches the file path
                // that InitializeDatabase migrates to.
                if(coolendarDbConnectionString.IsSqlCe)
                {
                    coolendarDbConnectionString = new ConnectionString(
                        coolendarDbConnectionString.Name,
                        Coolendar2ServerForCoolMessengerInfo.GetCoolendarDbSqlCeConnectionString(
                            dataFolderPath),
                        coolendarDbConnectionString.ProviderName);
                }
            }
            else if(installedCoolServerInfo.IsUsingSqlServer)
            {
                // A fresh install on SQL Server has no string of its own to fall back on, so it
                // needs the string the user entered.
                if(userInputConnectionString == null)
                {
                    throw new InvalidOperationException(
                        Resources.InstallationViewModel_S_NoUserInputConnectionString);
                }

                // The community and second database share the user's string. Only the
                // configuration names differ.
                communityDbConnectionString = new ConnectionString(
                    "Coolendar2CommunityDb",
                    userInputConnectionString,
                    "System.Data.SqlClient");

                coolendarDbConnectionString =
                    new ConnectionString(
                        "Coolendar2CoolendarDb",
                        userInputConnectionString,
                        "System.Data.SqlClient");
            }
            else if(installedCoolServerInfo.IsUsingSqlCe)
            {
                // The community database points at the existing server's SQL Server Compact file.
                // Its data source is taken from that server's OLE DB string and wrapped in a
                // provider string with a 4000 MB size limit.
                communityDbConnectionString = new ConnectionString(
                    "Coolendar2CommunityDb",
                    string.Format(
                        "Data Source={0};Max Database Size=4000",
                        ConnectionString.GetDataSourceFromSqlCeOleDbConnectionString(
                            installedCoolServerInfo.ConnectionString)),
                    "System.Data.SqlServerCe");

                coolendarDbConnectionString = new ConnectionString(
                    "Coolendar2CoolendarDb",
                    Coolendar2ServerForCoolMessengerInfo.GetCoolendarDbSqlCeConnectionString(
                        dataFolderPath),
                    "System.Data.SqlServerCe");
            }
            else
            {
                throw new InvalidOperationException(
                    Resources.InstallationViewModel_S_CoolServerUseUnknownDatabase);
            }

            return new InstallContext(
                communityDbConnectionString,
                coolendarDbConnectionString,
                backupFolderPath);
        }

        /// <summary>
        /// Called only for upgrades, so the service's files can be replaced. A service that is
        /// already stopped is not asked to stop again. The wait still runs, and if the service has
        /// not stopped within ten minutes its exception aborts the install.
        /// </summary>
        private void StopServer()
        {
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_StoppingCoolendar2Server);

            ServiceController serverService = new ServiceController(
                "Coolendar2ServerForCoolMessenger");
            if(serverService.Status == ServiceControllerStatus.Running)
            {
                serverService.Stop();
            }
            serverService.WaitForStatus(
                ServiceControllerStatus.Stopped,
                TimeSpan.FromMinutes(10));
        }

        /// <summary>
        /// Installs the SQL Server Compact runtime and registers its assemblies in the GAC. The
        /// installer is looked up in a SQLCE folder relative to the current directory, choosing x64
        /// or x86 by OS bitness. A missing file or a nonzero exit code throws and ends the install.
        /// </summary>
        private void InstallSqlCe()
        {
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_InstallingSqlServerCompact4);

            string installerPath =
                Path.Combine(
                    "SQLCE",
                    Environment.Is64BitOperatingSystem ? "SSCERuntime_x64-ENU.exe" : "SSCERuntime_x86-ENU.exe");
            if(!File.Exists(installerPath))
            {
                throw new InvalidOperationException(string.Format(
                    Resources.S_TheSqlCe4InstallerDoesNotExist,
                    installerPath));
            }

            int exitCode = Helper.RunProcess(installerPath,
                "/i /passive");
            if(exitCode != 0)
            {
                throw new InvalidOperationException(
                    string.Format(
                        Resources.S_FailedToInstallSqlCe4WithTheErrorCode,
                        exitCode));
            }

            string assemblyPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "Microsoft SQL Server Compact Edition",
                "v4.0",
                "Desktop");

            // Publish.GacInstall comes from System.EnterpriseServices.Internal. It registers the
            // provider assembly and its Entity Framework assembly taken from the runtime's Desktop
            // folder.
            Publish publish = new Publish();
            publish.GacInstall(
                Path.Combine(
                    assemblyPath,
                    "System.Data.SqlServerCe.dll"));
            publish.GacInstall(
                Path.Combine(
                    assemblyPath,
                    "System.Data.SqlServerCe.Entity",
                    "System.Data.SqlServerCe.Entity.dll"));
        }

        /// <summary>
        /// Returns the certificate whose hash InstallPortCertificateBinding binds later. When the
        /// previous version equals 2.0.6, the certificate with this subject is removed first, so a
        /// new one is added instead of the existing one being reused.
        /// </summary>
        private X509Certificate2 InstallSelfSignedCertificate(
            Version previousInstalledVersion = null)
        {
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_InstallingSelfSignedCertificate);

            if((previousInstalledVersion != null) &&
                (previousInstalledVersion == new Version(2, 0, 6)))
            {
                CertificateManager.RemoveCertificate(
                    "CN=MelmemexCoolendar2ServerforCoolMessenger");
            }

            return CertificateManager.AddSelfSignedCertificateIfNotExist(
                "CN=MelmemexCoolendar2ServerforCoolMessenger");
        }

        /// <summary>
        /// Creates the data folder on a fresh install. On an upgrade it copies the old folder into
        /// the new one only when the paths differ after trailing backslashes are trimmed:
        /// "C:\Data\" and "C:\Data" count as the same and are not copied. The comparison is
        /// case-sensitive, and the old folder is left in place.
        /// </summary>
        private void InitializeDataFolder(
            string dataFolderPath,
            string previousDataFolderPath = null)
        {
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_InitializingDataFolder);

            if(previousDataFolderPath == null)
            {
                Directory.CreateDirectory(dataFolderPath);
            }
            else
            {
                string pathToBackup = previousDataFolderPath.TrimEnd(
                    new char[] { '\\' });

                if(string.Compare(
                    pathToBackup,
                    dataFolderPath.TrimEnd(new char[] { '\\' })) != 0)
                {
                    this.SetProgressTextNSleep(
                        Resources.InstallationViewModel_S_CopyingDataFolder);
                    CopyFolder(
                        previousDataFolderPath,
                        dataFolderPath);
                }
            }
        }

        /// <summary>
        /// Runs after InitializeDataFolder, so any copied files are already in the new folder. It
        /// first moves the old fixed-location database file (for versions up to 2.0.6), then either
        /// creates the database at the requested schema version or upgrades it. Throws on a
        /// provider that is neither SQL Server nor SQL Server Compact.
        /// </summary>
        private void InitializeDatabase(
            Version serverDbSchemaVersion,
            ConnectionString coolendarDbConnectionString,
            string dataFolderPath,
            string backupFolderPath,
            Version previousInstalledVersion = null)
        {
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_InitializingDatabase);

            // "\ProgramData\Melmemex\Coolendar 2 Server for CoolMessenger\Database\Coolendar2CoolendarDb.sdf" -->
            // "\Jiransoft\Coolendar 2 Server for CoolMessenger\Data\Coolendar2CoolendarDb.sdf"
            if(previousInstalledVersion != null &&
                previousInstalledVersion <= new Version(2, 0, 6))
            {
                string previousFilePath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Melmemex",
                    "Coolendar 2 Server for CoolMessenger",
                    "Database",
                    "Coolendar2CoolendarDb.sdf");
                // The file is moved by copying and then deleting. This happens only when the new
                // path differs case-insensitively and nothing exists there yet, so an existing
                // file at the new location is never overwritten.
                if(File.Exists(previousFilePath))
                {
                    string newFilePath = Coolendar2ServerInfoBase.GetCoolendarDbSqlCeFilePath(
                        dataFolderPath);
                    if(string.Compare(
                        previousFilePath,
                        newFilePath,
                        true) != 0)
                    {
                        if(!File.Exists(newFilePath))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(newFilePath));
                            File.Copy(previousFilePath, newFilePath);
                            File.Delete(previousFilePath);
                        }
                    }
                }
            }

            SupportedDbms dbms;
            if(coolendarDbConnectionString.IsSqlServer)
            {
                dbms = SupportedDbms.SqlServer;
            }
            else if(coolendarDbConnectionString.IsSqlCe)
            {
                dbms = SupportedDbms.SqlCe;
            }
            else
            {
                throw new InvalidOperationException(string.Format(Resources.InstallationViewModel_S_UnknownDbms, coolendarDbConnectionString.ProviderName));
            }

            // A null result means no database exists at this connection string yet, which selects
            // creation instead of upgrade.
            CoolendarDbMetadata serverCoolendarDbMetadata =
                DbHelper.GetCoolendarDbMetadata(
                    dbms,
                    coolendarDbConnectionString.Value);
            if(serverCoolendarDbMetadata == null)
            {
                this.SetProgressTextNSleep(
                    Resources.InstallationViewModel_S_CreatingDatabase);
                DbHelper.CreateCoolendarDb(
                    dbms,
                    coolendarDbConnectionString.Value,
                    serverDbSchemaVersion);
            }
            else
            {
                this.SetProgressTextNSleep(
                    Resources.InstallationViewModel_S_UpgradingDatabase);

                // make a backup when the database is file-based database
                if(DbHelper.IsFileDb(dbms))
                {
                    // Only a file database is copied whole into the backup folder. For every kind,
                    // UpgradeCoolendarDb also gets a compressed backup path in the same folder.
                    string filePath = DbHelper.GetFileDbFilePath(
                        dbms,
                        coolendarDbConnectionString.Value);
                    File.Copy(
                        filePath,
                        Path.Combine(
                            backupFolderPath,
                            Path.GetFileName(filePath)));
                }

                // upgrade
                DbHelper.UpgradeCoolendarDb(
                    dbms,
                    coolendarDbConnectionString.Value,
                    serverDbSchemaVersion,
                    Path.Combine(backupFolderPath, "Coolendar2CoolendarDbBackup.gz"));
            }
        }

        /// <summary>
        /// Backs up the installed configuration files, runs the MSI into installationPath, and then
        /// writes the service executable's configuration. A missing MSI or a nonzero exit code
        /// throws and ends the install. Any failure while configuring is only shown to the user,
        /// and the remaining steps still run.
        /// </summary>
        private void InstallServer(
            ConnectionString communityDbConnectionString,
            ConnectionString coolendarDbConnectionString,
            string installationPath,
            string dataFolderPath,
            string backupFolderPath,
            Coolendar2ServerForCoolMessengerInfo installedServerInfo = null)
        {
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_InstallingCoolendar2Server);

            if(installedServerInfo != null)
            {
                // File.Copy without overwrite throws if the backup folder already holds this file.
                // That would end the install before the MSI runs.
                File.Copy(
                    Path.Combine(installedServerInfo.Path, "AppSettings.config"),
                    Path.Combine(backupFolderPath, "AppSettings.config"));
                File.Copy(
                    Path.Combine(installedServerInfo.Path, "ConnectionStrings.config"),
                    Path.Combine(backupFolderPath, "ConnectionStrings.config"));
            }

            // find MSI
            if(!Directory.Exists("MSI"))
            {
                throw new InvalidOperationException(
                    Resources.S_Coolendar2ServerMsiDoesNotExist);
            }

            string msiFilePath = null;
            // Takes the first file in the MSI folder, relative to the current directory, whose
            // name ends with the suffix for the OS bitness. Other files are ignored.
            foreach(string filePath in Directory.GetFiles("MSI"))
            {
                if(filePath.EndsWith(
                    Environment.Is64BitOperatingSystem ? ".x64.msi" : ".x86.msi",
                    StringComparison.OrdinalIgnoreCase))
                {
                    msiFilePath = filePath;
                    break;
                }
            }
            if(msiFilePath == null)
            {
                throw new InvalidOperationException(
                    Resources.S_Coolendar2ServerMsiDoesNotExist);
            }

            // APPLICATIONROOTDIRECTORY is passed as an MSI public property so the package installs
            // into the chosen path.
            int exitCode = Helper.RunProcess(
                msiFilePath,
                string.Format("APPLICATIONROOTDIRECTORY=\"{0}\"", installationPath));
            if(exitCode != 0)
            {
                throw new InvalidOperationException(
                        Resources.S_FailedToInstallCoolendar2ServerPackage);
            }

            // configuring
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_ConfiguringCoolendar2Server);

            try
            {
                string execPath = Path.Combine(
                    installationPath,
                    "Coolendar2WinServiceForCoolMessenger.exe");
                // Opens the configuration of the executable that the MSI just installed. The later
                // steps reopen the same file and read the values that Save writes here.
                System.Configuration.Configuration config =
                    System.Configuration.ConfigurationManager.OpenExeConfiguration(
                                execPath);

                // update AppSettings.config
                if(installedServerInfo != null)
                {
                    // Servers up to version 2.0.6 stored base addresses under different key names.
                    // They are renamed, and "/Core.svc" is stripped from their values while being
                    // carried over.
                    bool oldCoolendar2BaseAddressExist = installedServerInfo.Version <= new Version(2, 0, 6);
                    foreach(var item in installedServerInfo.AppSettings)
                    {
                        AppSetting appSetting = item;

                        // update base-address
                        if(oldCoolendar2BaseAddressExist)
                        {
                            if(string.Compare(
                                item.Name,
                                "Coolendar2BaseAddress_Http",
                                true) == 0)
                            {
                                appSetting = new AppSetting(
                                    "Coolendar2Address_Http",
                                    RemoveLastCoreDotSvc(item.Value));
                            }
                            else if(string.Compare(
                                item.Name,
                                "Coolendar2BaseAddress_Https",
                                true) == 0)
                            {
                                appSetting = new AppSetting(
                                    "Coolendar2Address_Https",
                                    RemoveLastCoreDotSvc(item.Value));
                            }
                        }

                        // Remove before Add makes each copied setting replace the MSI's default
                        // instead of clashing with an existing key. Settings not in the installed
                        // list keep the MSI's values.
                        config.AppSettings.Settings.Remove(appSetting.Name);
                        config.AppSettings.Settings.Add(
                            appSetting.Name,
                            appSetting.Value);
                    }

                }
                else
                {
                    // update DB handler factories
                    string factoryName_Community = null;
                    if(communityDbConnectionString.IsSqlServer)
                    {
                        factoryName_Community =
                            "CoolMessengerSqlServer2005";
                    }
                    else if(communityDbConnectionString.IsSqlCe)
                    {
                        factoryName_Community =
                            "CoolMessengerSqlCe4";
                    }
                    else
                    {
                        throw new InvalidOperationException(
                            Resources.InstallationViewModel_S_CouldNotResolveCommunityDbHandlerFactory);
                    }

                    string factoryName_Coolendar = null;
                    if(coolendarDbConnectionString.IsSqlServer)
                    {
                        factoryName_Coolendar =
                            "SqlServer2005";
                    }
                    else if(coolendarDbConnectionString.IsSqlCe)
                    {
                        factoryName_Coolendar =
                            "SqlCe4";
                    }
                    else
                    {
                        throw new InvalidOperationException(
                            Resources.InstallationViewModel_S_CouldNotResolveCoolendarDbHandlerFactory);
                    }

                    config.AppSettings.Settings.Remove("Coolendar2DbHandlerFactory_Community");
                    config.AppSettings.Settings.Add(
                        "Coolendar2DbHandlerFactory_Community",
                        factoryName_Community);

                    config.AppSettings.Settings.Remove("Coolendar2DbHandlerFactory_Coolendar");
                    config.AppSettings.Settings.Add(
                        "Coolendar2DbHandlerFactory_Coolendar",
                        factoryName_Coolendar);
                }

                // The data path is always overwritten, so an upgrade with a new data folder points
                // the service there.
                config.AppSettings.Settings.Remove("Coolendar2Data_Path");
                config.AppSettings.Settings.Add(
                    "Coolendar2Data_Path",
                    dataFolderPath);

                // update ConnectionStrings.config
                if(installedServerInfo != null)
                {
                    // All of the installed server's connection strings are carried over first. The
                    // two named entries below then overwrite them, so an upgrade's SQL Server
                    // Compact database points at the new data folder.
                    foreach(ConnectionString connectionString in installedServerInfo.ConnectionStrings)
                    {
                        config.ConnectionStrings.ConnectionStrings.Remove(
                            connectionString.Name);
                        config.ConnectionStrings.ConnectionStrings.Add(
                            new System.Configuration.ConnectionStringSettings(
                                connectionString.Name,
                                connectionString.Value,
                                connectionString.ProviderName));
                    }
                }
                config.ConnectionStrings.ConnectionStrings.Remove(
                    "Coolendar2CommunityDb");
                config.ConnectionStrings.ConnectionStrings.Add(
                    new System.Configuration.ConnectionStringSettings(
                        "Coolendar2CommunityDb",
                        communityDbConnectionString.Value,
                        communityDbConnectionString.ProviderName));
                config.ConnectionStrings.ConnectionStrings.Remove(
                    "Coolendar2CoolendarDb");
                config.ConnectionStrings.ConnectionStrings.Add(
                    new System.Configuration.ConnectionStringSettings(
                        "Coolendar2CoolendarDb",
                        coolendarDbConnectionString.Value,
                        coolendarDbConnectionString.ProviderName));

                // save configurations
                config.Save();

            }
            catch(Exception e)
            {
                UIHelper.ShowError(string.Format(
                    Resources.S_FailedToConfigureCoolendar2Server_CallServiceTeamWithTheCause,
                    e.Message));
            }
        }

        /// <summary>
        /// Binds the certificate to the host and port of the configured HTTPS address. Without that
        /// setting it returns and binds nothing. A failed bind is retried only when upgrading from
        /// 2.0.6, after the existing binding for that host and port is removed, and the retry's
        /// result is not checked. Exceptions are shown, not rethrown.
        /// </summary>
        private void InstallPortCertificateBinding(
            string installationPath,
            X509Certificate2 certificate,
            Version previousInstalledVersion = null)
        {
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_InstallingPortCertificateBinding);

            try
            {
                string execPath = Path.Combine(
                    installationPath,
                    "Coolendar2WinServiceForCoolMessenger.exe");
                System.Configuration.Configuration config =
                    System.Configuration.ConfigurationManager.OpenExeConfiguration(
                        execPath);

                System.Configuration.KeyValueConfigurationElement httpsAddress =
                    config.AppSettings.Settings["Coolendar2Address_Https"];
                if(httpsAddress == null)
                {
                    return;
                }

                Uri httpsUri = new Uri(httpsAddress.Value);
                bool isSucceeded = CertificateManager.SetPortCertificateBinding(
                    httpsUri.Host,
                    httpsUri.Port,
                    certificate.GetCertHash(),
                    Coolendar2ServerForCoolMessengerInfo.ApplicationIdForPortCertificateBinding);

                if(!isSucceeded &&
                    (previousInstalledVersion != null) &&
                    (previousInstalledVersion == new Version(2, 0, 6)))
                {
                    CertificateManager.RemovePortCertificateBinding(
                        httpsUri.Host,
                        httpsUri.Port);
                    CertificateManager.SetPortCertificateBinding(
                        httpsUri.Host,
                        httpsUri.Port,
                        certificate.GetCertHash(),
                        Coolendar2ServerForCoolMessengerInfo.ApplicationIdForPortCertificateBinding);
                }
            }
            catch(Exception e)
            {
                UIHelper.ShowError(string.Format(
                    Resources.S_FailedToInstallPortCertificateBindingWithTheCause,
                    e.Message));
            }
        }

        private void InstallFirewallOpenPorts(
            string installationPath)
        {
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_OpeningPortsInFirewall);

            try
            {
                string execPath = Path.Combine(
                    installationPath,
                    "Coolendar2WinServiceForCoolMessenger.exe");
                System.Configuration.Configuration config =
                    System.Configuration.ConfigurationManager.OpenExeConfiguration(
                                execPath);
                System.Configuration.KeyValueConfigurationElement httpAddress =
                    config.AppSettings.Settings["Coolendar2Address_Http"];
                Uri httpUri = httpAddress != null ? new Uri(httpAddress.Value) : null;
                System.Configuration.KeyValueConfigurationElement httpsAddress =
                    config.AppSettings.Settings["Coolendar2Address_Https"];
                Uri httpsUri = httpsAddress != null ? new Uri(httpsAddress.Value) : null;

                FirewallManager firewallManager = new FirewallManager();
                if(httpUri != null)
                {
                    firewallManager.SetGloballyOpenPort(
                        httpUri.Port,
                        Coolendar2ServerForCoolMessengerInfo.GetFirewallOpenPortName(
                            httpUri.Port,
                            "Melmemex Coolendar 2 Server for CoolMessenger"),
                        true);
                }
                if(httpsUri != null)
                {
                    firewallManager.SetGloballyOpenPort(
                        httpsUri.Port,
                        Coolendar2ServerForCoolMessengerInfo.GetFirewallOpenPortName(
                            httpsUri.Port,
                            "Melmemex Coolendar 2 Server for CoolMessenger"),
                        true);
                }
            }
            catch(Exception e)
            {
                Helper.WriteEventLogEntry(
                    "Coolendar2ServerForCoolMessenger",
                    string.Format(
                        Resources.S_FailedToOpenPortsInFirewallWithTheCause,
                        e.Message),
                    System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Precompiles the service executable with NGen. A nonzero exit code or an exception is
        /// shown as an error, and the install still goes on to start the service.
        /// </summary>
        private void OptimizeApplication(
            string installationPath)
        {
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_Optimizing);

            try
            {
                int ngenExitCode = Helper.RunNGen(
                    Path.Combine(
                        installationPath,
                        "Coolendar2WinServiceForCoolMessenger.exe"));
                if(ngenExitCode != 0)
                {
                    UIHelper.ShowError(string.Format(
                        Resources.InstallationViewModel_S_FailedToOptimizeWithTheCause,
                        string.Format(
                            "ExitCode: {0}",
                            ngenExitCode)));
                }
            }
            catch(Exception e)
            {
                UIHelper.ShowError(string.Format(
                    Resources.InstallationViewModel_S_FailedToOptimizeWithTheCause,
                    e.Message));
            }
        }

        /// <summary>
        /// Starts the service and waits up to three minutes for it to run. A start failure or
        /// timeout is shown but does not count as an install error, so Completed is still raised.
        /// </summary>
        private void StartServer()
        {
            this.SetProgressTextNSleep(
                Resources.InstallationViewModel_S_StartingCoolendar2Server);

            try
            {
                ServiceController serverService = new ServiceController(
                    "Coolendar2ServerForCoolMessenger");
                serverService.Start();
                serverService.WaitForStatus(
                    ServiceControllerStatus.Running,
                    TimeSpan.FromMinutes(3));
            }
            catch(Exception e)
            {
                UIHelper.ShowError(string.Format(
                    Resources.S_FailedToStartCoolendar2ServerWithTheCause,
                    e.Message));
            }
        }

        /// <summary>
        /// Runs every step in order on the worker thread. Only preparation can be cancelled. After
        /// it, the flag is cleared on the dispatcher and the later steps commit changes. Exceptions
        /// from the steps that do not catch them reach StartAsync, and the finally block always
        /// runs.
        /// </summary>
        private void Install(
            Version serverDbSchemaVersion,
            string installationPath,
            string dataFolderPath,
            CoolServerInfo installedCoolServerInfo,
            Coolendar2ServerForCoolMessengerInfo installedServerInfo = null,
            string userInputConnectionString = null)
        {
            InstallContext installContext = null;

            try
            {
                installContext = this.PrepareInstallation(
                    dataFolderPath,
                    installedCoolServerInfo,
                    installedServerInfo,
                    userInputConnectionString);

                this.BeginInvoke(
                    new Action(delegate()
                {
                    this.isInCancelableInstallation = false;
                }),
                    DispatcherPriority.Loaded);

                // A fresh install has no service yet, so stopping is skipped there.
                if(installedServerInfo != null)
                {
                    this.StopServer();
                }
                this.InstallSqlCe();
                X509Certificate2 certificate = this.InstallSelfSignedCertificate(
                    installedServerInfo != null ? installedServerInfo.Version : null);
                this.InitializeDataFolder(
                    dataFolderPath,
                    installedServerInfo != null ? installedServerInfo.GetDataFolderPath() : null);
                this.InitializeDatabase(
                    serverDbSchemaVersion,
                    installContext.CoolendarDbConnectionString,
                    dataFolderPath,
                    installContext.BackupFolderPath,
                    installedServerInfo != null ? installedServerInfo.Version : null);
                this.InstallServer(
                    installContext.CommunityDbConnectionString,
                    installContext.CoolendarDbConnectionString,
                    installationPath,
                    dataFolderPath,
                    installContext.BackupFolderPath,
                    installedServerInfo);
                // This must follow InstallServer, because both this step and the firewall step
                // read addresses from the configuration InstallServer saved.
                this.InstallPortCertificateBinding(
                    installationPath,
                    certificate,
                    installedServerInfo != null ? installedServerInfo.Version : null);
                this.InstallFirewallOpenPorts(
                    installationPath);
                this.OptimizeApplication(
                    installationPath);
                this.StartServer();
            }
            finally
            {
                // delete backup files
                try
                {
                    // installContext is null if preparation threw or was cancelled, so only the
                    // default folder is tried then. Directory.Delete without recursion removes
                    // only empty folders. Any failure, including a folder that still holds
                    // backups, is swallowed, and it also skips the second delete.
                    if(installContext != null)
                    {
                        Directory.Delete(installContext.BackupFolderPath);
                    }
                    Directory.Delete(
                        Coolendar2ServerForCoolMessengerInfo.DefaultInstallationBackupFolderPath);
                }
                catch
                {
                    // do nothing
                }
            }
        }

        /// <summary>
        /// Call it on the dispatcher thread. It returns at once after queueing the work. It rejects
        /// null required arguments and throws if a run is already started, then sets the started
        /// and cancellable state and clears any old cancel request.
        /// </summary>
        public void StartAsync(
            Version serverDbSchemaVersion,
            string installationPath,
            string dataFolderPath,
            CoolServerInfo installedCoolServerInfo,
            Coolendar2ServerForCoolMessengerInfo installedServerInfo = null,
            string userInputConnectionString = null)
        {
            if(serverDbSchemaVersion == null)
            {
                throw new ArgumentNullException("serverDbSchemaVersion");
            }
            if(installationPath == null)
            {
                throw new ArgumentNullException("installationPath");
            }
            if(dataFolderPath == null)
            {
                throw new ArgumentNullException("dataFolderPath");
            }
            if(installedCoolServerInfo == null)
            {
                throw new ArgumentNullException("installedCoolServerInfo");
            }

            if(this.IsStarted)
            {
                throw new InvalidOperationException(
                    "The installation is already started.");
            }
            this.IsStarted = true;
            this.isInCancelableInstallation = true;
            this.ProgressText = Resources.S_Preparing;

            this.cancelRequestedEvent.Reset();
            // Running on the thread pool keeps the UI responsive. The outcome is held in local
            // variables and handed to the dispatcher, so the events and state changes happen
            // there.
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object state)
            {
                bool isCanceled = false;
                Exception exception = null;
                try
                {
                    this.Install(
                        serverDbSchemaVersion,
                        installationPath,
                        dataFolderPath,
                        installedCoolServerInfo,
                        installedServerInfo,
                        userInputConnectionString);
                }
                catch(CanceledByUserException)
                {
                    isCanceled = true;
                }
                catch(Exception e)
                {
                    exception = e;
                }
                // Resets IsStarted and the cancellable flag before raising exactly one event:
                // Canceled for a user cancel, Error for any other exception, otherwise Completed.
                this.BeginInvoke(
                    new Action(
                        () =>
                        {
                            this.IsStarted = false;
                            this.isInCancelableInstallation = false;
                            this.ProgressText = Resources.InstallationViewModel_S_InstallationEnded;
                            if(isCanceled)
                            {
                                this.OnCanceled();
                            }
                            else if(exception != null)
                            {
                                this.OnError(exception);
                            }
                            else
                            {
                                this.OnCompleted();
                            }
                        }),
                    DispatcherPriority.Loaded);
            }));
        }

        /// <summary>
        /// True only while a run is started and still in preparation.
        /// </summary>
        public bool CanCancel()
        {
            return this.IsStarted && this.isInCancelableInstallation;
        }

        /// <summary>
        /// Only sets the event. The worker notices it within about a second at its next wait in
        /// preparation and asks the user to confirm there.
        /// </summary>
        public void Cancel()
        {
            if(!this.CanCancel())
            {
                return;
            }

            this.cancelRequestedEvent.Set();
        }

        public event EventHandler Completed;
        protected virtual void OnCompleted()
        {
            // The handler is copied to a local first, so a listener removed between the null check
            // and the call cannot cause a null invocation. The same pattern is used in OnError and
            // OnCanceled.
            var handler = this.Completed;
            if(handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised with the exception that escaped Install. CanceledByUserException is not passed
        /// here; it raises Canceled.
        /// </summary>
        public event EventHandler<ErrorEventArgs> Error;
        protected virtual void OnError(Exception e)
        {
            var handler = this.Error;
            if(handler != null)
            {
                handler(this, new ErrorEventArgs(e));
            }
        }

        public event EventHandler Canceled;
        protected virtual void OnCanceled()
        {
            var handler = this.Canceled;
            if(handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Carries the values from PrepareInstallation to the later steps. The constructor rejects
        /// nulls and the setters are private, so every step sees the same strings and backup
        /// folder.
        /// </summary>
        private class InstallContext
        {
            public InstallContext(
                ConnectionString communityDbConnectionString,
                ConnectionString coolendarDbConnectionString,
                string backupFolderPath)
            {
                if(backupFolderPath == null)
                {
                    throw new ArgumentNullException("backupFolderPath");
                }
                if(communityDbConnectionString == null)
                {
                    throw new ArgumentNullException("communityDbConnectionString");
                }
                if(coolendarDbConnectionString == null)
                {
                    throw new ArgumentNullException("coolendarDbConnectionString");
                }

                this.CommunityDbConnectionString = communityDbConnectionString;
                this.CoolendarDbConnectionString = coolendarDbConnectionString;
                this.BackupFolderPath = backupFolderPath;
            }

            public ConnectionString CommunityDbConnectionString
            {
                get;
                private set;
            }

            public ConnectionString CoolendarDbConnectionString
            {
                get;
                private set;
            }

            public string BackupFolderPath
            {
                get;
                private set;
            }
        }
    }
}
