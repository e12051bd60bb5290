using System;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    /// <summary>
    /// Page shown when the same or a newer server is installed. It carries the installed version
    /// for the view to display.
    /// </summary>
    public class AlreadyInstalledViewModel : ClosableViewModel
    {
        private Version installedVersion;

        public AlreadyInstalledViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public Version InstalledVersion
        {
            get { return installedVersion; }
            set { SetProperty(ref installedVersion, value, "InstalledVersion"); }
        }
    }
}
