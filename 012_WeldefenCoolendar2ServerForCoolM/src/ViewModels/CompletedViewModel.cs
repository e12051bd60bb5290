using System;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    /// <summary>
    /// Page shown after the installation has finished. It only offers closing.
    /// </summary>
    public class CompletedViewModel : ClosableViewModel
    {
        public CompletedViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }
    }
}
