using System;
using Weldefen.Coolendar2Server2p0p6ConnStringUpdater.Properties;
using Microsoft.Win32;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    /// <summary>
    /// Cool 서버 설정 정보 클래스
    /// </summary>
    public class CoolServerInfo
    {
        /// <summary>
        /// CoolServerInfo 객체를 초기화한다.
        /// </summary>
        private CoolServerInfo(Version version, string path, string connectionString, string dbType)
        {
            // Load only calls this once every value is non-blank, so these checks guard against
            // later callers.
            if (version == null) throw new ArgumentNullException("version");
            if (path == null) throw new ArgumentNullException("path");
            if (connectionString == null) throw new ArgumentNullException("connectionString");
            if (dbType == null) throw new ArgumentNullException("dbType");

            Version = version;
            Path = path;
            ConnectionString = connectionString;
            DbType = dbType;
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
        /// 연결 문자열을 나타내는 읽기 전용 String 속성
        /// </summary>
        public String ConnectionString { get; private set; }

        /// <summary>
        /// DB 유형을 나타내는 읽기 전용 String 속성
        /// </summary>
        public String DbType { get; private set; }

        /// <summary>
        /// CoolServerInfo 객체를 로딩한다.
        /// </summary>
        public static CoolServerInfo Load()
        {
            Version version;
            string path;
            // The 32-bit view is forced so a 64-bit process reads the same Wow6432Node keys that
            // the 32-bit server writes.
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (RegistryKey key = hklm.OpenSubKey(@"Software\Melmemex\Services"))
                {
                    #region Cool 제품이 설치되지 않음

                    // A missing key means the product is not installed, which is a normal outcome
                    // and not an error.
                    if (key == null)
                    {
                        return null;
                    }

                    #endregion

                    #region Version 및 Path 값을 불러온다.

                    string versionAsString = key.GetValue("Version") as string;
                    path = key.GetValue("Path") as string;

                    // Version 및 Path 값이 모두 null이다 - 제품이 설치되지 않음
                    if (string.IsNullOrWhiteSpace(versionAsString) && string.IsNullOrWhiteSpace(path))
                    {
                        // Both values blank is read as not installed; only one blank is treated as
                        // corrupt and throws.
                        return null;
                    }

                    // 유효한 Version 값을 얻을 수 없음
                    if (string.IsNullOrWhiteSpace(versionAsString))
                    {
                        throw new InvalidOperationException(Resources.S_CoolServerVersionRegistryValueIsNullOrWhitespace);
                    }

                    // 유효한 Path 값을 얻을 수 없음
                    if (string.IsNullOrWhiteSpace(path))
                    {
                        throw new InvalidOperationException(Resources.S_CoolServerPathRegistryValueIsNullOrWhitespace);
                    }

                    // Version.Parse throws on a malformed string, and that failure ends the run.
                    version = Version.Parse(versionAsString);
                    #endregion
                }

                #region ConnectionString 및 SetDBType 값을 불러온다.

                // A second subkey holds the database settings; if it is missing, the product is
                // again treated as not installed, even though the main key exists.
                using (RegistryKey key = hklm.OpenSubKey(@"Software\Melmemex\Services\DataBase"))
                {
                    #region Cool 제품이 설치되지 않음

                    if (key == null)
                    {
                        return null;
                    }

                    #endregion

                    // 데이터베이스 연결 문자열 값을 불러온다.
                    var connectionString = key.GetValue("ConnectionString") as string;
                    // Values that are not strings, such as DWORD values, become null through "as"
                    // and then fail the blank check.
                    var dbType = key.GetValue("SetDBType") as string;

                    // 유효한 데이터베이스 연결 문자열을 얻을 수 없음
                    if (string.IsNullOrWhiteSpace(connectionString))
                    {
                        throw new InvalidOperationException(Resources.S_CoolServerConnectionStringRegistryValueIsNullOrWhitespace);
                    }

                    // 유효한 데이터베이스 유형을 얻을 수 없음
                    if (string.IsNullOrWhiteSpace(dbType))
                    {
                        throw new InvalidOperationException(Resources.S_CoolServerDbTypeRegistryValueIsNullOrWhitespace);
                    }

                    // Trailing NUL characters are stripped because registry strings can be stored
                    // with embedded terminators that would otherwise break parsing of the
                    // connection string. Whitespace is trimmed first, so a NUL followed by spaces
                    // is also removed.
                    return new CoolServerInfo(version, path, connectionString.Trim().Trim('\0'), dbType.Trim().Trim('\0'));
                }

                #endregion
            }
        }
    }
}
