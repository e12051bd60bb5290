using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    /// <summary>
    /// Page where the user picks the data folder: the install folder page's path, browse, next
    /// (here Install) and previous, with Previous always offered.
    /// </summary>
    public class DataFolderPathSelectionViewModel : PathSelectionViewModel
    {
        public DataFolderPathSelectionViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
            IsPreviousAvailable = true;
        }

        public string DataFolderPath
        {
            get { return Path; }
            set { Path = value; }
        }

        public ICommand InstallCommand
        {
            get { return NextCommand; }
        }

        public event EventHandler InstallRequested
        {
            add { NextRequested += value; }
            remove { NextRequested -= value; }
        }
    }
}
