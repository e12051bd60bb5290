/*
 * Runs an installer wizard as a state machine. The Stage property holds the current page, raises
 * change notifications for itself and for every Is…Stage flag, and sets how the window may be
 * closed. Each page view model is created the first time it is read, and its events are attached
 * then to move Stage forward or back, or to close the window. The flow runs from welcome to an
 * asynchronous investigation, and InvestigationViewModel_Completed routes the result to
 * already-installed, missing-software, error or terms. From terms it goes through optional
 * connection string input, install path and data folder path to installation. The installation
 * start reads the results and choices kept by the earlier page view models.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi;
using Weldefen.Coolendar2InstallerApi.Configuration;
using Weldefen.Coolendar2InstallerApi.ViewModels;
using Weldefen.Coolendar2ServerForCoolMessenger.Installer.Properties;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
	public class MainWindowViewModel : WindowViewModel
	{
		public MainWindowViewModel(Dispatcher dispatcher) : base(dispatcher) { }


		/// <summary>
		/// Backing field for Stage. The shown code writes it only through the Stage setter, so the
		/// close mode and the flag notifications stay consistent with it.
		/// </summary>
		private InstallerStage stage;

		/// <summary>
		/// Gets or sets the installer stage.
		/// </summary>
		public InstallerStage Stage
		{
			get { return stage; }
			set
			{
				// Every flag name is passed, so bindings re-read all Is…Stage flags on each
				// change. The close mode is recomputed only when SetProperty returns true.
				if (SetProperty(ref stage, value, "Stage", "IsWelcomeStage", "IsInvestigationStage", "IsTermsStage", "IsCanceledStage", "IsAlreadyInstalledStage", "IsRequiredSoftwareIsMissingStage", "IsConnectionStringInputStage", "IsPathSelectionStage", "IsDataFolderPathSelectionStage", "IsInstallationStage", "IsCompletedStage", "IsErrorStage"))
				{
					// Pages that wait for user input can be cancelled. Investigation and
					// installation cannot be closed while they run. End pages may close freely. A
					// stage without a case here makes the setter throw after the field has already
					// been assigned.
					switch (stage)
					{
						case InstallerStage.Welcome:
						case InstallerStage.Terms:
						case InstallerStage.ConnectionStringInput:
						case InstallerStage.PathSelection:
						case InstallerStage.DataFolderPathSelection:
							CloseMode = WindowCloseMode.NormalCancellable;
							break;
						case InstallerStage.Investigation:
						case InstallerStage.Installation:
							CloseMode = WindowCloseMode.Impossible;
							break;
						case InstallerStage.Canceled:
						case InstallerStage.AlreadyInstalled:
						case InstallerStage.RequiredSoftwareIsMissing:
						case InstallerStage.Completed:
						case InstallerStage.Error:
							CloseMode = WindowCloseMode.AllowedToClose;
							break;
						default: throw new InvalidOperationException(string.Format("Unknown stage {0}.", stage));
					}
				}
			}
		}

		/// <summary>
		/// Each flag setter switches to its stage only when given true. Given false, it reassigns
		/// the current Stage, which changes nothing.
		/// </summary>
		public bool IsWelcomeStage
		{
			get { return stage == InstallerStage.Welcome; }
			set { Stage = value ? InstallerStage.Welcome : Stage; }
		}

		public bool IsInvestigationStage
		{
			get { return stage == InstallerStage.Investigation; }
			set { Stage = value ? InstallerStage.Investigation : Stage; }
		}

		public bool IsTermsStage
		{
			get { return stage == InstallerStage.Terms; }
			set { Stage = value ? InstallerStage.Terms : Stage; }
		}

		public bool IsCanceledStage
		{
			get { return stage == InstallerStage.Canceled; }
			set { Stage = value ? InstallerStage.Canceled : Stage; }
		}

		public bool IsAlreadyInstalledStage
		{
			get { return stage == InstallerStage.AlreadyInstalled; }
			set { Stage = value ? InstallerStage.AlreadyInstalled : Stage; }
		}

		public bool IsRequiredSoftwareIsMissingStage
		{
			get { return stage == InstallerStage.RequiredSoftwareIsMissing; }
			set { Stage = value ? InstallerStage.RequiredSoftwareIsMissing : Stage; }
		}

		public bool IsConnectionStringInputStage
		{
			get { return stage == InstallerStage.ConnectionStringInput; }
			set { Stage = value ? InstallerStage.ConnectionStringInput : Stage; }
		}

		public bool IsPathSelectionStage
		{
			get { return stage == InstallerStage.PathSelection; }
			set { Stage = value ? InstallerStage.PathSelection : Stage; }
		}

		public bool IsDataFolderPathSelectionStage
		{
			get { return stage == InstallerStage.DataFolderPathSelection; }
			set { Stage = value ? InstallerStage.DataFolderPathSelection : Stage; }
		}

		public bool IsInstallationStage
		{
			get { return stage == InstallerStage.Installation; }
			set { Stage = value ? InstallerStage.Installation : Stage; }
		}

		public bool IsCompletedStage
		{
			get { return stage == InstallerStage.Completed; }
			set { Stage = value ? InstallerStage.Completed : Stage; }
		}

		public bool IsErrorStage
		{
			get { return stage == InstallerStage.Error; }
			set { Stage = value ? InstallerStage.Error : Stage; }
		}


		private WelcomeViewModel welcomeViewModel;

		/// <summary>
		/// Gets the weclome page view model.
		/// </summary>
		public WelcomeViewModel WelcomeViewModel
		{
			get
			{
				if (welcomeViewModel == null)
				{
					// The instance is created on first read, so its handlers are attached exactly
					// once and later reads return the same object.
					welcomeViewModel = new WelcomeViewModel(Dispatcher);

					welcomeViewModel.NextRequested += delegate(object _, EventArgs __)
					{
						// Stage is set before the investigation starts, so the window is already
						// in the Impossible close mode while it runs.
						Stage = InstallerStage.Investigation;
						// Reading InvestigationViewModel here creates it and attaches its
						// Completed, Error and Canceled handlers before StartAsync, so its outcome
						// reaches this class.
						InvestigationViewModel.StartAsync();
					};
					welcomeViewModel.CloseRequested += delegate(object _, EventArgs __)
					{
						OnCloseRequested();
					};
				}

				return welcomeViewModel;
			}
		}


		private InvestigationViewModel investigationViewModel;

		/// <summary>
		/// Gets the investigation page view model.
		/// </summary>
		public InvestigationViewModel InvestigationViewModel
		{
			get
			{
				if (investigationViewModel == null)
				{
					investigationViewModel = new InvestigationViewModel(Dispatcher);

					// Completion uses a named handler because it holds the routing logic that
					// decides the next page.
					investigationViewModel.Completed += InvestigationViewModel_Completed;
					investigationViewModel.Error += delegate(object _, ErrorEventArgs e)
					{
						GoToErrorStage(e.Exception);
					};
					investigationViewModel.Canceled += delegate(object _, EventArgs __)
					{
						Stage = InstallerStage.Canceled;
					};
				}

				return investigationViewModel;
			}
		}


		private TermsViewModel termsViewModel;

		/// <summary>
		/// Gets the terms page view model.
		/// </summary>
		public TermsViewModel TermsViewModel
		{
			get
			{
				if (termsViewModel == null)
				{
					termsViewModel = new TermsViewModel(Dispatcher);

					termsViewModel.NextRequested += delegate(object _, EventArgs __)
					{
						// The connection string page is shown only when
						// IsConnectionStringInputRequired holds. The completion handler used the
						// same test to set the path page's IsPreviousAvailable.
						Stage = IsConnectionStringInputRequired() ? InstallerStage.ConnectionStringInput : InstallerStage.PathSelection;
					};
					termsViewModel.CloseRequested += delegate(object _, EventArgs __)
					{
						OnCloseRequested();
					};
				}

				return termsViewModel;
			}
		}


		private CanceledViewModel canceledViewModel;

		/// <summary>
		/// Gets the canceled page view model.
		/// </summary>
		public CanceledViewModel CanceledViewModel
		{
			get
			{
				if (canceledViewModel == null)
				{
					canceledViewModel = new CanceledViewModel(Dispatcher);

					canceledViewModel.CloseRequested += delegate(object _, EventArgs __)
					{
						OnCloseRequested();
					};
				}

				return canceledViewModel;
			}
		}


		private AlreadyInstalledViewModel alreadyInstalledViewModel;

		/// <summary>
		/// Gets the already installed page view model.
		/// </summary>
		public AlreadyInstalledViewModel AlreadyInstalledViewModel
		{
			get
			{
				if (alreadyInstalledViewModel == null)
				{
					alreadyInstalledViewModel = new AlreadyInstalledViewModel(Dispatcher);

					alreadyInstalledViewModel.CloseRequested += delegate(object _, EventArgs __)
					{
						OnCloseRequested();
					};
				}

				return alreadyInstalledViewModel;
			}
		}


		private RequiredSoftwareIsMissingViewModel requiredSoftwareIsMissingViewModel;

		/// <summary>
		/// Gets the required software is missing view model.
		/// </summary>
		public RequiredSoftwareIsMissingViewModel RequiredSoftwareIsMissingViewModel
		{
			get
			{
				if (requiredSoftwareIsMissingViewModel == null)
				{
					requiredSoftwareIsMissingViewModel = new RequiredSoftwareIsMissingViewModel(Dispatcher);

					requiredSoftwareIsMissingViewModel.CloseRequested += delegate(object _, EventArgs __)
					{
						OnCloseRequested();
					};
				}

				return requiredSoftwareIsMissingViewModel;
			}
		}


		private ConnectionStringInputViewModel connectionStringInputViewModel;

		/// <summary>
		/// Gets the connection string input page view model.
		/// </summary>
		public ConnectionStringInputViewModel ConnectionStringInputViewModel
		{
			get
			{
				if (connectionStringInputViewModel == null)
				{
					connectionStringInputViewModel = new ConnectionStringInputViewModel(Dispatcher);

					connectionStringInputViewModel.NextRequested += delegate(object _, EventArgs __)
					{
						Stage = InstallerStage.PathSelection;
					};
					connectionStringInputViewModel.CloseRequested += delegate(object _, EventArgs __)
					{
						OnCloseRequested();
					};
				}

				return connectionStringInputViewModel;
			}
		}


		private PathSelectionViewModel pathSelectionViewModel;

		/// <summary>
		/// Gets the path selection page view model.
		/// </summary>
		public PathSelectionViewModel PathSelectionViewModel
		{
			get
			{
				if (pathSelectionViewModel == null)
				{
					pathSelectionViewModel = new PathSelectionViewModel(Dispatcher);

					pathSelectionViewModel.NextRequested += delegate(object _, EventArgs __)
					{
						Stage = InstallerStage.DataFolderPathSelection;
					};
					pathSelectionViewModel.PreviousRequested += delegate(object _, EventArgs __)
					{
						// Going back always targets ConnectionStringInput. The completion handler
						// enables Previous only when that page is part of the flow.
						Stage = InstallerStage.ConnectionStringInput;
					};
					pathSelectionViewModel.CloseRequested += delegate(object _, EventArgs __)
					{
						OnCloseRequested();
					};
				}

				return pathSelectionViewModel;
			}
		}


		private DataFolderPathSelectionViewModel dataFolderPathSelectionViewModel;

		/// <summary>
		/// Gets the data folder path selection page view model.
		/// </summary>
		public DataFolderPathSelectionViewModel DataFolderPathSelectionViewModel
		{
			get
			{
				if (dataFolderPathSelectionViewModel == null)
				{
					dataFolderPathSelectionViewModel = new DataFolderPathSelectionViewModel(Dispatcher);

					// Install requests go through
					// DataFolderPathSelectionViewModel_InstallRequested, which validates the paths
					// before the stage changes.
					dataFolderPathSelectionViewModel.InstallRequested += DataFolderPathSelectionViewModel_InstallRequested;
					dataFolderPathSelectionViewModel.PreviousRequested += delegate(object _, EventArgs __)
					{
						Stage = InstallerStage.PathSelection;
					};
					dataFolderPathSelectionViewModel.CloseRequested += delegate(object _, EventArgs __)
					{
						OnCloseRequested();
					};
				}

				return dataFolderPathSelectionViewModel;
			}
		}


		private InstallationViewModel installationViewModel;

		/// <summary>
		/// Gets the installation page view model.
		/// </summary>
		public InstallationViewModel InstallationViewModel
		{
			get
			{
				if (installationViewModel == null)
				{
					installationViewModel = new InstallationViewModel(Dispatcher);

					installationViewModel.Completed += delegate(object _, EventArgs __)
					{
						Stage = InstallerStage.Completed;
					};
					installationViewModel.Error += delegate(object _, ErrorEventArgs e)
					{
						GoToErrorStage(e.Exception);
					};
					installationViewModel.Canceled += delegate(object _, EventArgs __)
					{
						Stage = InstallerStage.Canceled;
					};
				}

				return installationViewModel;
			}
		}


		private CompletedViewModel completedViewModel;

		/// <summary>
		/// Gets the completed page view model.
		/// </summary>
		public CompletedViewModel CompletedViewModel
		{
			get
			{
				if (completedViewModel == null)
				{
					completedViewModel = new CompletedViewModel(Dispatcher);

					completedViewModel.CloseRequested += delegate(object _, EventArgs __)
					{
						OnCloseRequested();
					};
				}

				return completedViewModel;
			}
		}


		private ErrorViewModel errorViewModel;

		/// <summary>
		/// Gets the error page view model.
		/// </summary>
		public ErrorViewModel ErrorViewModel
		{
			get
			{
				if (errorViewModel == null)
				{
					errorViewModel = new ErrorViewModel(Dispatcher);

					errorViewModel.CloseRequested += delegate(object _, EventArgs __)
					{
						OnCloseRequested();
					};
				}

				return errorViewModel;
			}
		}


		/// <summary>
		/// The exception is applied before switching stages, so the error page already holds its
		/// details when it becomes visible.
		/// </summary>
		private void GoToErrorStage(Exception exception)
		{
			if (exception == null) { throw new ArgumentNullException("exception"); }

			ErrorViewModel.ApplyException(exception);
			Stage = InstallerStage.Error;
		}


		/// <summary>
		/// Input is needed only for a fresh install, meaning no existing server info, over a Cool
		/// server whose database is SQL Server. The handler below calls this only after a null Cool
		/// server info has already been routed to the missing-software page.
		/// </summary>
		private bool IsConnectionStringInputRequired()
		{
			var installedServerInfo = InvestigationViewModel.InstalledServerInfo;
			var installedCoolServerInfo = InvestigationViewModel.InstalledCoolServerInfo;
			return (installedServerInfo == null) && installedCoolServerInfo.IsUsingSqlServer;
		}


		/// <summary>
		/// The checks run in order, and the first one that fails picks the stage and returns. If
		/// all pass, the later pages are prefilled and the wizard moves to Terms.
		/// </summary>
		private void InvestigationViewModel_Completed(object sender, EventArgs e)
		{
			var serverVersion = InvestigationViewModel.ServerVersion;
			var installedServerInfo = InvestigationViewModel.InstalledServerInfo;
			var installedCoolServerInfo = InvestigationViewModel.InstalledCoolServerInfo;

			// Versions compare component by component. If the installed version is 2.1 and the
			// package is 2.0, the AlreadyInstalled page is shown. If the installed version is 1.9,
			// the flow continues as an upgrade.
			if ((installedServerInfo != null) && (installedServerInfo.Version >= serverVersion))
			{
				AlreadyInstalledViewModel.InstalledVersion = installedServerInfo.Version;

				Stage = InstallerStage.AlreadyInstalled;
				return;
			}


			// A Cool server that is absent or below 5.9.2 counts as missing software. For example,
			// 5.9.1 fails and 5.10.0 passes, because 10 > 9 in the minor component.
			var minimumCoolServerVersion = new Version(5, 9, 2);
			if ((installedCoolServerInfo == null) || (installedCoolServerInfo.Version < minimumCoolServerVersion))
			{
				RequiredSoftwareIsMissingViewModel.MinimumCoolServerVersion = minimumCoolServerVersion;

				Stage = InstallerStage.RequiredSoftwareIsMissing;
				return;
			}

			// The licence check comes after the version check, so an outdated server reports
			// missing software rather than a licence error.
			if (!installedCoolServerInfo.IsCoolendar2Licensed)
			{
				GoToErrorStage(new InvalidOperationException(Properties.Resources.MainWindowViewModel_S_CoolServerOrCoolendar2ServerIsNotLicensed));
				return;
			}


			// Only SQL Server and SQL CE databases are accepted. Any other backend ends on the
			// error page.
			if (!installedCoolServerInfo.IsUsingSqlServer && !installedCoolServerInfo.IsUsingSqlCe)
			{
				GoToErrorStage(new InvalidOperationException(Properties.Resources.S_SqlServerOrSqlCe4CoolServerDatabaseIsOnlySupported));
				return;
			}

			// For SQL CE, the connection string's data source must be non-blank and must name a
			// file that exists. Either failure goes to the error page with its own message.
			if (installedCoolServerInfo.IsUsingSqlCe)
			{
				var filePath = ConnectionString.GetDataSourceFromSqlCeOleDbConnectionString(installedCoolServerInfo.ConnectionString);

				if (String.IsNullOrWhiteSpace(filePath))
				{
					GoToErrorStage(new InvalidOperationException(Properties.Resources.S_CoolMessengerConnectionStringDoesNotContainDataSource));
					return;
				}
				else if (!File.Exists(filePath))
				{
					GoToErrorStage(new InvalidOperationException(String.Format(Properties.Resources.S_TheCoolMessengerDatabaseFileDoesNotExist, filePath)));
					return;
				}
			}


			// This one test sets the suggested connection string and whether the path page offers
			// Previous. A converted connection string is suggested only when the page will be
			// shown; otherwise it is cleared to null.
			if (IsConnectionStringInputRequired())
			{
				ConnectionStringInputViewModel.ConnectionString = ConnectionString.ConvertSqlServerAdoConnectionStringToApproximatedSqlConnectionString(installedCoolServerInfo.ConnectionString);

				PathSelectionViewModel.IsPreviousAvailable = true;
			}
			else
			{
				ConnectionStringInputViewModel.ConnectionString = null;

				PathSelectionViewModel.IsPreviousAvailable = false;
			}


			// An upgrade keeps the existing install path, and a fresh install starts from the
			// default path.
			PathSelectionViewModel.Path = (installedServerInfo != null) ? installedServerInfo.Path : Coolendar2ServerForCoolMessengerInfo.DefaultInstallationFolderPath;

			// The existing data folder comes from the app setting matched by case-insensitive
			// name. With no existing install or no such setting, the default data folder is used.
			var dataFolderPathAppSetting = (installedServerInfo != null) ? installedServerInfo.AppSettings.FirstOrDefault(p => String.Compare(p.Name, "Coolendar2Data_Path", true) == 0) : null;
			DataFolderPathSelectionViewModel.DataFolderPath = (dataFolderPathAppSetting != null) ? dataFolderPathAppSetting.Value : Coolendar2ServerForCoolMessengerInfo.DefaultDataFolderPath;


			// Every check passed, so the wizard continues to the terms page.
			Stage = InstallerStage.Terms;
		}


		private void DataFolderPathSelectionViewModel_InstallRequested(object sender, EventArgs e)
		{
			// The comparison ignores case, so "C:\App" and "c:\app" are rejected as the same. The
			// error is shown and the stage stays on the data folder page.
			if (String.Compare(PathSelectionViewModel.Path, DataFolderPathSelectionViewModel.DataFolderPath, true) == 0)
			{
				UIHelper.ShowError(String.Format(Properties.Resources.MainWindowViewModel_S_InstallPathNDataFolderPathMustNotBeTheSame, PathSelectionViewModel.Path, DataFolderPathSelectionViewModel.DataFolderPath));
				return;
			}


			// The stage is set before the installation starts, so closing is already impossible
			// when the work begins.
			Stage = InstallerStage.Installation;

			// Investigation results, both chosen paths and the connection string are passed
			// together. The connection string is null when its input page was skipped.
			InstallationViewModel.StartAsync(InvestigationViewModel.ServerDbSchemaVersion, PathSelectionViewModel.Path, DataFolderPathSelectionViewModel.DataFolderPath, InvestigationViewModel.InstalledCoolServerInfo, InvestigationViewModel.InstalledServerInfo, ConnectionStringInputViewModel.ConnectionString);
		}
	}
}
