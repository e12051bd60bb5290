using System;
using System.Windows;
using System.Windows.Threading;
using Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels;
using Weldefen.Coolendar2ServerForCoolMessenger.Installer.Windows;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer
{
    /// <summary>
    /// Creates the main window with its view model, as the uninstaller does.
    /// </summary>
    public partial class App : Application
    {
        private DispatcherTimer halfSecondTimer;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Bindings format with the user's culture instead of en-US.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                    System.Windows.Markup.XmlLanguage.GetLanguage(
                        System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

            var window = new MainWindow();

            var viewModel = new MainWindowViewModel(window.Dispatcher);
            viewModel.CloseRequested += delegate(object _, EventArgs __) { window.Close(); };
            window.DataContext = viewModel;

            window.Show();

            // Commands are requeried every half second so Next and Cancel follow the worker
            // threads, whose progress raises no input events.
            halfSecondTimer = new DispatcherTimer();
            halfSecondTimer.Tick += delegate(object _, EventArgs __) { System.Windows.Input.CommandManager.InvalidateRequerySuggested(); };
            halfSecondTimer.Interval = TimeSpan.FromMilliseconds(500);
            halfSecondTimer.Start();
        }
    }
}
