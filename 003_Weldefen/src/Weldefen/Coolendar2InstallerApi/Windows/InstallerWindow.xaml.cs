using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Weldefen.Coolendar2InstallerApi.ViewModels;
using Weldefen.Coolendar2InstallerApi.Properties;

namespace Weldefen.Coolendar2InstallerApi.Windows
{
    /// <summary>
    /// Base window of the installation wizard
    /// </summary>
    public class InstallerWindow : System.Windows.Window
    {
        static InstallerWindow()
        {
            // Lets a theme supply the window's template by looking up a style keyed on this type
            // instead of the base Window style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(InstallerWindow),
                new FrameworkPropertyMetadata(typeof(InstallerWindow))
            );
        }

        /// <summary>
        /// Default constructor, CenterScreen
        /// </summary>
        public InstallerWindow()
        {
            // Windows without a header have no title bar, so they start centred rather than at the
            // system default position.
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <value>
        /// Returns true if window is in Install mode<br/>
        /// Default installation mode is returned when it is not overridden in the child class
        /// </value>
        public virtual bool IsInstallation
        {
            get { return true; }
        }


        /// <summary>
        /// Drag operation support for headerless window
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // The window has no title bar to drag, so any left click on the window starts a move.
            // DragMove throws if the left button is already released.
            DragMove();
        }

        /// <summary>
        /// Prevent windows closing based on <see cref="WindowViewModel.CloseMode"/> settings<br/>
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call runs first, so Closing event handlers can already have set Cancel; the
            // code below can still set it.
            base.OnClosing(e);

            //nothing to worry about if there is no workflow.
            WindowViewModel vm = DataContext as WindowViewModel;
            if (vm == null)
            {
                // Without a WindowViewModel as DataContext, closing is always allowed.
                return;
            }

            //this is not allowed to close
            if (vm.CloseMode == WindowCloseMode.NotAllowed)
            {
                e.Cancel = true;
                return;
            }

            //prefer to ask the user if wants to cancel installation/uninstallation on window closing
            if (vm.CloseMode == WindowCloseMode.Prompt)
            {
                // The prompt text follows IsInstallation, so subclasses change the wording by
                // overriding that property.
                string question = IsInstallation
                                    ? Properties.Resources.S_WantToCancelInstall
                                    : Properties.Resources.S_WantToCancelUninstall;

                // Any answer other than Yes keeps the window open, including closing the message
                // box. No is the default answer.
                if (UIHelper.AskYesNo(question, MessageBoxResult.No) != MessageBoxResult.Yes)
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
