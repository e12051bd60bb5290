using System;
using System.Windows;

namespace Weldefen.Coolendar2InstallerApi.SourceLibrary
{
    /// <summary>
    /// Created for helping to develop a <see cref="WeakEventManager"/>.
    /// </summary>
    /// <typeparam name="TManager">The manager type.</typeparam>
    /// <typeparam name="TEventSource">The source type for managing.</typeparam>
    public abstract class WeakEventManagerBase<TManager, TEventSource> :
        WeakEventManager
        where TManager : WeakEventManagerBase<TManager, TEventSource>, new()
        where TEventSource : class
    {
        /// <summary>
        /// Adds the specified <paramref name="listener"/> and subscribes
        /// it to the specified <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="listener">
        /// The <see cref="IWeakEventListener"/> to add.
        /// </param>
        public static void AddListener(TEventSource source,
            IWeakEventListener listener)
        {
            // Every call for a given TManager goes through one shared instance, created on first
            // use.
            TManager manager = CurrentManager;
            manager.ProtectedAddListener(source, listener);
        }

        /// <summary>
        /// Removes the specified <paramref name="listener"/> and unsubscribes
        /// it from the specified <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="listener">
        /// The <see cref="IWeakEventListener"/> to remove.
        /// </param>
        public static void RemoveListener(TEventSource source,
            IWeakEventListener listener)
        {
            TManager manager = CurrentManager;
            manager.ProtectedRemoveListener(source, listener);
        }

        /// <summary>
        /// Handles the step necessary to setup a listener and
        /// an <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <remarks>
        /// Implementers should call the AddHandler.
        /// </remarks>
        protected abstract void StartListening(TEventSource source);

        /// <summary>
        /// Handles the step necessary to shutdown a listener and
        /// an <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <remarks>
        /// Implementers should call the RemoveHandler.
        /// </remarks>
        protected abstract void StopListening(TEventSource source);

        /// <summary>
        /// Initializes a new instance of the <see cref="WeakEventManagerBase{TManager,TEventSource}"/> class.
        /// </summary>
        protected WeakEventManagerBase()
        {
        }

        /// <summary>
        /// Get the manager associated with this type.
        /// </summary>
        protected static TManager CurrentManager
        {
            get
            {
                // The lookup is keyed by the concrete manager type, so each derived manager gets
                // its own instance.
                Type managerType = typeof(TManager);
                TManager manager = (TManager)GetCurrentManager(managerType);

                // GetCurrentManager returns null until a manager of this type has been registered.
                // The first caller creates and publishes one, and later callers reuse it.
                if (manager == null)
                {
                    // First time use, create one, and publish it
                    manager = new TManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        /// <summary>
        /// Sealed here since no support for subclasses at this time.
        /// </summary>
        protected sealed override void StartListening(object source)
        {
            // WeakEventManager calls this when a source gets its first listener. The cast throws
            // InvalidCastException for any other source type, but AddListener only accepts
            // TEventSource.
            StartListening((TEventSource)source);
        }

        /// <summary>
        /// Sealed here since no support for subclasses at this time.
        /// </summary>
        protected sealed override void StopListening(object source)
        {
            // WeakEventManager calls this when a source's last listener goes away, so the handler
            // attached in StartListening must be detached here.
            StopListening((TEventSource)source);
        }
    }
}
