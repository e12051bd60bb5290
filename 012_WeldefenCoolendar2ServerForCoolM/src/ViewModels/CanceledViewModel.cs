using System;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    /// <summary>
    /// Page shown after the user cancels. It only offers closing.
    /// </summary>
    public class CanceledViewModel : ClosableViewModel
    {
        public CanceledViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }
    }
}
