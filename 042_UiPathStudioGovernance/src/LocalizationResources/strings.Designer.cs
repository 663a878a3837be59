namespace UiPath.Studio.Governance.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal strings() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Governance.LocalizationResources.strings", typeof(strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The governance file could not be generated..
        /// </summary>
        public static string GenerateGovernanceCommand_Error {
            get {
                return ResourceManager.GetString("GenerateGovernanceCommand_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Governance files.
        /// </summary>
        public static string GenerateGovernanceCommand_GovernanceFilesDescription {
            get {
                return ResourceManager.GetString("GenerateGovernanceCommand_GovernanceFilesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save the governance file.
        /// </summary>
        public static string GenerateGovernanceCommand_SelectFileTitle {
            get {
                return ResourceManager.GetString("GenerateGovernanceCommand_SelectFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export the current settings as a governance file..
        /// </summary>
        public static string GenerateGovernanceCommand_ToolTip {
            get {
                return ResourceManager.GetString("GenerateGovernanceCommand_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export the current settings as a server governance policy..
        /// </summary>
        public static string GenerateRoboticOpsPolicyCommand_ToolTip {
            get {
                return ResourceManager.GetString("GenerateRoboticOpsPolicyCommand_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cache.
        /// </summary>
        public static string Governance_Cache {
            get {
                return ResourceManager.GetString("Governance_Cache", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} (cached).
        /// </summary>
        public static string Governance_CachedSource {
            get {
                return ResourceManager.GetString("Governance_CachedSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source:.
        /// </summary>
        public static string Governance_ConfigSource {
            get {
                return ResourceManager.GetString("Governance_ConfigSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default policy.
        /// </summary>
        public static string Governance_DefaultName {
            get {
                return ResourceManager.GetString("Governance_DefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string Governance_Error {
            get {
                return ResourceManager.GetString("Governance_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to load from {0}; the cached policy is used..
        /// </summary>
        public static string Governance_FailedToLoad {
            get {
                return ResourceManager.GetString("Governance_FailedToLoad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to load from {0}; no cached policy is available..
        /// </summary>
        public static string Governance_FailedToLoadNoCache {
            get {
                return ResourceManager.GetString("Governance_FailedToLoadNoCache", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string Governance_None {
            get {
                return ResourceManager.GetString("Governance_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No governance policy is available..
        /// </summary>
        public static string Governance_NotAvailable {
            get {
                return ResourceManager.GetString("Governance_NotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Policy name:.
        /// </summary>
        public static string Governance_PolicyName {
            get {
                return ResourceManager.GetString("Governance_PolicyName", resourceCulture);
            }
        }
    }
}
