/*
 * Holds the target folder chosen on a wizard page and moves the user forward or back through two
 * events. The folder can be typed in or picked with a folder dialog. The next command normalizes
 * the text to a full path before raising NextRequested, and the previous command is gated by
 * IsPreviousAvailable, which the owner sets. From System.IO only Directory is aliased, so inside
 * this class the name Path means the property.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi;
using Weldefen.Coolendar2InstallerApi.SourceLibrary;
using Weldefen.Coolendar2InstallerApi.ViewModels;
using Directory = System.IO.Directory;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    public class PathSelectionViewModel : ClosableViewModel
    {
        private string path;
        private bool isPreviousAvailable;
        private DelegateCommand selectFolderCommand;
        private DelegateCommand nextCommand;
        private DelegateCommand previousCommand;

        public PathSelectionViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public string Path
        {
            get { return path; }
            set { SetProperty(ref path, value, "Path"); }
        }

        public bool IsPreviousAvailable
        {
            get { return isPreviousAvailable; }
            set { SetProperty(ref isPreviousAvailable, value, "IsPreviousAvailable"); }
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
                                // The dialog opens on the current Path only if it exists as a
                                // directory; otherwise it opens on Program Files. Path changes
                                // only when the user confirms with OK.
                                folderBrowserDialog.SelectedPath = Directory.Exists(Path)
                                    ? Path
                                    : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    Path = folderBrowserDialog.SelectedPath;
                            }
                        }
                        );
                }

                return selectFolderCommand;
            }
        }

        public ICommand NextCommand
        {
            get
            {
                if (nextCommand == null)
                {
                    // The command is enabled only for non-blank text. Its action trims the text
                    // and makes it absolute against the current directory, so " tools " becomes
                    // the full path of tools there.
                    nextCommand = new DelegateCommand(
                        () =>
                        {
                            Path = Path.Trim();
                            try
                            {
                                // The System.IO.Path class is named with global:: because the
                                // property Path hides it inside this class.
                                Path = global::System.IO.Path.GetFullPath(Path);
                            }
                            catch (Exception exception)
                            {
                                // For text that GetFullPath rejects, the message is shown and
                                // NextRequested is not raised. The trimmed text stays in Path.
                                UIHelper.ShowError(exception.Message);
                                return;
                            }

                            OnNextRequested();
                        },
                        () => !String.IsNullOrWhiteSpace(Path)
                        );
                }

                return nextCommand;
            }
        }

        public ICommand PreviousCommand
        {
            get
            {
                if (previousCommand == null)
                {
                    // Going back is allowed only while IsPreviousAvailable is true.
                    previousCommand = new DelegateCommand(
                        OnPreviousRequested,
                        () => IsPreviousAvailable
                        );
                }

                return previousCommand;
            }
        }

        public event EventHandler NextRequested;

        protected virtual void OnNextRequested()
        {
            var eventHandler = NextRequested;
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
