/*
 * Holds the text of an error screen, filled from an exception through ApplyException and exposed
 * as a read-only property.
 */
using System;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    public class ErrorViewModel : ClosableViewModel
    {
        private string errorText;

        public ErrorViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public string ErrorText
        {
            get { return errorText; }
            private set { SetProperty(ref errorText, value, "ErrorText"); }
        }

        public void ApplyException(Exception exception = null)
        {
            // With no exception, or a null one, the text becomes an empty string, so a reused
            // screen shows no stale message.
            ErrorText = (exception != null)
                ? exception.Message
                : "";

        }
    }
}
