/*
 * Gives view models a CloseCommand that raises the CloseRequested event, so whoever shows the view
 * model can subscribe and close its view. The command is built on the first read of CloseCommand
 * and wraps OnCloseRequested, which derived types may override.
 */
namespace Weldefen.Coolendar2InstallerApi.ViewModels
{
    using System;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Weldefen.Coolendar2InstallerApi.SourceLibrary;

    public abstract class ClosableViewModel : DispatcherViewModel
    {
        #region Public Properties

        public ICommand CloseCommand
        {
            get
            {
                // The command is created on the first get and cached in closeCommand, so every
                // later read returns the same instance.
                if (this.closeCommand == null)
                {
                    this.closeCommand = new DelegateCommand(this.OnCloseRequested);
                }

                return this.closeCommand;
            }
        }

        #endregion

        #region Public Events

        public event EventHandler CloseRequested;

        #endregion

        #region Constructors and Destructors

        protected ClosableViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        #endregion

        #region Methods

        protected virtual void OnCloseRequested()
        {
            // The delegate is copied before the null check so that an unsubscribe on another
            // thread between the check and the call cannot leave the call with null.
            EventHandler handler = this.CloseRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Fields

        private DelegateCommand closeCommand;

        #endregion
    }
}
