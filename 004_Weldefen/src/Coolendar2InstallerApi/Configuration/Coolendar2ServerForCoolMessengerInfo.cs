using System;
using System.Collections.Generic;
using System.IO;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    /// <summary>
    /// Coolendar 2 Server for CoolMessenger 설정 정보 클래스
    /// </summary>
    public class Coolendar2ServerForCoolMessengerInfo : Coolendar2ServerInfoBase
    {
        /// <summary>
        /// "Melmemex Coolendar 2 Server for CoolMessenger"
        /// </summary>
        public const string ProductName = "Melmemex Coolendar 2 Server for CoolMessenger";

        /// <summary>
        /// "Coolendar 2 Server for CoolMessenger"
        /// </summary>
        public const string ShortProductName = "Coolendar 2 Server for CoolMessenger";

        /// <summary>
        /// "Software\Melmemex\Coolendar 2 Server for CoolMessenger"
        /// </summary>
        public const string RegistryKeyPath = @"Software\Melmemex\Coolendar 2 Server for CoolMessenger";

        /// <summary>
        /// "Coolendar2WinServiceForCoolMessenger.exe"
        /// </summary>
        public const string ServiceFileName = @"Coolendar2WinServiceForCoolMessenger.exe";

        /// <summary>
        /// HTTP.sys에서 인증서 바인딩을 지원하기 위한 신규 애플리케이션 식별 GUID 값
        /// </summary>
        public static readonly Guid ApplicationIdForPortCertificateBinding = new Guid("8838C831-1BDE-4cfb-ABE2-5387EF3EDDB6");

        /// <summary>
        /// "Coolendar2ServerForCoolMessenger"
        /// </summary>
        public const string ServiceName = @"Coolendar2ServerForCoolMessenger";

        /// <summary>
        /// "Coolendar2ServerForCoolMessenger"
        /// </summary>
        public const string EventLogSource = @"Coolendar2ServerForCoolMessenger";

        /// <summary>
        /// "Coolendar 2 Server for CoolMessenger"
        /// </summary>
        public const string EventLogLogName = @"Coolendar 2 Server for CoolMessenger";

        /// <summary>
        /// 자체 서명 인증서에 지정되는 구분 이름(DN. Distinguished name)
        /// </summary>
        public const string SelfSignedCertificateDistinguishedName = @"CN=MelmemexCoolendar2ServerforCoolMessenger";

        /// <summary>
        /// Melmemex Coolendar 2 Server for CoolMessenger 포트 열기 규칙 이름 서식 문자열
        /// <para>인수 개수: 1</para>
        /// <para>인수 {0}: 포트 번호/프로토콜 (예: "80/TCP")</para>
        /// </summary>
        public static string FirewallOpenPortNameFormat = string.Format(
            "{{0}} - {0} {1}", CompanyName, ShortProductName);

        /// <summary>
        /// Melmemex Coolendar 2 Server for CoolMessenger 공유 패키지 프로그램 데이터 폴더 경로
        /// <para>예: "C:\ProgramData\Melmemex\Coolendar 2 Server for CoolMessenger"</para>
        /// </summary>
        public static readonly string CommonApplicationDataFolderPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName, ShortProductName);

        /// <summary>
        /// "Database" - Database 폴더 이름
        /// </summary>
        public const string DatabaseFolderName = @"Database";

        /// <summary>
        /// Melmemex Coolendar 2 Server for CoolMessenger 공유 패키지 프로그램 데이터 폴더의 하위 폴더인 Database 폴더 경로
        /// <para>예: "C:\ProgramData\Melmemex\Coolendar 2 Server for CoolMessenger\Database"</para>
        /// </summary>
        public static readonly string DefaultDatabaseFolderPath = System.IO.Path.Combine(
            CommonApplicationDataFolderPath, DatabaseFolderName);

        /// <summary>
        /// "Coolendar2CoolendarDb.sdf" - Coolendar 2 서버의 DB 파일 이름
        /// </summary>
        public const string CoolendarDbFileName = @"Coolendar2CoolendarDb.sdf";

        /// <summary>
        /// Coolendar 2 서버의 DB 파일 전체 경로
        /// <para>예: "C:\ProgramData\Melmemex\Coolendar 2 Server for CoolMessenger\Database\Coolendar2CoolendarDb.sdf"</para>
        /// </summary>
        public static readonly string DefaultCoolendarDbFilePath = System.IO.Path.Combine(
            DefaultDatabaseFolderPath, CoolendarDbFileName);

        /// <summary>
        /// Melmemex Coolendar 2 Server for CoolMessenger 제품 폴더 - 제품 실행 파일 등이 위치하는 폴더
        /// <para>예: "C:\Program Files\Melmemex\Coolendar 2 Server for CoolMessenger"</para>
        /// </summary>
        public static readonly string DefaultInstallationFolderPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), CompanyName, ShortProductName);

        /// <summary>
        /// "C:\Melmemex Installation Backup\Coolendar 2 Server for CoolMessenger"
        /// </summary>
        public static readonly string DefaultInstallationBackupFolderPath = System.IO.Path.Combine(
            DefaultInstallationBackupFolderBasePath, ShortProductName);

        /// <summary>
        /// Coolendar2ServerForCoolMessengerInfo 객체를 초기화한다.
        /// </summary>
        /// <param name="version">버전</param>
        /// <param name="path">경로</param>
        /// <param name="appSettings">App setting 목록</param>
        /// <param name="connectionStrings">Connection string 목록</param>
        private Coolendar2ServerForCoolMessengerInfo(Version version, string path, IList<AppSetting> appSettings, IList<ConnectionString> connectionStrings) :
            base(version, path, appSettings, connectionStrings) { }

        /// <summary>
        /// 설치 백업 경로를 생성한다.
        /// </summary>
        public static string CreateTimeBasedInstallationBackupPath()
        {
            // A backup path under the product's own backup folder, for example "C:\Melmemex
            // Installation Backup\Coolendar 2 Server for CoolMessenger\<timestamp>.<guid>".
            return CreateTimeBasedInstallationBackupPath(DefaultInstallationBackupFolderPath);
        }

        /// <summary>
        /// Coolendar2ServerForCoolMessengerInfo 객체를 로딩한다.
        /// </summary>
        /// <returns>
        /// 제품이 설치되어 있으면 Coolendar2ServerForCoolMessengerInfo, 그렇지 않으면 null
        /// </returns>
        public static Coolendar2ServerForCoolMessengerInfo Load()
        {
            #region 레지스트리 값을 불러온다.

            // 레지스트리에서 버전 및 경로 불러오기
            Version version;
            // LoadFromRegistry either throws or returns both values set, or both null.
            string path;
            LoadFromRegistry(RegistryKeyPath, out version, out path);

            // 제품 미설치 상태 - 모든 값이 null
            if (version == null && string.IsNullOrWhiteSpace(path))
            {
                // Returns null only when nothing is registered; a registered product whose exe is
                // missing throws later.
                return null;
            }

            #endregion

            #region Coolendar 2 서버 실행 파일 설정 파일 내용을 불러온다.

            // 실행 파일 설정 파일 불러오기
            IList<AppSetting> appSettings;
            IList<ConnectionString> connectionStrings;
            // Adds a separator only when one is needed. For example, "C:\App" and "C:\App\" both
            // give "C:\App\Coolendar2WinServiceForCoolMessenger.exe".
            var serverExeFileName = path.EndsWith(@"\") ? path + ServiceFileName : path + @"\" + ServiceFileName;
            // Fails when the service exe is missing, so a stale registry entry surfaces as an
            // error.
            LoadFromExeConfig(serverExeFileName, out appSettings, out connectionStrings);

            #endregion

            return new Coolendar2ServerForCoolMessengerInfo(version, path, appSettings, connectionStrings);
        }
    }
}
