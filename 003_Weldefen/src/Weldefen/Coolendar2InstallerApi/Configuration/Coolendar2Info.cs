/*
 * Describes the installed desktop client and manages its per-user startup entry and desktop
 * shortcut. Load reads version and install path from HKEY_LOCAL_MACHINE, then checks the current
 * user's Run key and desktop folder for autostart and a shortcut, so one object mixes machine-wide
 * and per-user state. The static write and delete methods change only the current user's Run key
 * or desktop, and an already loaded object does not refresh after they run. Names and default
 * paths are constants or static fields computed once when the type is first used.
 */
using System;
using System.IO;
using Weldefen.Coolendar2InstallerApi.Properties;
using Microsoft.Win32;

namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    public class Coolendar2Info : ProductInfo
    {
        #region Product Info
        public const string ProductName = "Melmemex Coolendar 2";
        public const string ShortProductName = "Coolendar 2";

        public const string RegistryKeyPath = @"Software\Melmemex\Coolendar 2";

        public const string ExecutableFileName = "Coolendar2.exe";
        public const string ControllerFileName = "Coolendar2Controller.exe";

        #endregion

        /// <summary>
        /// Computed once at type initialization from the Program Files folder plus the company and
        /// short product names; the path of an actual installation comes from Load instead.
        /// </summary>
        public static readonly string DefaultInstallationFolderPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            CompanyName, ShortProductName);

        /// <summary>
        /// Per-user configuration folder under the roaming application data folder, shaped like
        /// &lt;AppData&gt;\&lt;company&gt;\&lt;short name&gt;\Config.
        /// </summary>
        public static readonly string UserConfigFolderPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            CompanyName, ShortProductName, "Config");

        private Coolendar2Info(Version version, string path, bool runAtStartup, bool isShortcutOnDesktopExist)
        {
            if (null == version) throw new ArgumentNullException("version");
            if (null == path) throw new ArgumentNullException("path");

            Version = version;
            Path = path;
            RunAtStartup = runAtStartup;
            IsShortcutOnDesktopExist = isShortcutOnDesktopExist;
        }

        public Version Version { get; private set; }
        public string Path { get; private set; }
        public bool RunAtStartup { get; private set; }
        public bool IsShortcutOnDesktopExist { get; private set; }

        public static string GetExeFilePath(string installationPath)
        {
            if (null == installationPath) throw new ArgumentNullException("installationPath");
            return System.IO.Path.Combine(installationPath, ExecutableFileName);
        }

        /// <summary>
        /// Unlike the static overload, this uses the Path loaded from the registry and needs no
        /// null check, because the constructor already rejects a null path.
        /// </summary>
        public string GetExeFilePath()
        {
            return System.IO.Path.Combine(Path, ExecutableFileName);
        }

        #region RunAtStartup registry

        /// <summary>
        /// The Run value is named after the full product name, so read, write and delete all
        /// address the same entry.
        /// </summary>
        private const string RunAtStartupRegistryValueName = ProductName;

        private const string RunAtStartupRegistryKeyPath =
            @"Software\Microsoft\Windows\CurrentVersion\Run";

        public static bool ReadRunAtStartupRegistry()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RunAtStartupRegistryKeyPath))
            {
                if (null == key) return false;
                // Only the presence of the value counts; a value pointing at another executable
                // still reads as true.
                return (key.GetValue(RunAtStartupRegistryValueName) != null);
            }
        }

        /// <summary>
        /// The path is written in quotes and followed by the switches, so an install path with
        /// spaces is kept whole; nothing is written when the Run key is missing.
        /// </summary>
        public static void WriteRunAtStartupRegistry(string exeFilePath)
        {
            if (null == exeFilePath) throw new ArgumentNullException("exeFilePath");
            using (var key = Registry.CurrentUser.OpenSubKey(RunAtStartupRegistryKeyPath, true))
            {
                if (null == key) return;

                key.SetValue(
                    RunAtStartupRegistryValueName,
                    "\"" + exeFilePath + "\" /NoSplashScreen /NoSignInWindow",
                    RegistryValueKind.String);
            }
        }

        public static void DeleteRunAtStartupRegistry()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RunAtStartupRegistryKeyPath, true))
            {
                if (null == key) return;

                // Passing false makes deleting an absent value a no-op instead of an exception.
                key.DeleteValue(RunAtStartupRegistryValueName, false);
            }
        }
        #endregion

        #region Shortcut on desktop

        private static string GetShortcutPathOnDesktop()
        {
            return System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                ShortProductName + ".lnk");
        }

        public static void CreateShortcutOnDesktop(string exeFilePath)
        {
            if (null == exeFilePath) throw new ArgumentNullException("exeFilePath");
            // Any existing shortcut is removed first, so the new one replaces it.
            DeleteShortcutOnDesktop();
            Helper.CreateShortcut(GetShortcutPathOnDesktop(), exeFilePath, null);
        }

        public static void DeleteShortcutOnDesktop()
        {
            var shortcutPath = GetShortcutPathOnDesktop();
            if (File.Exists(shortcutPath)) File.Delete(shortcutPath);
        }

        private static bool ExistsShortcutOnDesktop()
        {
            return File.Exists(GetShortcutPathOnDesktop());
        }

        #endregion

        public static Coolendar2Info Load()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(RegistryKeyPath))
            {
                // A missing key means not installed and gives null. Two blank values also give
                // null, while exactly one blank value throws.
                if (null == key) return null;

                var version = key.GetValue("Version") as string;
                var path = key.GetValue("Path") as string;

                if (String.IsNullOrWhiteSpace(version) && String.IsNullOrWhiteSpace(path)) return null;
                if (String.IsNullOrWhiteSpace(version))
                    throw new InvalidOperationException(Properties.Resources.S_Coolendar2VersionRegistryValueIsNullOrWhitespace);
                if (String.IsNullOrWhiteSpace(path))
                    throw new InvalidOperationException(Properties.Resources.S_Coolendar2PathRegistryValueIsNullOrWhitespace);

                // Version.Parse throws on malformed text, so a bad registry value surfaces as an
                // exception rather than as null.
                var versionObj = Version.Parse(version);
                // Both flags are read for whichever user runs Load, so another user can get
                // different values for the same installation.
                return new Coolendar2Info(versionObj, path, ReadRunAtStartupRegistry(), ExistsShortcutOnDesktop());
            }
        }
    }
}
