/*
 * View model for the screen shown after the user cancels; it only passes the dispatcher through to
 * ClosableViewModel.
 */
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels
{
	public class CanceledViewModel : ClosableViewModel
	{
		#region Constructors

		public CanceledViewModel(System.Windows.Threading.Dispatcher dispatcher)
			: base(dispatcher)
		{ }

		#endregion	// Constructors
	}
}
