/*
 * View model for the screen shown after a successful uninstall; it only passes the dispatcher
 * through to ClosableViewModel.
 */
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels
{
	public class CompletedViewModel : ClosableViewModel
	{
		#region Constructors

		public CompletedViewModel(System.Windows.Threading.Dispatcher dispatcher)
			: base(dispatcher)
		{ }

		#endregion	// Constructors
	}
}
