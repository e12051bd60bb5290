/*
 * Runs the uninstallation on a thread-pool thread and reports progress and the outcome back to the
 * UI thread. StartAsync queues Uninstall, which first prepares; preparation is the only phase that
 * can be canceled. Uninstall then removes the MSI package, optionally deletes the data folder,
 * closes firewall ports, removes the HTTPS port certificate binding and removes the self-signed
 * certificate, in that order. Progress text is posted through BeginInvoke, and cancel requests
 * travel through a ManualResetEvent that the worker checks. When the run ends, exactly one of
 * Canceled, Error or Completed is raised on the dispatcher.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;

using Weldefen.Coolendar2InstallerApi;
using Weldefen.Coolendar2InstallerApi.Configuration;
using Weldefen.Coolendar2InstallerApi.SourceLibrary;
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels
{
	public class UninstallationViewModel : DispatcherViewModel
	{
		private bool isStarted;
		private string progressText;
		private DelegateCommand cancelCommand;

		/// <summary>
		/// Set by Cancel on the UI thread and waited on by the worker. It stays signaled until
		/// Reset is called.
		/// </summary>
		ManualResetEvent cancelRequestedEvent = new ManualResetEvent(false);
		/// <summary>
		/// True from StartAsync until preparation finishes; CanCancel reads it. Every write happens
		/// on the dispatcher thread.
		/// </summary>
		bool isInCancelableInstallation;

		#region Constructors

		public UninstallationViewModel(System.Windows.Threading.Dispatcher dispatcher)
			: base(dispatcher)
		{ }

		#endregion	// Constructors



		#region Properties

		public bool IsStarted
		{
			get { return this.isStarted; }
			set { this.SetProperty(ref this.isStarted, value, "IsStarted"); }
		}

		public string ProgressText
		{
			get { return this.progressText; }
			set { this.SetProperty(ref this.progressText, value, "ProgressText"); }
		}

		public ICommand CancelCommand
		{
			get
			{
				if (this.cancelCommand == null)
				{
					this.cancelCommand = new DelegateCommand(
						() => Cancel(),
						() => this.CanCancel());
				}

				return this.cancelCommand;
			}
		}

		#endregion	// Properties


		private void SetProgressTextNWaitCancel(string progressText)
		{
			this.BeginInvoke(() => this.ProgressText = progressText);
			// Waits up to 1000 ms and returns at once if Cancel has already set the event. The
			// confirmation is asked from the worker thread. Yes throws CanceledByUserException,
			// which StartAsync catches. No resets the event, so a later Cancel can ask again.
			if (this.cancelRequestedEvent.WaitOne(1000))
			{
				if (UIHelper.AskYesNo(Properties.Resources.S_CancelUninstallationQ) == System.Windows.MessageBoxResult.Yes)
				{
					throw new CanceledByUserException();
				}
				this.cancelRequestedEvent.Reset();
			}
		}

		private void SetProgressTextNSleep(string progressText)
		{
			this.BeginInvoke(() => this.ProgressText = progressText);
			// Pauses 500 ms so each step's text stays readable; these steps do not check for
			// cancellation.
			System.Threading.Thread.Sleep(500);
		}
		
		#region Uninstall Methods

		Coolendar2ServerInfoBase PrepareUninstallation()
		{
			this.SetProgressTextNWaitCancel(Properties.Resources.S_Preparing);

			var installedServerInfo = Coolendar2ServerForCoolMessengerInfo.Load();
			// A null from Load means no installed server was found, and it is reported as an error
			// rather than as a cancel.
			if (installedServerInfo == null)
			{
				throw new InvalidOperationException(Properties.Resources.UninstallationViewModel_S_NoInstalledCoolendar2Server);
			}

			return installedServerInfo;
		}

		void UninstallServer()
		{
			this.SetProgressTextNSleep(Properties.Resources.UninstallationViewModel_S_UninstallingCoolendar2Server);

			// uninstall MSI package
			string[] args = System.Environment.GetCommandLineArgs();
			// args[0] is the executable path, so exactly one extra argument is required: the
			// product code passed to UninstallMsi.
			if (args.Length != 2)
			{
				throw new InvalidOperationException(Properties.Resources.S_ProductCodeDoesNotExistInCommandLineArgument);
			}

			// A nonzero result throws and aborts every later step. The later steps, by contrast,
			// report their failures and carry on.
			if (Helper.UninstallMsi(args[1]) != 0)
			{
				throw new InvalidOperationException(Properties.Resources.S_FailedToUninstallCoolendar2ServerPackage);
			}
		}

		void DeleteData(Coolendar2ServerInfoBase installedServerInfo, bool isDeleteDataUninstallation)
		{
			// The Keep choice skips this step entirely, including its progress text.
			if (!isDeleteDataUninstallation) return;

			this.SetProgressTextNSleep(string.Format(Properties.Resources.UninstallationViewModel_S_DeletingDataFolder, installedServerInfo.GetDataFolderPath()));

			try
			{
				string dataFolderPath = installedServerInfo.GetDataFolderPath();
				if (dataFolderPath == null)
				{
					throw new InvalidOperationException(Properties.Resources.UninstallationViewModel_S_NoDataFolderInfoInAppSettings);
				}

				System.IO.Directory.Delete(dataFolderPath, true);
			}
			catch (Exception exception)
			{
				// A failure is shown to the user but does not stop the remaining steps.
				UIHelper.ShowError(string.Format(Properties.Resources.S_FailedToDeleteDataFolderWithTheCause,
					exception.Message));
			}
		}

		void UninstallFirewallOpenPorts(Coolendar2ServerInfoBase installedServerInfo)
		{
			this.SetProgressTextNSleep(Properties.Resources.UninstallationViewModel_S_ClosingPortsInFirewall);

			try
			{
				var coolendar2Address_HttpAppSetting = installedServerInfo.AppSettings.FirstOrDefault(p =>
					string.Compare(p.Name, "Coolendar2Address_Http", true) == 0);
				Uri httpUri = coolendar2Address_HttpAppSetting != null ? new Uri(coolendar2Address_HttpAppSetting.Value) : null;
				var coolendar2Address_HttpsAppSetting = installedServerInfo.AppSettings.FirstOrDefault(p =>
					string.Compare(p.Name, "Coolendar2Address_Https", true) == 0);
				Uri httpsUri = coolendar2Address_HttpsAppSetting != null ? new Uri(coolendar2Address_HttpsAppSetting.Value) : null;

				FirewallManager manager = new FirewallManager();
				if (httpUri != null)
				{
					manager.RemoveGloballyOpenPort(httpUri.Port);
				}
				if (httpsUri != null)
				{
					manager.RemoveGloballyOpenPort(httpsUri.Port);
				}
			}
			catch (Exception exception)
			{
				// Firewall failures are only written to the event log; no message box is shown.
				Helper.WriteEventLogEntry("Coolendar2ServerForCoolMessenger", string.Format(Properties.Resources.S_FailedToClosePortsInFirewallWithTheCause, exception.Message),
					System.Diagnostics.EventLogEntryType.Error);
			}
		}

		void UninstallPortCertificateBinding(Coolendar2ServerInfoBase installedServerInfo)
		{
			this.SetProgressTextNSleep(Properties.Resources.UninstallationViewModel_S_UninstallingPortCertificateBinding);

			try
			{
				var coolendar2Address_HttpsAppSetting = installedServerInfo.AppSettings.FirstOrDefault(p =>
					string.Compare(p.Name, "Coolendar2Address_Https", true) == 0);
				// Returning here skips binding removal when no HTTPS address is configured.
				if (coolendar2Address_HttpsAppSetting == null) return;	// not installed

				Uri coolendar2Address_Https = new Uri(coolendar2Address_HttpsAppSetting.Value);

				// The binding is identified by the host and port of the configured HTTPS address.
				CertificateManager.RemovePortCertificateBinding(coolendar2Address_Https.Host, coolendar2Address_Https.Port);
			}
			catch (Exception exception)
			{
				UIHelper.ShowError(string.Format(Properties.Resources.S_FailedToUninstallPortCertificateBindingWithTheCause,
					exception.Message));
			}
		}

		void UninstallSelfSignedCertificate()
		{
			this.SetProgressTextNSleep(Properties.Resources.UninstallationViewModel_S_UninstallingSelfSignedCertificate);

			try
			{
				CertificateManager.RemoveCertificate("CN=MelmemexCoolendar2ServerforCoolMessenger");
			}
			catch (Exception exception)
			{
				UIHelper.ShowError(string.Format(Properties.Resources.S_FailedToDeleteSelfSignedCertificateWithTheCause, exception.Message));
			}
		}

		void Uninstall(bool isDeleteDataUninstallation)
		{
			var installedServerInfo = this.PrepareUninstallation();

			// Posted to the UI thread once preparation succeeds, which disables Cancel for the
			// irreversible steps.
			this.BeginInvoke(() => this.isInCancelableInstallation = false);

			this.UninstallServer();
			this.DeleteData(installedServerInfo, isDeleteDataUninstallation);
			this.UninstallFirewallOpenPorts(installedServerInfo);
			this.UninstallPortCertificateBinding(installedServerInfo);
			this.UninstallSelfSignedCertificate();
		}

		public void StartAsync(bool isDeleteDataUninstallation)
		{
			// Only one run is allowed at a time; IsStarted is cleared in the completion callback.
			if (this.IsStarted)
			{
				throw new InvalidOperationException("The uninstallation is already started.");
			}

			this.IsStarted = true;
			this.isInCancelableInstallation = true;
			this.ProgressText = Properties.Resources.S_Preparing;
			// Clears any cancel signal left over from an earlier request.
			this.cancelRequestedEvent.Reset();

			ThreadPool.QueueUserWorkItem(s =>
			{
				bool isCanceled = false;
				Exception exception = null;
				try
				{
					this.Uninstall(isDeleteDataUninstallation);
				}
				catch (CanceledByUserException)
				{
					isCanceled = true;
				}
				catch (Exception e)
				{
					exception = e;
				}

				// Results are marshaled back to the dispatcher, so the outcome events and property
				// changes happen on the UI thread.
				this.BeginInvoke(() =>
				{
					this.IsStarted = false;
					this.isInCancelableInstallation = false;
					this.ProgressText = Properties.Resources.UninstallationViewModel_S_UninstallationEnded;
					if (isCanceled)
					{
						this.OnCanceled();
					}
					else if (exception != null)
					{
						this.OnError(exception);
					}
					else
					{
						this.OnCompleted();
					}
				});
			});
		}

		#endregion	// Uninstall Methods
		
		#region Command Handlers

		public bool CanCancel() { return this.IsStarted && isInCancelableInstallation; }
		public void Cancel()
		{
			// Makes Cancel a no-op before the run starts and after preparation, matching
			// CanExecute.
			if (!this.CanCancel()) return;

			this.cancelRequestedEvent.Set();
		}

		#endregion	// Command Handlers

		#region Events

		public event EventHandler Completed;
		protected virtual void OnCompleted()
		{
			var handler = Completed;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		public event EventHandler<ErrorEventArgs> Error;
		protected virtual void OnError(Exception e)
		{
			var handler = Error;
			if (handler != null)
			{
				handler(this, new ErrorEventArgs(e));
			}
		}

		public event EventHandler Canceled;
		protected virtual void OnCanceled()
		{
			var handler = Canceled;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		#endregion	// Events

	}
}
