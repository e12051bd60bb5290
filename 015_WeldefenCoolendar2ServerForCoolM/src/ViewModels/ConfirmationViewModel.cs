/*
 * Holds the user's choice between keeping and deleting data, plus the command that starts
 * uninstallation. The two bool properties are radio-button views of a single DataUninstallation
 * value. The command asks for OK/Cancel confirmation and raises UninstallRequested only on OK;
 * MainWindowViewModel handles that event by starting the worker.
 */
using System;
using System.Windows.Input;

using Weldefen.Coolendar2InstallerApi;
using Weldefen.Coolendar2InstallerApi.SourceLibrary;
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels
{
	public class ConfirmationViewModel : ClosableViewModel
	{
		private DataUninstallation dataUninstallation;

		private DelegateCommand uninstallCommand;
		
		#region Constructors

		public ConfirmationViewModel(System.Windows.Threading.Dispatcher dispatcher)
			: base(dispatcher)
		{ }

		#endregion	// Constructors



		public DataUninstallation DataUninstallation
		{
			get { return this.dataUninstallation; }
			set
			{
				// Also raises change notification for both bool views, so both radio bindings
				// refresh whenever the choice changes.
				SetProperty(ref this.dataUninstallation, value,
					"DataUninstallation", "IsKeepDataUninstallation", "IsDeleteDataUninstallation");
			}
		}

		public bool IsKeepDataUninstallation
		{
			get { return this.DataUninstallation == DataUninstallation.Keep; }
			// Assigning false leaves the value unchanged, so only the button being checked changes
			// the choice; a radio button being unchecked cannot clear it.
			set { this.DataUninstallation = value ? DataUninstallation.Keep : this.DataUninstallation; }
		}

		public bool IsDeleteDataUninstallation
		{
			get { return this.DataUninstallation == DataUninstallation.Delete; }
			set { this.DataUninstallation = value ? DataUninstallation.Delete : this.DataUninstallation; }
		}

		public ICommand UninstallCommand
		{
			get
			{
				// Created lazily on first access; the same command instance is returned
				// afterwards.
				if (this.uninstallCommand == null)
				{
					this.uninstallCommand = new DelegateCommand(
						() =>
						{
							if (UIHelper.AskOkCancel(Properties.Resources.S_UninstallCoolendar2ServerQ,
								System.Windows.MessageBoxResult.Cancel) == System.Windows.MessageBoxResult.OK)
							{
								OnUninstallRequested();
							}
						});
				}

				return this.uninstallCommand;
			}
		}

		#region Events

		public event EventHandler UninstallRequested;
		protected virtual void OnUninstallRequested()
		{
			var handler = UninstallRequested;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		#endregion	// Events
	}
}
