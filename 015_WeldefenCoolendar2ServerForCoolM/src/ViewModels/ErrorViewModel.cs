/*
 * Holds the message shown on the error screen; MainWindowViewModel fills it through ApplyException
 * before switching to the error stage.
 */
using System;

using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels
{
	public class ErrorViewModel : ClosableViewModel
	{
		private string errorText;

		#region Constructors

		public ErrorViewModel(System.Windows.Threading.Dispatcher dispatcher)
			: base(dispatcher)
		{ }

		#endregion	// Constructors



		public string ErrorText
		{
			get { return this.errorText; }
			private set { this.SetProperty(ref this.errorText, value, "ErrorText"); }
		}


		#region Methods

		public void ApplyException(Exception exception = null)
		{
			// A null exception sets the text to an empty string rather than null.
			this.ErrorText = exception != null ? exception.Message : "";
		}

		#endregion	// Methods
	}
}
