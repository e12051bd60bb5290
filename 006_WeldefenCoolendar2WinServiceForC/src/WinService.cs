/*
 * Runs a Windows service whose background worker thread keeps a shared licensed flag up to date
 * and keeps this program's Coolendar2CommunityDb connection string pointing at the server's SQL CE
 * database file. OnStart starts the thread, which wakes every 5 seconds and decides from its own
 * timestamps which refresh is due. OnStop signals the thread through one event, then blocks on a
 * second event until the thread has finished. Failures are written to the event log under a fixed
 * source name.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using Weldefen.Coolendar2Api.WinServices;
using Weldefen.Coolendar2InstallerApi.Configuration;

namespace Weldefen.Coolendar2WinServiceForCoolMessenger
{
    public class WinService : WinServiceBase
    {
        protected override void WriteEventLogEntry(string message, System.Diagnostics.EventLogEntryType type = System.Diagnostics.EventLogEntryType.Information)
        {
            WinServiceBase.WriteEventLogEntry("Coolendar2ServerForCoolMessenger", message, type);
        }

        private  void UpdateLicense()
        {
            try
            {
                var coolServerInfo = CoolServerInfo.Load();
                Weldefen.Coolendar2Api.WcfServices.ExecutionContext.IsLicensed = coolServerInfo != null && coolServerInfo.IsCoolendar2Licensed;
            }
            catch (Exception ex)
            {
                WriteEventLogEntry(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                // If loading fails, the service counts as unlicensed, so the worker retries on the
                // 5-second interval instead of the hourly one.
                Weldefen.Coolendar2Api.WcfServices.ExecutionContext.IsLicensed = false;
            }
        }
        private void UpdateCoolServerConnectionString()
        {
            try
            {
                var coolServerInfo = CoolServerInfo.Load();
                // Only SQL CE setups have their connection string rewritten; other setups leave
                // the config file alone.
                if (!coolServerInfo.IsUsingSqlCe)
                    return;

                var dbFilePath = ConnectionString.GetDataSourceFromSqlCeOleDbConnectionString(coolServerInfo.ConnectionString);

                var connectionString =
                    string.Format(Coolendar2ServerInfoBase.CommunityDbSqlCeConnectionStringFormat, dbFilePath);


                var communityDbConnectionSettings = System.Configuration.ConfigurationManager.ConnectionStrings["Coolendar2CommunityDb"];

                var currConnectionString = communityDbConnectionSettings != null ? communityDbConnectionSettings.ConnectionString : null;

                // The comparison ignores case. A missing entry gives null, which never equals the
                // formatted string, so the entry gets added. An equal value skips the rewrite, so
                // the file is not saved every minute.
                if (string.Compare(currConnectionString, connectionString, true) == 0)
                    return;
                                
                var config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // Remove comes before Add so that Add does not meet an existing entry with the
                // same name.
                config.ConnectionStrings.ConnectionStrings.Remove("Coolendar2CommunityDb");
                config.ConnectionStrings.ConnectionStrings.Add(new System.Configuration.ConnectionStringSettings("Coolendar2CommunityDb", connectionString, "System.Data.SqlServerCe"));
                config.Save();
                // Without this refresh, ConfigurationManager would keep returning its cached
                // value, and the check above would keep seeing a mismatch.
                System.Configuration.ConfigurationManager.RefreshSection("connectionStrings");
            }
            catch (Exception ex)
            {
                WriteEventLogEntry(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// OnStop sets the first event to ask the worker to stop, and the worker sets the second in
        /// its finally block.
        /// </summary>
        private ManualResetEvent workerThreadEndRequestedEvent = new ManualResetEvent(false);
        private ManualResetEvent workerThreadEndedEvent = new ManualResetEvent(false);

        protected override void OnStart(string[] args)
        {
            base.OnStart(args);

            (new Thread(new ThreadStart(() =>
            {
                DateTime? lastLicenseUpdateTime = null;
                DateTime? lastCoolServerInfoUpdateTime = null;
                try
                {
                    do
                    {
                        // Licensed: 3600000 ms, one hour between checks. Unlicensed: 5000 ms, so
                        // every pass of the loop rechecks until a license appears.
                        var licenseInterval = Weldefen.Coolendar2Api.WcfServices.ExecutionContext.IsLicensed ? 3600000 : 5000;

                        // On the first pass there is no timestamp, so both updates run as soon as
                        // the thread starts.
                        if (!lastLicenseUpdateTime.HasValue ||
                            (DateTime.Now - lastLicenseUpdateTime.Value).TotalMilliseconds >= licenseInterval)
                        {
                            UpdateLicense();
                            lastLicenseUpdateTime = DateTime.Now;
                        }

                        var coolServerInfoInterval = 60000;

                        if (!lastCoolServerInfoUpdateTime.HasValue ||
                            (DateTime.Now - lastCoolServerInfoUpdateTime.Value).TotalMilliseconds >= coolServerInfoInterval)
                        {
                            UpdateCoolServerConnectionString();
                            lastCoolServerInfoUpdateTime = DateTime.Now;
                        }
                    }
                    while (!workerThreadEndRequestedEvent.WaitOne(5000));
                }
                catch (Exception ex)
                {
                    WriteEventLogEntry(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                finally
                {
                    // Setting this in finally lets OnStop's wait return even when the loop ended
                    // with an exception.
                    workerThreadEndedEvent.Set();
                }
            }))).Start();
        }

        protected override void OnStop()
        {
            workerThreadEndRequestedEvent.Set();
            // This wait has no timeout, so stopping lasts until any update that is running has
            // finished.
            workerThreadEndedEvent.WaitOne();

            base.OnStop();
        }
    }
}
