/*
 * Gathers, on a thread-pool thread, the versions this package ships and what is already installed,
 * then reports the outcome as one of three events. StartAsync queues the work, and Investigate
 * runs three steps in a fixed order. Each step first posts a progress text and pauses to check the
 * shared reset event that Cancel sets. The results stay in local variables until a dispatcher
 * callback runs. That callback clears IsStarted and then raises Canceled, raises Error, or copies
 * the four values into the properties and raises Completed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi;
using Weldefen.Coolendar2InstallerApi.Configuration;
using Weldefen.Coolendar2InstallerApi.SourceLibrary;
using Weldefen.Coolendar2InstallerApi.ViewModels;
using Weldefen.Coolendar2ServerForCoolMessenger.Installer.Properties;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    public class InvestigationViewModel : DispatcherViewModel
    {
        /// <summary>
        /// Set by Cancel and checked by SetProgressTextNWaitCancel. It is a manual-reset event, so
        /// a request stays set until the worker answers it or StartAsync clears it.
        /// </summary>
        private readonly ManualResetEvent cancelRequestedEvent = new ManualResetEvent(false);
        private bool isStarted;
        private string progressText;
        private DelegateCommand cancelCommand;

        public InvestigationViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public Version ServerVersion { get; private set; }
        public Version ServerDbSchemaVersion { get; private set; }
        public Coolendar2ServerForCoolMessengerInfo InstalledServerInfo { get; private set; }
        public CoolServerInfo InstalledCoolServerInfo { get; private set; }

        public bool IsStarted
        {
            get { return isStarted; }
            set { SetProperty(ref isStarted, value, "IsStarted"); }
        }

        public string ProgressText
        {
            get { return progressText; }
            set { SetProperty(ref progressText, value, "ProgressText"); }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(
                        Cancel,
                        CanCancel
                        );
                }

                return cancelCommand;
            }
        }

        /// <summary>
        /// Each call blocks the worker for up to one second, because WaitOne returns false after
        /// 1000 ms if no cancel came. A run of three steps therefore takes at least about three
        /// seconds. If a cancel did come, a Yes answer throws CanceledByUserException, which
        /// StartAsync turns into Canceled. Any other answer clears the event and the step goes on.
        /// </summary>
        private void SetProgressTextNWaitCancel(string progressText)
        {
            // This runs on the worker thread, so the text is handed to BeginInvoke at Loaded
            // priority instead of being set directly.
            BeginInvoke(new Action(() => ProgressText = progressText), DispatcherPriority.Loaded);
            if (cancelRequestedEvent.WaitOne(1000))
            {
                if (UIHelper.AskYesNo(Weldefen.Coolendar2ServerForCoolMessenger.Installer.Properties.Resources.S_CancelInstallationQ) == MessageBoxResult.Yes)
                    throw new CanceledByUserException();
                cancelRequestedEvent.Reset();
            }
        }

        /// <summary>
        /// Both files are looked up beside the executing assembly, not in the current directory,
        /// and only their first line is read; a first line of 1.2.3 gives Version 1.2.3.
        /// </summary>
        private void InvestigateMetadata(out Version serverVersion, out Version serverDbSchemaVersion)
        {
            SetProgressTextNWaitCancel(Resources.InvestigationViewModel_S_InvestigatingMetadata);
            var path = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "ver.txt"
                );
            if (!File.Exists(path))
                throw new InvalidOperationException(Resources.S_VersionFileDoesNotExist);
            // An empty file makes ReadLine return null, so Version.Parse throws. That, and bad
            // text such as 1.x, is caught and rethrown with the localized message and the original
            // exception as the inner exception.
            try
            {
                using (var streamReader = new StreamReader(path))
                    serverVersion = Version.Parse(streamReader.ReadLine());
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(Resources.S_VersionFileIsNotValid, exception);
            }


            // The database schema version follows the same pattern, with its own messages for a
            // missing or invalid file.
            path = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "dbschemaver.txt"
                );
            if (!File.Exists(path))
                throw new InvalidOperationException(Resources.S_DbSchemaVersionFileDoesNotExist);
            try
            {
                using (var streamReader = new StreamReader(path))
                    serverDbSchemaVersion = Version.Parse(streamReader.ReadLine());
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(Resources.S_DbSchemaVersionFileIsNotValid, exception);
            }
        }

        private void InvestigateInstalledServerInfo(out Coolendar2ServerForCoolMessengerInfo installedServerInfo)
        {
            SetProgressTextNWaitCancel(Resources.InvestigationViewModel_S_InvestigatingInstalledCoolendar2Server);
            installedServerInfo = Coolendar2ServerForCoolMessengerInfo.Load();
        }

        private void InvestigateInstalledCoolServerInfo(out CoolServerInfo installedCoolServerInfo)
        {
            SetProgressTextNWaitCancel(Resources.InvestigationViewModel_S_InvestigatingInstalledCoolServer);
            installedCoolServerInfo = CoolServerInfo.Load();
        }

        private void Investigate(out Version serverVersion, out Version dbSchemaVersion,
            out Coolendar2ServerForCoolMessengerInfo installedServerInfo,
            out CoolServerInfo installedCoolServerInfo)
        {
            // Metadata is checked first, so a missing or bad version file ends the run before
            // either installed-info lookup starts.
            InvestigateMetadata(out serverVersion, out dbSchemaVersion);
            InvestigateInstalledServerInfo(out installedServerInfo);
            InvestigateInstalledCoolServerInfo(out installedCoolServerInfo);
        }

        public void StartAsync()
        {
            // A second call while a run is active is ignored, so two workers never share the
            // cancel event.
            if (IsStarted)
                return;
            IsStarted = true;
            ProgressText = Resources.S_Preparing;
            // Clears a cancel left from an earlier run. A Cancel that arrives after the last
            // step's wait is never seen by the worker and is cleared here on the next start.
            cancelRequestedEvent.Reset();
            ThreadPool.QueueUserWorkItem(
                s =>
                {
                    // The outcome is kept in locals captured by the callback. The public
                    // properties change only on success, so after a cancel or an error they keep
                    // their earlier values.
                    Version serverVersion = null, serverDbSchemaVersion = null;
                    Coolendar2ServerForCoolMessengerInfo serverInfo = null;
                    CoolServerInfo coolServerInfo = null;
                    bool isCanceled = false;
                    Exception exception = null;
                    try
                    {
                        Investigate(
                            out serverVersion,
                            out serverDbSchemaVersion,
                            out serverInfo,
                            out coolServerInfo
                            );
                    }
                    catch (CanceledByUserException)
                    {
                        // A user cancel is kept apart from real failures so that it raises
                        // Canceled rather than Error.
                        isCanceled = true;
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    BeginInvoke(
                        new Action(() =>
                        {
                            // IsStarted is cleared before any event is raised, so a handler may
                            // call StartAsync again.
                            IsStarted = false;
                            ProgressText = Resources.InvestigationViewModel_S_InvestigationEnded;
                            // Only one of the two flags can be set, because each catch sets just
                            // its own.
                            if (isCanceled)
                            {
                                OnCanceled();
                                return;
                            }
                            if (exception != null)
                            {
                                OnError(exception);
                                return;
                            }
                            ServerVersion = serverVersion;
                            ServerDbSchemaVersion = serverDbSchemaVersion;
                            InstalledServerInfo = serverInfo;
                            InstalledCoolServerInfo = coolServerInfo;
                            OnCompleted();
                        }),
                        DispatcherPriority.Loaded
                        );
                }
                );
        }

        public bool CanCancel()
        {
            // Cancelling only means something while the worker runs; CancelCommand uses this as
            // its condition.
            return IsStarted;
        }

        public void Cancel()
        {
            if (!CanCancel())
                return;
            // This only signals. The worker notices it at its next progress step, up to one second
            // later.
            cancelRequestedEvent.Set();
        }

        public event EventHandler Completed;

        protected virtual void OnCompleted()
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot cause a NullReferenceException; OnError and OnCanceled use the same
            // pattern.
            var eventHandler = Completed;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        public event EventHandler<ErrorEventArgs> Error;

        protected virtual void OnError(Exception e)
        {
            var eventHandler = Error;
            if (eventHandler != null)
                eventHandler(this, new ErrorEventArgs(e));
        }

        public event EventHandler Canceled;

        protected virtual void OnCanceled()
        {
            var eventHandler = Canceled;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }
    }
}
