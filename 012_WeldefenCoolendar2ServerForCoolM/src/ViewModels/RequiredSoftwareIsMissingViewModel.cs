/*
 * Stores one minimum version value as a bindable property for the page shown when a required
 * server is missing; it has no other logic.
 */
using System;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    public class RequiredSoftwareIsMissingViewModel : ClosableViewModel
    {
        private Version minimumCoolServerVersion;

        public RequiredSoftwareIsMissingViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public Version MinimumCoolServerVersion
        {
            get { return minimumCoolServerVersion; }
            set { SetProperty(ref minimumCoolServerVersion, value, "MinimumCoolServerVersion"); }
        }
    }
}
