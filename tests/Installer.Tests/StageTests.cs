using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi.ViewModels;
using Xunit;
using InstallerStage = Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels.InstallerStage;
using InstallerViewModel = Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels.MainWindowViewModel;
using UninstallerStage = Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels.UninstallerStage;
using UninstallerViewModel = Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels.MainWindowViewModel;

namespace Installer.Tests
{
    public class StageTests
    {
        [Fact]
        public void Probe()
        {
            var vm = new UninstallerViewModel(Dispatcher.CurrentDispatcher);
            vm.Stage = UninstallerStage.Uninstallation;
            Assert.Equal(WindowCloseMode.NotAllowed, vm.CloseMode);
            var ivm = new InstallerViewModel(Dispatcher.CurrentDispatcher);
            ivm.Stage = InstallerStage.Installation;
            Assert.Equal(WindowCloseMode.NotAllowed, ivm.CloseMode);
        }
    }
}
