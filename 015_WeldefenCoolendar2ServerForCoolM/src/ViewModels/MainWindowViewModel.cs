/*
 * Drives the uninstaller through its stages: Confirmation, then Uninstallation, then Completed,
 * Canceled or Error. Each child view model is created lazily on first access and wired to this
 * object's events at that moment. The confirmation request starts the worker, and the worker's
 * outcome events choose the next stage. Every stage change also sets CloseMode. Every child's
 * close request is forwarded through OnCloseRequested, and App turns that into closing the window.
 */
using System;

using Weldefen.Coolendar2InstallerApi;
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels
{
	public class MainWindowViewModel : WindowViewModel
	{
		private UninstallerStage stage = UninstallerStage.Confirmation;

		private ConfirmationViewModel confirmationViewModel;
		private UninstallationViewModel uninstallationViewModel;
		private CanceledViewModel canceledViewModel;
		private CompletedViewModel completedViewModel;
		private ErrorViewModel errorViewModel;

		#region Constructors

		public MainWindowViewModel(System.Windows.Threading.Dispatcher dispatcher)
			: base(dispatcher)
		{ }

		#endregion	// Constructors



		#region Methods

		private void GoToErrorStage(Exception exception)
		{
			// Guards against a null exception because ApplyException would otherwise show an empty
			// message.
			if (exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			// The message is applied before the stage changes, so the error view already has its
			// text when it becomes visible.
			this.ErrorViewModel.ApplyException(exception);
			this.Stage = UninstallerStage.Error;
		}

		#endregion	// Methods



		public UninstallerStage Stage
		{
			get {  return this.stage; }
			set
			{
				// The switch runs only when SetProperty reports a change. All five Is*Stage names
				// are notified as well, so every stage-bound view updates together.
				if (this.SetProperty(ref this.stage, value,
					"Stage", "IsConfirmationStage", "IsCanceledStage", "IsUninstallationStage", "IsCompletedStage", "IsErrorStage"))
				{
					switch (this.stage)
					{
						case UninstallerStage.Confirmation:
							// The user may close freely before anything has been removed.
							this.CloseMode = WindowCloseMode.CanClose;
							break;

						case UninstallerStage.Uninstallation:
							// The window cannot be closed while the worker is modifying the
							// system.
							this.CloseMode = WindowCloseMode.CanNotClose;
							break;

						case UninstallerStage.Canceled:
						case UninstallerStage.Completed:
						case UninstallerStage.Error:
							// All three terminal stages share the Constrainted close mode.
							this.CloseMode = WindowCloseMode.Constrainted;
							break;

						default:
							throw new InvalidOperationException(string.Format("Unknown stage {0}.", stage));
					}
				}
			}
		}

		public bool IsConfirmationStage
		{
			get { return this.stage == UninstallerStage.Confirmation; }
			// Assigning false is ignored, so bindings that uncheck a stage cannot move the flow;
			// only true selects a stage.
			set { this.Stage = value ? UninstallerStage.Confirmation : this.Stage; }
		}

		public bool IsCanceledStage
		{
			get { return this.stage == UninstallerStage.Canceled; }
			set { this.Stage = value ? UninstallerStage.Canceled : this.Stage; }
		}

		public bool IsUninstallationStage
		{
			get { return this.stage == UninstallerStage.Uninstallation; }
			set { this.Stage = value ? UninstallerStage.Uninstallation : this.Stage; }
		}

		public bool IsCompletedStage
		{
			get { return this.stage == UninstallerStage.Completed; }
			set { this.Stage = value ? UninstallerStage.Completed : this.Stage; }
		}

		public bool IsErrorStage
		{
			get { return this.stage == UninstallerStage.Error; }
			set { this.Stage = value ? UninstallerStage.Error : this.Stage; }
		}
		
		public ConfirmationViewModel ConfirmationViewModel
		{
			get
			{
				if (this.confirmationViewModel == null)
				{
					this.confirmationViewModel = new ConfirmationViewModel(this.Dispatcher);
					// Switches to Uninstallation first, so closing is blocked before the worker
					// starts. It then passes the delete choice to the worker. StartAsync throws if
					// a run is already in progress.
					this.confirmationViewModel.UninstallRequested += (_, __) =>
					{
						this.Stage = UninstallerStage.Uninstallation;
						this.UninstallationViewModel.StartAsync(this.ConfirmationViewModel.IsDeleteDataUninstallation);
					};
					this.confirmationViewModel.CloseRequested += (_, __) => this.OnCloseRequested();
				}

				return this.confirmationViewModel;
			}
		}

		public UninstallationViewModel UninstallationViewModel
		{
			get
			{
				if (this.uninstallationViewModel == null)
				{
					this.uninstallationViewModel = new UninstallationViewModel(this.Dispatcher);
					// These handlers run on the dispatcher thread because UninstallationViewModel
					// raises its outcome events inside BeginInvoke.
					this.uninstallationViewModel.Completed += (_, __) => this.Stage = UninstallerStage.Completed;
					this.uninstallationViewModel.Error += (_, e) => this.GoToErrorStage(e.Exception);
					this.uninstallationViewModel.Canceled += (_, __) => this.Stage = UninstallerStage.Canceled;
				}

				return this.uninstallationViewModel;
			}
		}

		public CanceledViewModel CanceledViewModel
		{
			get
			{
				if (this.canceledViewModel == null)
				{
					this.canceledViewModel = new CanceledViewModel(this.Dispatcher);
					this.canceledViewModel.CloseRequested += (_, __) => this.OnCloseRequested();
				}

				return this.canceledViewModel;
			}
		}

		public CompletedViewModel CompletedViewModel
		{
			get
			{
				if (this.completedViewModel == null)
				{
					this.completedViewModel = new CompletedViewModel(this.Dispatcher);
					this.completedViewModel.CloseRequested += (_, __) => this.OnCloseRequested();
				}

				return this.completedViewModel;
			}
		}

		public ErrorViewModel ErrorViewModel
		{
			get
			{
				if (this.errorViewModel == null)
				{
					this.errorViewModel = new ErrorViewModel(this.Dispatcher);
					this.errorViewModel.CloseRequested += (_, __) => this.OnCloseRequested();
				}

				return this.errorViewModel;
			}
		}
	}
}
