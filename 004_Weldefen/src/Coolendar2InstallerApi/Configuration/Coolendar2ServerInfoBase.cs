using System;
using System.Collections.Generic;
using System.IO;
using Weldefen.Coolendar2Server2p0p6ConnStringUpdater.Properties;
using Microsoft.Win32;
using System.Configuration;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    /// <summary>
    /// Coolendar 2 Server 설정 정보 추상 클래스
    /// </summary>
    public abstract class Coolendar2ServerInfoBase : ProductInfo
    {
        /// <summary>
        /// C:\\Melmemex Installation Backup 경로
        /// </summary>
        public const string DefaultInstallationBackupFolderBasePath = @"C:\Melmemex Installation Backup";

        /// <summary>
        /// 커뮤니티 DB 연결 문자열 이름
        /// </summary>
        public const string CummunityDbConnectionStringName = "Coolendar2CommunityDb";

        /// <summary>
        /// SQL Server CE DB의 경우 사용될 커뮤니티 DB 연결 문자열 형식
        /// </summary>
        public const string SqlCeCummunityDbConnectionStringFormat = "Data Source={0};Max Database Size=4000";

        /// <summary>
        /// Coolendar 2 DB 연결 문자열 이름
        /// </summary>
        public const string CoolendarDbConnectionStringName = "Coolendar2CoolendarDb";

        /// <summary>
        /// SQL Server CE DB의 경우 사용될 Coolendar 2 서버 DB 연결 문자열 형식
        /// </summary>
        public const string SqlCeCoolendarDbConnectionStringFormat = "Data Source={0};Max Database Size=4000;enlist=true";

        /// <summary>
        /// SQL Server CE DB를 사용하는 경우의 ADO.NET DB 제공자 이름
        /// </summary>
        public const string SqlCeProviderName = "System.Data.SqlServerCe";

        /// <summary>
        /// Coolendar 2 서버 DB 파일 이름
        /// </summary>
        public const string DefaultCoolendarDbFileName = "Coolendar2CoolendarDb.sdf";

        /// <summary>
        /// AppSetting.config 파일 이름
        /// </summary>
        public const string AppSettingsDotConfig = "AppSettings.config";

        /// <summary>
        /// ConnectionStrings.config 파일 이름
        /// </summary>
        public const string ConnectionStringsDotConfig = "ConnectionStrings.config";

        /// <summary>
        /// Coolendar2ServerInfoBase 객체를 초기화한다.
        /// </summary>
        /// <param name="version">버전</param>
        /// <param name="path">경로</param>
        /// <param name="appSettings">App setting 목록</param>
        /// <param name="connectionStrings">Connection string 목록</param>
        protected Coolendar2ServerInfoBase(Version version, string path, IList<AppSetting> appSettings, IList<ConnectionString> connectionStrings)
        {
            // Null checks only; empty lists and empty paths are accepted.
            if (version == null) throw new ArgumentNullException("version");
            if (path == null) throw new ArgumentNullException("path");
            if (appSettings == null) throw new ArgumentNullException("appSettings");
            if (connectionStrings == null) throw new ArgumentNullException("connectionStrings");

            Version = version;
            Path = path;
            AppSettings = appSettings;
            ConnectionStrings = connectionStrings;
        }

        /// <summary>
        /// 버전을 나타내는 읽기 전용 Version 속성
        /// </summary>
        public Version Version { get; private set; }

        /// <summary>
        /// 경로를 나타내는 읽기 전용 String 속성
        /// </summary>
        public String Path { get; private set; }

        /// <summary>
        /// App setting 목록을 나타내는 읽기 전용 IList&lt;AppSetting> 속성
        /// </summary>
        public IList<AppSetting> AppSettings { get; private set; }

        /// <summary>
        /// Connection string 목록을 나타내는 읽기 전용 IList&lt;ConnectionString> 속성
        /// </summary>
        public IList<ConnectionString> ConnectionStrings { get; private set; }

        #region Helpers

        /// <summary>
        /// 설치 백업 경로를 생성한다.
        /// </summary>
        /// <param name="defaultInstallationBackupPath">기본 설치 백업 경로</param>
        protected static string CreateTimeBasedInstallationBackupPath(string defaultInstallationBackupPath)
        {
            // The result is a per-run folder name such as "20240101093000.<32 uppercase hex
            // digits>". The GUID keeps two runs within the same second apart.
            if (defaultInstallationBackupPath == null) throw new ArgumentNullException("defaultInstallationBackupPath");

            // The trailing dot in the format string separates the timestamp from the GUID. Local
            // time is used, so the folder names sort by local clock.
            return System.IO.Path.Combine(defaultInstallationBackupPath, DateTime.Now.ToString(@"yyyyMMddHHmmss.") + Guid.NewGuid().ToString(@"N").ToUpper());
        }

        /// <summary>
        /// 레지스트리로부터 정보를 불러온다.
        /// </summary>
        /// <param name="registryKeyPath">레지스트리 키 경로</param>
        /// <param name="version">불러올 버전</param>
        /// <param name="path">불러올 경로</param>
        protected static void LoadFromRegistry(string registryKeyPath, out Version version, out string path)
        {
            // Both outputs are set to null first, so on an early return "not installed" shows as a
            // null version and a null path.
            if (registryKeyPath == null) throw new ArgumentNullException("registryKeyPath");

            // Callers treat a null version together with an empty path as "not installed".
            version = null;
            path = null;

            // HKEY_LOCAL_MACHINE 아래 RegistryKeyPath에 정의된 레지스트리 키를 연다.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKeyPath))
            {
                // 서버 제품이 설치되지 않음
                if (key == null)
                {
                    // The key is opened through the process's default registry view, unlike
                    // CoolServerInfo, which forces the 32-bit view.
                    return;
                }

                #region Version 및 Path 값을 불러온다.

                string versionAsString = key.GetValue("Version") as string;
                path = key.GetValue("Path") as string;

                // Version 및 Path 값이 모두 null이다 - 서버 제품이 설치되지 않음
                if (string.IsNullOrWhiteSpace(versionAsString) && string.IsNullOrWhiteSpace(path))
                {
                    // Both values blank is read as not installed; only one blank is treated as a
                    // broken install and throws below.
                    return;
                }

                // 유효한 Version 값을 얻을 수 없음
                if (string.IsNullOrWhiteSpace(versionAsString))
                {
                    throw new InvalidOperationException(Resources.S_Coolendar2ServerVersionRegistryValueIsNullOrWhitespace);
                }

                // 유효한 Path 값을 얻을 수 없음
                if (string.IsNullOrWhiteSpace(path))
                {
                    throw new InvalidOperationException(Resources.S_Coolendar2ServerPathRegistryValueIsNullOrWhitespace);
                }

                // Version.Parse throws for a malformed value; the exception reaches the caller as
                // it is.
                version = Version.Parse(versionAsString);
                #endregion
            }
        }

        /// <summary>
        /// 실행 파일 설정 파일로부터 정보를 불러온다.
        /// </summary>
        /// <param name="exeFilePath">실행 파일 경로</param>
        /// <param name="appSettings">App setting 목록을 출력으로 반환할 IList&lt;AppSetting></param>
        /// <param name="connectionStrings">Connection string 목록을 출력으로 반환할 IList&lt;ConnectionString></param>
        protected static void LoadFromExeConfig(string exeFilePath, out IList<AppSetting> appSettings, out IList<ConnectionString> connectionStrings)
        {
            // The configuration API would open a missing exe path without complaint, so the
            // explicit existence check gives a clear error instead.
            if (exeFilePath == null) throw new ArgumentNullException("exeFilePath");

            // 실행 파일이 존재하지 않음
            if (!File.Exists(exeFilePath))
            {
                throw new InvalidOperationException(string.Format(Resources.S_TheCoolendar2ServerExeFileDoesNotExist, exeFilePath));
            }

            // 반환할 객체들 초기화
            appSettings = new List<AppSetting>();
            connectionStrings = new List<ConnectionString>();

            // Coolendar 2 Server 실행 파일의 설정 파일을 읽어 들인다.
            System.Configuration.Configuration serverConfig = ConfigurationManager.OpenExeConfiguration(exeFilePath);

            #region AppSettings.config 파일 내용을 읽어 들인다.

            // The config is read through ConfigurationManager, so settings pulled in from external
            // AppSettings.config or ConnectionStrings.config files appear here as well.
            foreach (KeyValueConfigurationElement setting in serverConfig.AppSettings.Settings)
            {
                appSettings.Add(new AppSetting(setting.Key, setting.Value));
            }

            #endregion

            #region ConnectionStrings.config 파일 내용을 읽어 들인다.

            // Inherited connection strings from machine.config can appear here too; callers look
            // entries up by name.
            foreach (ConnectionStringSettings setting in serverConfig.ConnectionStrings.ConnectionStrings)
            {
                connectionStrings.Add(new ConnectionString(setting.Name, setting.ConnectionString, setting.ProviderName));
            }

            #endregion
        }

        #endregion
    }
}
