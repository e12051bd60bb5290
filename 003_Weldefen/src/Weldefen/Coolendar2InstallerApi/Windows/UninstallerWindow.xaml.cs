namespace Weldefen.Coolendar2InstallerApi.Windows
{
    /// <summary>
    /// Base window of the uninstallation wizard
    /// </summary>
    public class UninstallerWindow : InstallerWindow
    {
        /// <summary>
        /// Returns false, the window is in Uninstall mode
        /// </summary>
        public override bool IsInstallation
        {
            // Switches the close prompt in InstallerWindow.OnClosing to the uninstall wording.
            get { return false; }
        }
    }
}
