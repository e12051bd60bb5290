/*
 * Starts the uninstaller's WPF window: it sets the UI language from the current culture, creates
 * MainWindow with a MainWindowViewModel as its DataContext, and closes the window when the view
 * model raises CloseRequested. A half-second timer then keeps asking WPF to re-query every
 * command's CanExecute.
 */
using System;
using System.Windows;

using Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels;
using Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.Windows;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller
{
	public partial class App : Application
	{
		private System.Windows.Threading.DispatcherTimer halfSecondTimer;

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			// Overriding the default Language metadata makes bindings format numbers and dates
			// with the user's culture instead of the WPF default of en-US.
			FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
				new FrameworkPropertyMetadata(
					System.Windows.Markup.XmlLanguage.GetLanguage(
						System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

			MainWindow window = new MainWindow();

			MainWindowViewModel viewModel = new MainWindowViewModel(window.Dispatcher);
			viewModel.CloseRequested += (_, __) => window.Close();
			window.DataContext = viewModel;

			window.Show();

			this.halfSecondTimer = new System.Windows.Threading.DispatcherTimer();
			this.halfSecondTimer.Tick += new EventHandler(halfSecondTimer_Tick);
			this.halfSecondTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
			this.halfSecondTimer.Start();
		}

		void halfSecondTimer_Tick(object sender, EventArgs e)
		{
			// Runs every 500 ms, so a command whose CanExecute depends on state changed by the
			// background worker, such as cancel eligibility, is rechecked at least twice a second.
			System.Windows.Input.CommandManager.InvalidateRequerySuggested();
		}
	}
}
