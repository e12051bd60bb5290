namespace Weldefen.Coolendar2Api.WinServices {
    using System;
    using System.Diagnostics;
    using System.ServiceModel;
    using Weldefen.Coolendar2Api.WcfServices;

    /// <summary>
    /// Windows service that hosts Core and FileStorage while it runs.
    /// </summary>
    public class WinServiceBase : System.ServiceProcess.ServiceBase {
        private ServiceHost coreServiceHost;
        private ServiceHost fileStorageServiceHost;

        /// <summary>
        /// イベントログに書き込む
        /// </summary>
        public static void WriteEventLogEntry(string source, string message, EventLogEntryType type) {
            try {
                EventLog.WriteEntry(source, message, type);
            }
            catch (Exception) {
                // Without an event log (Mono on Linux) the entry goes to the standard error.
                Console.Error.WriteLine("{0} [{1}] {2}", source, type, message);
            }
        }

        /// <summary>
        /// イベントログに書き込む（サービス名をソースにする）
        /// </summary>
        protected virtual void WriteEventLogEntry(string message, EventLogEntryType type = EventLogEntryType.Information) {
            WinServiceBase.WriteEventLogEntry(this.ServiceName, message, type);
        }

        /// <summary>
        /// Opens both hosts. A start-up error from ExecutionContext is logged and the hosts still
        /// open, so callers receive it as the fatal-error fault.
        /// </summary>
        protected override void OnStart(string[] args) {
            if (ExecutionContext.FatalErrorMessage != null) {
                this.WriteEventLogEntry(ExecutionContext.FatalErrorMessage, EventLogEntryType.Error);
            }
            this.coreServiceHost = new CoreServiceHost();
            this.coreServiceHost.Open();
            this.fileStorageServiceHost = new FileStorageServiceHost();
            this.fileStorageServiceHost.Open();
        }//OnStart

        /// <summary>
        /// Closes both hosts.
        /// </summary>
        protected override void OnStop() {
            if (this.fileStorageServiceHost != null) {
                this.fileStorageServiceHost.Close();
                this.fileStorageServiceHost = null;
            }
            if (this.coreServiceHost != null) {
                this.coreServiceHost.Close();
                this.coreServiceHost = null;
            }
        }//OnStop
    }
}
