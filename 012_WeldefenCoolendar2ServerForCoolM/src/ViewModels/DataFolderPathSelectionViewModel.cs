using System;
using System.Windows.Input;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi;
using Weldefen.Coolendar2InstallerApi.SourceLibrary;
using Weldefen.Coolendar2InstallerApi.ViewModels;
using Directory = System.IO.Directory;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    /// <summary>
    /// Page where the user picks the data folder. Install normalises the typed path before raising
    /// InstallRequested; Previous goes back to the install folder page.
    /// </summary>
    public class DataFolderPathSelectionViewModel : ClosableViewModel
    {
        private string dataFolderPath;
        private DelegateCommand selectFolderCommand;
        private DelegateCommand installCommand;
        private DelegateCommand previousCommand;

        public DataFolderPathSelectionViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public string DataFolderPath
        {
            get { return dataFolderPath; }
            set { SetProperty(ref dataFolderPath, value, "DataFolderPath"); }
        }

        public ICommand SelectFolderCommand
        {
            get
            {
                if (selectFolderCommand == null)
                {
                    selectFolderCommand = new DelegateCommand(
                        () =>
                        {
                            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
                            {
                                // Starts in the current folder when it exists; the data folder is
                                // usually created by the installation.
                                if (Directory.Exists(DataFolderPath))
                                    folderBrowserDialog.SelectedPath = DataFolderPath;
                                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    DataFolderPath = folderBrowserDialog.SelectedPath;
                            }
                        }
                        );
                }

                return selectFolderCommand;
            }
        }

        public ICommand InstallCommand
        {
            get
            {
                if (installCommand == null)
                {
                    installCommand = new DelegateCommand(
                        () =>
                        {
                            DataFolderPath = DataFolderPath.Trim();
                            try
                            {
                                DataFolderPath = global::System.IO.Path.GetFullPath(DataFolderPath);
                            }
                            catch (Exception exception)
                            {
                                UIHelper.ShowError(exception.Message);
                                return;
                            }

                            OnInstallRequested();
                        },
                        () => !String.IsNullOrWhiteSpace(DataFolderPath)
                        );
                }

                return installCommand;
            }
        }

        public ICommand PreviousCommand
        {
            get
            {
                if (previousCommand == null)
                {
                    previousCommand = new DelegateCommand(OnPreviousRequested);
                }

                return previousCommand;
            }
        }

        public event EventHandler InstallRequested;

        protected virtual void OnInstallRequested()
        {
            var eventHandler = InstallRequested;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        public event EventHandler PreviousRequested;

        protected virtual void OnPreviousRequested()
        {
            var eventHandler = PreviousRequested;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }
    }
}
