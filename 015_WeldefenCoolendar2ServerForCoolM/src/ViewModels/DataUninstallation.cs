/*
 * Two-way choice between keeping or deleting data, pinned to values zero and one.
 */
namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.ViewModels
{
    public enum DataUninstallation
    {
        Keep = 0,
        Delete = 1,
    }
}
