/*
 * Carries a non-null exception for error events; null is rejected with ArgumentNullException, and
 * only the class itself can set the property.
 */
using System;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception exception)
        {
            if (exception == null)
                throw new ArgumentNullException("exception");
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
