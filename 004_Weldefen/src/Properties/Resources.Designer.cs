namespace Weldefen.Coolendar2Server2p0p6ConnStringUpdater.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Weldefen.Coolendar2Server2p0p6ConnStringUpdater.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The CoolServer database connection string in the registry is empty..
        /// </summary>
        internal static string S_CoolServerConnectionStringRegistryValueIsNullOrWhitespace {
            get {
                return ResourceManager.GetString("S_CoolServerConnectionStringRegistryValueIsNullOrWhitespace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The CoolServer database type in the registry is empty..
        /// </summary>
        internal static string S_CoolServerDbTypeRegistryValueIsNullOrWhitespace {
            get {
                return ResourceManager.GetString("S_CoolServerDbTypeRegistryValueIsNullOrWhitespace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The CoolServer path in the registry is empty..
        /// </summary>
        internal static string S_CoolServerPathRegistryValueIsNullOrWhitespace {
            get {
                return ResourceManager.GetString("S_CoolServerPathRegistryValueIsNullOrWhitespace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The CoolServer version in the registry is empty..
        /// </summary>
        internal static string S_CoolServerVersionRegistryValueIsNullOrWhitespace {
            get {
                return ResourceManager.GetString("S_CoolServerVersionRegistryValueIsNullOrWhitespace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Coolendar2 Server path in the registry is empty..
        /// </summary>
        internal static string S_Coolendar2ServerPathRegistryValueIsNullOrWhitespace {
            get {
                return ResourceManager.GetString("S_Coolendar2ServerPathRegistryValueIsNullOrWhitespace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Coolendar2 Server version in the registry is empty..
        /// </summary>
        internal static string S_Coolendar2ServerVersionRegistryValueIsNullOrWhitespace {
            get {
                return ResourceManager.GetString("S_Coolendar2ServerVersionRegistryValueIsNullOrWhitespace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Coolendar2 Server executable file does not exist: {0}.
        /// </summary>
        internal static string S_TheCoolendar2ServerExeFileDoesNotExist {
            get {
                return ResourceManager.GetString("S_TheCoolendar2ServerExeFileDoesNotExist", resourceCulture);
            }
        }
    }
}
