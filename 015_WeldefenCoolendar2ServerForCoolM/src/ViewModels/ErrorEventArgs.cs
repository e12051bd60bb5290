/*
 * Carries the exception from a failed uninstallation to Error handlers. The constructor rejects
 * null, so Exception is never null.
 */
using System;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels
{
	public class ErrorEventArgs : System.EventArgs
	{
		#region Constructors

		public ErrorEventArgs(Exception exception)
		{
			if (exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			this.Exception = exception;
		}

		#endregion	// Constructors

		#region Properties

		public Exception Exception { get; private set; }

		#endregion	// Properties
	}
}
