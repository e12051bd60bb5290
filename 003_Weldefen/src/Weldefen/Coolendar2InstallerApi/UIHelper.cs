/*
 * Static helpers for WPF message boxes and dispatching. Each dialog family (error, critical error,
 * info, yes/no, yes/no/cancel, OK/cancel) has one full overload that calls MessageBox.Show
 * directly. Its shorter overloads fill in a missing title from
 * Properties.Resources.N_Coolendar2Installer or a missing default result, then forward to that
 * full overload. Errors use the Exclamation icon, critical errors Stop, info Information and every
 * question Question. The two Dispatcher extension methods check the dispatcher for null and hand
 * the action to its own BeginInvoke or Invoke, with Loaded as the default priority.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Weldefen.Coolendar2InstallerApi
{
    public static class UIHelper
    {
        #region ShowError

        /// <summary>
        /// Full form of the exclamation error box; the title-less ShowError overload ends here, and
        /// the owner overloads end in the owner form below.
        /// </summary>
        public static void ShowError(string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Takes its title from the resource string, so changing that resource changes the caption
        /// of every title-less dialog in this class.
        /// </summary>
        public static void ShowError(string message)
        {
            ShowError(message, Properties.Resources.N_Coolendar2Installer);
        }

        /// <summary>
        /// Passing owner makes WPF show the message box in front of that window.
        /// </summary>
        public static void ShowError(Window owner, string message, string title)
        {
            MessageBox.Show(owner, message, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public static void ShowError(Window owner, string message)
        {
            ShowError(owner, message, Properties.Resources.N_Coolendar2Installer);
        }

        /// <summary>
        /// Same shape as ShowError but with the Stop icon; the overloads below mirror ShowError's
        /// forwarding chain.
        /// </summary>
        public static void ShowCriticalError(string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Stop);
        }

        public static void ShowCriticalError(string message)
        {
            ShowCriticalError(message, Properties.Resources.N_Coolendar2Installer);
        }

        public static void ShowCriticalError(Window owner, string message, string title)
        {
            MessageBox.Show(owner, message, title, MessageBoxButton.OK, MessageBoxImage.Stop);
        }

        public static void ShowCriticalError(Window owner, string message)
        {
            ShowCriticalError(owner, message, Properties.Resources.N_Coolendar2Installer);
        }

        #endregion // ShowError

        #region ShowInfo

        /// <summary>
        /// Information-icon counterpart of ShowError, with the same owner and default-title
        /// overloads.
        /// </summary>
        public static void ShowInfo(string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowInfo(string message)
        {
            ShowInfo(message, Properties.Resources.N_Coolendar2Installer);
        }

        public static void ShowInfo(Window owner, string message, string title)
        {
            MessageBox.Show(owner, message, title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowInfo(Window owner, string message)
        {
            ShowInfo(owner, message, Properties.Resources.N_Coolendar2Installer);
        }

        #endregion // ShowInfo

        #region AskYesNo

        /// <summary>
        /// Returns Yes or No; defaultResult chooses which button is preselected.
        /// </summary>
        public static MessageBoxResult AskYesNo(string message, string title, MessageBoxResult defaultResult)
        {
            return MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question, defaultResult);
        }

        /// <summary>
        /// Defaults to No, so accepting the preselected button declines rather than agrees.
        /// </summary>
        public static MessageBoxResult AskYesNo(string message, string title)
        {
            return AskYesNo(message, title, MessageBoxResult.No);
        }

        public static MessageBoxResult AskYesNo(string message, MessageBoxResult defaultResult)
        {
            return AskYesNo(message, Properties.Resources.N_Coolendar2Installer, defaultResult);
        }

        /// <summary>
        /// Chains through two overloads: AskYesNo(msg) calls AskYesNo(msg, No), which calls
        /// AskYesNo(msg, N_Coolendar2Installer, No).
        /// </summary>
        public static MessageBoxResult AskYesNo(string message)
        {
            return AskYesNo(message, MessageBoxResult.No);
        }

        /// <summary>
        /// Three-way question, so callers must handle Cancel as well as Yes and No.
        /// </summary>
        public static MessageBoxResult AskYesNoCancel(string message, string title, MessageBoxResult defaultResult)
        {
            return MessageBox.Show(message, title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, defaultResult);
        }

        /// <summary>
        /// Defaults to Cancel, unlike AskYesNo, which defaults to No.
        /// </summary>
        public static MessageBoxResult AskYesNoCancel(string message, string title)
        {
            return AskYesNoCancel(message, title, MessageBoxResult.Cancel);
        }

        public static MessageBoxResult AskYesNoCancel(string message, MessageBoxResult defaultResult)
        {
            return AskYesNoCancel(message, Properties.Resources.N_Coolendar2Installer, defaultResult);
        }

        public static MessageBoxResult AskYesNoCancel(string message)
        {
            return AskYesNoCancel(message, MessageBoxResult.Cancel);
        }

        #endregion // AskYesNo

        #region AskOkCancel

        /// <summary>
        /// Returns OK or Cancel; every shorter overload below makes Cancel the preselected button.
        /// </summary>
        public static MessageBoxResult AskOkCancel(string message, string title, MessageBoxResult defaultResult)
        {
            return MessageBox.Show(message, title, MessageBoxButton.OKCancel, MessageBoxImage.Question, defaultResult);
        }

        public static MessageBoxResult AskOkCancel(string message, string title)
        {
            return AskOkCancel(message, title, MessageBoxResult.Cancel);
        }

        public static MessageBoxResult AskOkCancel(string message, MessageBoxResult defaultResult)
        {
            return AskOkCancel(message, Properties.Resources.N_Coolendar2Installer, defaultResult);
        }

        public static MessageBoxResult AskOkCancel(string message)
        {
            return AskOkCancel(message, MessageBoxResult.Cancel);
        }

        #endregion // AskOkCancel

        #region Dispatcher Extension Methods

        /// <summary>
        /// Asynchronously executes on the UI thread the action passed as
        /// a parameter.
        /// </summary>
        /// <param name="dispatcher">The <see cref="Dispatcher"/> context to execute on.</param>
        /// <param name="action">The action to be relayed to the UI thread.</param>
        /// <param name="priority">
        /// One of the <see cref="DispatcherPriority"/> values.
        /// Default is <see cref="DispatcherPriority.Loaded"/>.
        /// </param>
        /// <param name="args">The arguments to pass to the given action.</param>
        public static void BeginInvoke(this Dispatcher dispatcher, Action action,
            DispatcherPriority priority = DispatcherPriority.Loaded,
            params Object[] args)
        {
            // An extension method can be called on a null receiver, so this check raises an
            // ArgumentNullException instead of a NullReferenceException at the call below.
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            // Instance methods take precedence over extension methods, so this resolves to
            // Dispatcher's own BeginInvoke(Delegate, DispatcherPriority, object[]) and does not
            // recurse; it queues the action and returns at once.
            dispatcher.BeginInvoke(action, priority, args);
        }

        /// <summary>
        /// Synchronously executes on the UI thread the action passed as
        /// a parameter.
        /// </summary>
        /// <param name="dispatcher">The <see cref="Dispatcher"/> context to execute on.</param>
        /// <param name="action">The action to be relayed to the UI thread.</param>
        /// <param name="priority">
        /// One of the <see cref="DispatcherPriority"/> values.
        /// Default is <see cref="DispatcherPriority.Loaded"/>.
        /// </param>
        /// <param name="args">The arguments to pass to the given action.</param>
        public static void Invoke(this Dispatcher dispatcher, Action action,
            DispatcherPriority priority = DispatcherPriority.Loaded,
            params Object[] args)
        {
            // Same null guard as BeginInvoke, for the same reason.
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            // Resolves to Dispatcher's own Invoke overload, which blocks the caller until the
            // action has run on the dispatcher's thread.
            dispatcher.Invoke(action, priority, args);
        }

        #endregion // Dispatcher Extension Methods
    }
}
