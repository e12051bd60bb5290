/*
 * Backs a page whose only action is going forward: NextCommand, created once on first access,
 * raises NextRequested for the owner to handle.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using Weldefen.Coolendar2InstallerApi.SourceLibrary;
using Weldefen.Coolendar2InstallerApi.ViewModels;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
    public class WelcomeViewModel : ClosableViewModel
    {
        private DelegateCommand nextCommand;

        public WelcomeViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public ICommand NextCommand
        {
            get
            {
                if (nextCommand == null)
                {
                    // Created with only an execute action and no condition, unlike the other
                    // pages' next commands.
                    nextCommand = new DelegateCommand(
                        OnNextRequested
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
