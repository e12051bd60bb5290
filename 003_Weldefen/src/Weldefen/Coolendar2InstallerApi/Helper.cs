using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using IWshRuntimeLibrary;

namespace Weldefen.Coolendar2InstallerApi
{
    /// <summary>
    /// Runs the Windows tools the installers need and writes to the event log. Every Run method
    /// waits for the process and returns its exit code (0 = success).
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Starts a file through the shell, so an .msi opens with msiexec like an .exe runs.
        /// </summary>
        public static int RunProcess(string filePath, string arguments)
        {
            if (null == filePath) throw new ArgumentNullException("filePath");

            var startInfo = new ProcessStartInfo(filePath, arguments) { UseShellExecute = true };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Installs the native image of an executable and its dependencies with the running
        /// framework's ngen.exe.
        /// </summary>
        public static int RunNGen(string exeFilePath)
        {
            if (null == exeFilePath) throw new ArgumentNullException("exeFilePath");

            var ngenPath = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "ngen.exe");
            var startInfo = new ProcessStartInfo(ngenPath, "install \"" + exeFilePath + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Removes an installed MSI package by its product code.
        /// </summary>
        public static int UninstallMsi(string productCode)
        {
            if (null == productCode) throw new ArgumentNullException("productCode");
            return RunProcess("msiexec.exe", "/x " + productCode + " /passive");
        }

        public static void WriteEventLogEntry(string source, string message, EventLogEntryType type)
        {
            // EventLog.WriteEntry registers the source in the Application log when it is missing.
            EventLog.WriteEntry(source, message, type);
        }

        /// <summary>
        /// Creates a .lnk file through the Windows Script Host shell.
        /// </summary>
        public static void CreateShortcut(string shortcutPath, string targetPath, string description)
        {
            if (null == shortcutPath) throw new ArgumentNullException("shortcutPath");
            if (null == targetPath) throw new ArgumentNullException("targetPath");

            var shellType = Type.GetTypeFromProgID("WScript.Shell");
            var shell = Activator.CreateInstance(shellType);
            try
            {
                var shortcut = (IWshShortcut)shellType.InvokeMember("CreateShortcut",
                    BindingFlags.InvokeMethod, null, shell, new object[] { shortcutPath });
                shortcut.TargetPath = targetPath;
                shortcut.Description = description;
                shortcut.Save();
                Marshal.ReleaseComObject(shortcut);
            }
            finally
            {
                Marshal.ReleaseComObject(shell);
            }
        }
    }
}
