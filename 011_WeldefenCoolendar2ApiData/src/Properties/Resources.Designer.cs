namespace Weldefen.Coolendar2Api.Data.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Weldefen.Coolendar2Api.Data.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The domain or IP '{0}' is disabled.
        /// </summary>
        internal static string S_DisabledDomainOrIp {
            get {
                return ResourceManager.GetString("S_DisabledDomainOrIp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The domain or IP '{0}' is not registered.
        /// </summary>
        internal static string S_NoDomainOrIp {
            get {
                return ResourceManager.GetString("S_NoDomainOrIp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The repeat period '{0}' is not valid.
        /// </summary>
        internal static string S_TheRepeatPeriodIsNotValid {
            get {
                return ResourceManager.GetString("S_TheRepeatPeriodIsNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The server key {0} is not valid.
        /// </summary>
        internal static string S_TheServerKeyIsNotValid {
            get {
                return ResourceManager.GetString("S_TheServerKeyIsNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The user key {0} is not valid.
        /// </summary>
        internal static string S_TheUserKeyIsNotValid {
            get {
                return ResourceManager.GetString("S_TheUserKeyIsNotValid", resourceCulture);
            }
        }
    }
}
