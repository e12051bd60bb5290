/*
 * Loads the license text when the object is constructed and lets the user go on only after
 * accepting it. Both a successful read and a failed read end up as text in Terms, so the
 * constructor never throws over the file.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Input;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi.SourceLibrary;
using Weldefen.Coolendar2InstallerApi.ViewModels;
using Weldefen.Coolendar2ServerForCoolMessenger.Installer.Properties;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    public class TermsViewModel : ClosableViewModel
    {
        private string terms;
        private bool isAccepted;
        private DelegateCommand nextCommand;

        public TermsViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
            // The folder path is relative, so it is resolved against the current directory. The
            // file name comes from resources.
            var path = Path.Combine("Terms", Resources.TermsViewModel_N_LicenseAgreementFileName);
            try
            {
                // The file is read as UTF-8 unless a byte order mark names another encoding.
                using (var streamReader = new StreamReader(path, Encoding.UTF8, true))
                    Terms = streamReader.ReadToEnd();
            }
            catch (Exception exception)
            {
                // On any failure, Terms shows the formatted message with the path, followed by the
                // full exception text.
                Terms = string.Format(Resources.TermsViewModel_S_FailedToReadTheLicenseFile, path) + "\n\n" +
                        exception;
            }
        }

        public string Terms
        {
            get { return terms; }
            set { SetProperty(ref terms, value, "Terms"); }
        }

        public bool IsAccepted
        {
            get { return isAccepted; }
            set { SetProperty(ref isAccepted, value, "IsAccepted"); }
        }

        public ICommand NextCommand
        {
            get
            {
                if (nextCommand == null)
                {
                    // The next command can run only while IsAccepted is true.
                    nextCommand = new DelegateCommand(
                        OnNextRequested,
                        () => IsAccepted
                        );
                }

                return nextCommand;
            }
        }

        public event EventHandler NextRequested;

        protected virtual void OnNextRequested()
        {
            var eventHandler = NextRequested;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }
    }
}
