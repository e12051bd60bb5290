namespace Weldefen.Coolendar2InstallerApi.ViewModels
{
    /// <summary>
    /// Defines how the installer window reacts to a close request
    /// </summary>
    public enum WindowCloseMode : int
    {
        /// <summary>
        /// Ask the user before closing
        /// </summary>
        Prompt = 0,

        /// <summary>
        /// Closing is not allowed
        /// </summary>
        NotAllowed = 1,

        /// <summary>
        /// Closing is allowed
        /// </summary>
        Allowed = 2,

        // The names the installer (012) and the uninstaller (015) use for the same three modes.
        NormalCancellable = Prompt,
        Impossible = NotAllowed,
        AllowedToClose = Allowed,
        CanClose = Prompt,
        CanNotClose = NotAllowed,
        Constrainted = Allowed,
    }
}
