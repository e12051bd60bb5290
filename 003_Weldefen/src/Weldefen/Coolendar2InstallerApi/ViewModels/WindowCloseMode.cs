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
    }
}
