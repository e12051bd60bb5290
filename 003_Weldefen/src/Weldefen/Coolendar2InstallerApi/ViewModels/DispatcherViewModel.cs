using System;
using System.Windows.Threading;

namespace Weldefen.Coolendar2InstallerApi.ViewModels
{
    public abstract class DispatcherViewModel : ViewModel
    {
        protected DispatcherViewModel(Dispatcher dispatcher)
        {
            // The dispatcher is fixed here and cannot be null afterwards, so BeginInvoke and
            // Invoke do not check it again.
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            Dispatcher = dispatcher;
        }

        /// <summary>
        /// Gets the <see cref="Dispatcher"/> attached to this ViewModel.
        /// </summary>
        protected Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Asynchronously executes on the UI thread the action passed as
        /// a parameter.
        /// </summary>
        /// <param name="action">The action to be relayed to the UI thread.</param>
        /// <param name="priority">
        /// One of the <see cref="DispatcherPriority"/> values.
        /// Default is <see cref="DispatcherPriority.Loaded"/>.
        /// </param>
        /// <param name="args">The arguments to pass to the given action.</param>
        public void BeginInvoke(Action action,
            DispatcherPriority priority = DispatcherPriority.Loaded,
            params Object[] args)
        {
            // Returns at once. The action runs later on the dispatcher's thread at the given
            // priority.
            Dispatcher.BeginInvoke(action, priority, args);
        }

        /// <summary>
        /// Synchronously executes on the UI thread the action passed as
        /// a parameter.
        /// </summary>
        /// <param name="action">The action to be relayed to the UI thread.</param>
        /// <param name="priority">
        /// One of the <see cref="DispatcherPriority"/> values.
        /// Default is <see cref="DispatcherPriority.Loaded"/>.
        /// </param>
        /// <param name="args">The arguments to pass to the given action.</param>
        public void Invoke(Action action,
            DispatcherPriority priority = DispatcherPriority.Loaded,
            params Object[] args)
        {
            // Blocks until the dispatcher's thread has run the action, so calling it while that
            // thread waits on the caller will deadlock.
            Dispatcher.Invoke(action, priority, args);
        }
    }
}
