/*
 * Checks that setting Stage on the installer and uninstaller main window view models also sets
 * their CloseMode, with one stage per data row. Each case builds a new view model on the test
 * thread's dispatcher, so no window or message loop is needed. It then sets a single stage and
 * reads the mode straight back.
 */
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi.ViewModels;
using Xunit;
using InstallerStage = Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels.InstallerStage;
using InstallerViewModel = Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels.MainWindowViewModel;
using UninstallerStage = Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels.UninstallerStage;
using UninstallerViewModel = Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels.MainWindowViewModel;

namespace Installer.Tests
{
    /// <summary>
    /// The close mode each wizard stage gives the window, which InstallerWindow.OnClosing obeys:
    /// input pages ask first, running pages refuse, end pages close. (Only the stage switch runs
    /// here: the wizards' workers and dialogs need WPF.)
    /// </summary>
    public class StageTests
    {
        /// <summary>
        /// There is one row for each of the three WindowCloseMode values, so a change to any mode
        /// in the installer's stage switch breaks exactly one row.
        /// </summary>
        [Theory]
        [InlineData(InstallerStage.Terms, WindowCloseMode.Prompt)]
        [InlineData(InstallerStage.Installation, WindowCloseMode.NotAllowed)]
        [InlineData(InstallerStage.Error, WindowCloseMode.Allowed)]
        public void InstallerStageSetsTheCloseMode(InstallerStage stage, WindowCloseMode closeMode)
        {
            // Dispatcher.CurrentDispatcher creates or returns the dispatcher of the test thread,
            // which the constructor takes in place of a UI thread's.
            var viewModel = new InstallerViewModel(Dispatcher.CurrentDispatcher);

            viewModel.Stage = stage;

            Assert.Equal(closeMode, viewModel.CloseMode);
        }

        [Theory]
        [InlineData(UninstallerStage.Uninstallation, WindowCloseMode.NotAllowed)]
        [InlineData(UninstallerStage.Completed, WindowCloseMode.Allowed)]
        public void UninstallerStageSetsTheCloseMode(UninstallerStage stage, WindowCloseMode closeMode)
        {
            var viewModel = new UninstallerViewModel(Dispatcher.CurrentDispatcher);

            viewModel.Stage = stage;

            Assert.Equal(closeMode, viewModel.CloseMode);
        }

        [Fact]
        public void UninstallerReturningToConfirmationAsksBeforeClosing()
        {
            var viewModel = new UninstallerViewModel(Dispatcher.CurrentDispatcher);
            // Error is set first, so the assertion sees the mode that going back to Confirmation
            // produces and not a value left over from construction.
            viewModel.Stage = UninstallerStage.Error;

            viewModel.Stage = UninstallerStage.Confirmation;

            Assert.Equal(WindowCloseMode.Prompt, viewModel.CloseMode);
        }
    }
}
