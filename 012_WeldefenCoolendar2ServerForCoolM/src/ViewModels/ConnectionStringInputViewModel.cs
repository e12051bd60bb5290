/*
 * Holds the connection string typed on the page and exposes two commands, each built on first
 * access. Check tries to open a SqlConnection and reports the outcome through UIHelper. Next
 * raises NextRequested so the page's owner can move on. Both commands are enabled only while the
 * string has a non-blank character, so Check is also disabled for an empty or whitespace string.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Input;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi;
using Weldefen.Coolendar2InstallerApi.SourceLibrary;
using Weldefen.Coolendar2InstallerApi.ViewModels;
using Weldefen.Coolendar2ServerForCoolMessenger.Installer.Properties;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    /// <summary>
    /// Page where the user edits the SQL Server connection string of the messaging server's
    /// database. Check opens a connection with it; Next is enabled while it is not blank.
    /// </summary>
    public class ConnectionStringInputViewModel : ClosableViewModel
    {
        private string connectionString;
        private DelegateCommand checkConnectionCommand;
        private DelegateCommand nextCommand;

        public ConnectionStringInputViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public string ConnectionString
        {
            get { return connectionString; }
            set { SetProperty(ref connectionString, value, "ConnectionString"); }
        }

        public ICommand CheckConnectionCommand
        {
            get
            {
                // The command is created on the first read and then reused, so every binding gets
                // the same instance.
                if (checkConnectionCommand == null)
                {
                    checkConnectionCommand = new DelegateCommand(
                        () =>
                        {
                            try
                            {
                                // The connection is only opened and then disposed by the using
                                // block; nothing is queried. Any failure is caught and its message
                                // shown, whether a malformed string throws in the constructor or
                                // the server cannot be reached at Open.
                                using (var connection = new SqlConnection(ConnectionString))
                                    connection.Open();
                            }
                            catch (Exception exception)
                            {
                                UIHelper.ShowError(exception.Message);
                                // Returning here keeps the success message from following an
                                // error.
                                return;
                            }

                            UIHelper.ShowInfo(Resources.ConnectionStringInputViewModel_S_ConnectionSucceed);
                        },
                        () => !String.IsNullOrWhiteSpace(ConnectionString)
                        );
                }

                return checkConnectionCommand;
            }
        }

        public ICommand NextCommand
        {
            get
            {
                if (nextCommand == null)
                {
                    // The string is tested only in the can-execute check, not in OnNextRequested
                    // itself.
                    nextCommand = new DelegateCommand(
                        OnNextRequested,
                        () => !String.IsNullOrWhiteSpace(ConnectionString)
                        );
                }

                return nextCommand;
            }
        }

        public event EventHandler NextRequested;

        protected virtual void OnNextRequested()
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a NullReferenceException.
            var eventHandler = NextRequested;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }
    }
}
