/*
 * Defines named stages for the installer, from welcome through checks, terms, input and path
 * selection to installation, completion, cancellation or error.
 */
using Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels;
using Weldefen.Coolendar2ServerForCoolMessenger.Installer.Properties;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.ViewModels
{
  public enum InstallerStage
  {
    /// <summary>
    /// Without explicit values, members number from zero in declaration order, so Welcome is 0 and
    /// Error is 11.
    /// </summary>
    Welcome,
    Investigation,
    Terms,
    Canceled,
    AlreadyInstalled,
    RequiredSoftwareIsMissing,
    ConnectionStringInput,
    PathSelection,
    DataFolderPathSelection,
    Installation,
    Completed,
    Error
  }
}
