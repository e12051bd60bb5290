using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows;
using Weldefen.Coolendar2InstallerApi.Configuration;

namespace Weldefen.Coolendar2Server2p0p6ConnStringUpdater
{
    /// <summary>
    /// Post-install tool that points the calendar service's community-database entry at the
    /// messaging server's own SQL Server CE database file, and changes nothing unless every
    /// precondition below holds.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Each guard returns quietly instead of throwing, so a machine without the products, or
        /// with another version, is left untouched.
        /// </summary>
        private static void MainCore()
        {
            var coolServerInfo = CoolServerInfo.Load();
            if (coolServerInfo == null)
                return; // Cool 서버가 설치되어 있지 않은 경우

            if (!ConnectionString.IsSqlCe4OleDbConnectionString(coolServerInfo.ConnectionString))
                return; // Cool 서버의 DB가 SQL Server CE 4.0 DB가 아닌 경우

            var coolendar2ServerForCoolMessengerInfo = Coolendar2ServerForCoolMessengerInfo.Load();
            if (coolendar2ServerForCoolMessengerInfo == null)
                return; // Coolendar 2 Server for CoolMessenger가 설치되어 있지 않은 경우

            if (coolendar2ServerForCoolMessengerInfo.Version != new Version("2.0.6"))
                return; // Coolendar 2 Server for CoolMessenger 버전이 2.0.6이 아닌 경우

            // The entry is only replaced when it already exists (name matched case-insensitively),
            // so a config missing it is never given a new one.
            if (!coolendar2ServerForCoolMessengerInfo.ConnectionStrings.Any(p => string.Compare(p.Name, "Coolendar2CommunityDb", true) == 0))
                return; // Coolendar 2 Server for CoolMessenger 2.0.6에 문제가 있는 경우

            // 새 Coolendar 2 서버 커뮤니티 DB 연결 문자열 생성
            var newCoolendar2CommunityDbConnectionString = new ConnectionString(
                "Coolendar2CommunityDb",
                string.Format("Data Source={0};Max Database Size=4000", ConnectionString.GetDataSourceFromSqlCeOleDbConnectionString(coolServerInfo.ConnectionString)),
                "System.Data.SqlServerCe");

            // Coolendar 2 서버 실행 파일 경로
            var coolendar2WinServiceExeFilePath = Path.Combine(coolendar2ServerForCoolMessengerInfo.Path, @"Coolendar2WinServiceForCoolMessenger.exe");

            // Coolendar 2 서버 설정 객체 생성
            var coolendar2ServerConfiguration = ConfigurationManager.OpenExeConfiguration(coolendar2WinServiceExeFilePath);

            // Coolendar 2 서버 설정 문서 업데이트
            coolendar2ServerConfiguration.ConnectionStrings.ConnectionStrings.Remove(newCoolendar2CommunityDbConnectionString.Name);
            // Remove comes before Add because the collection rejects a duplicate name; Remove on a
            // missing name is a no-op.
            coolendar2ServerConfiguration.ConnectionStrings.ConnectionStrings.Add(
                new ConnectionStringSettings(
                    newCoolendar2CommunityDbConnectionString.Name,
                    newCoolendar2CommunityDbConnectionString.Value,
                    newCoolendar2CommunityDbConnectionString.ProviderName));
            // Save writes the service's exe config file, so the process needs write access to the
            // install folder or this throws into the message box.
            coolendar2ServerConfiguration.Save();
        }

        private static void Main(string[] args)
        {
            // 예외 객체는 EXE에 번들된 리소스를 엑세스할 때 예외가 발생할 수 있다는 가능성 때문에 핸들링하지 않고 무조건 일단
            // MessageBox.Show로 출력
            try
            {
                // Every failure, including config parsing, OLE DB parsing and registry errors,
                // ends up as a single message box.
                MainCore();
            }
            catch (Exception exc)
            {
                // Only the message text is shown; the stack trace is dropped.
                MessageBox.Show(exc.Message);
            }
        }
    }
}
