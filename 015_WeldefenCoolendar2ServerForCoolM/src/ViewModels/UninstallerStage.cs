/*
 * Five uninstaller stages with fixed values zero through four, including confirmation,
 * cancellation and error.
 */
namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels
{
    public enum UninstallerStage
    {
        Confirmation = 0,
        Canceled = 1,
        Uninstallation = 2,
        Completed = 3,
        Error = 4,
    }
}
