namespace Weldefen.Coolendar2InstallerApi.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceSet resourceSet;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceSet read from this assembly's neutral resources. A
        ///   ResourceManager is not used: it reads the assembly's attributes, and ThemeInfo's type
        ///   lives in PresentationFramework, which Mono lacks, so the configuration readers could
        ///   not report errors there.
        /// </summary>
        internal static global::System.Resources.ResourceSet ResourceSet {
            get {
                if (object.ReferenceEquals(resourceSet, null)) {
                    resourceSet = new global::System.Resources.ResourceSet(typeof(Resources).Assembly.GetManifestResourceStream("Weldefen.Coolendar2InstallerApi.Properties.Resources.resources"));
                }
                return resourceSet;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Coolendar 2 Installer.
        /// </summary>
        internal static string N_Coolendar2Installer {
            get {
                return ResourceSet.GetString("N_Coolendar2Installer");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The CoolServer database connection string in the registry is empty..
        /// </summary>
        internal static string S_CoolServerConnectionStringRegistryValueIsNullOrWhitespace {
            get {
                return ResourceSet.GetString("S_CoolServerConnectionStringRegistryValueIsNullOrWhitespace");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The CoolServer database type in the registry is empty..
        /// </summary>
        internal static string S_CoolServerDbTypeRegistryValueIsNullOrWhitespace {
            get {
                return ResourceSet.GetString("S_CoolServerDbTypeRegistryValueIsNullOrWhitespace");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The CoolServer path in the registry is empty..
        /// </summary>
        internal static string S_CoolServerPathRegistryValueIsNullOrWhitespace {
            get {
                return ResourceSet.GetString("S_CoolServerPathRegistryValueIsNullOrWhitespace");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The CoolServer version in the registry is empty..
        /// </summary>
        internal static string S_CoolServerVersionRegistryValueIsNullOrWhitespace {
            get {
                return ResourceSet.GetString("S_CoolServerVersionRegistryValueIsNullOrWhitespace");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Coolendar 2 path in the registry is empty..
        /// </summary>
        internal static string S_Coolendar2PathRegistryValueIsNullOrWhitespace {
            get {
                return ResourceSet.GetString("S_Coolendar2PathRegistryValueIsNullOrWhitespace");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Coolendar2 Server path in the registry is empty..
        /// </summary>
        internal static string S_Coolendar2ServerPathRegistryValueIsNullOrWhitespace {
            get {
                return ResourceSet.GetString("S_Coolendar2ServerPathRegistryValueIsNullOrWhitespace");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Coolendar2 Server version in the registry is empty..
        /// </summary>
        internal static string S_Coolendar2ServerVersionRegistryValueIsNullOrWhitespace {
            get {
                return ResourceSet.GetString("S_Coolendar2ServerVersionRegistryValueIsNullOrWhitespace");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Coolendar 2 version in the registry is empty..
        /// </summary>
        internal static string S_Coolendar2VersionRegistryValueIsNullOrWhitespace {
            get {
                return ResourceSet.GetString("S_Coolendar2VersionRegistryValueIsNullOrWhitespace");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The operation is canceled by the user..
        /// </summary>
        internal static string S_OperationIsCanceledByUser {
            get {
                return ResourceSet.GetString("S_OperationIsCanceledByUser");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Coolendar2 Server executable file does not exist: {0}.
        /// </summary>
        internal static string S_TheCoolendar2ServerExeFileDoesNotExist {
            get {
                return ResourceSet.GetString("S_TheCoolendar2ServerExeFileDoesNotExist");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to cancel the installation?.
        /// </summary>
        internal static string S_WantToCancelInstall {
            get {
                return ResourceSet.GetString("S_WantToCancelInstall");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to cancel the uninstallation?.
        /// </summary>
        internal static string S_WantToCancelUninstall {
            get {
                return ResourceSet.GetString("S_WantToCancelUninstall");
            }
        }
    }
}
