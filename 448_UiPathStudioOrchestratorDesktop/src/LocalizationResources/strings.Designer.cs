namespace UiPath.Studio.Orchestrator.Desktop.LocalizationResources {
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
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Studio.Orchestrator.Desktop.LocalizationResources.strings", typeof(strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string Folders_Assets {
            get {
                return ResourceManager.GetString("Folders_Assets", resourceCulture);
            }
        }
        public static string Folders_Entities {
            get {
                return ResourceManager.GetString("Folders_Entities", resourceCulture);
            }
        }
        public static string Folders_Processes {
            get {
                return ResourceManager.GetString("Folders_Processes", resourceCulture);
            }
        }
        public static string Folders_Queues {
            get {
                return ResourceManager.GetString("Folders_Queues", resourceCulture);
            }
        }
        public static string Orchestrator_Resources {
            get {
                return ResourceManager.GetString("Orchestrator_Resources", resourceCulture);
            }
        }
        public static string Resources_EntitiesStore {
            get {
                return ResourceManager.GetString("Resources_EntitiesStore", resourceCulture);
            }
        }
        public static string Resources_EntityRecords {
            get {
                return ResourceManager.GetString("Resources_EntityRecords", resourceCulture);
            }
        }
        public static string Resources_EntityTooltipFormat {
            get {
                return ResourceManager.GetString("Resources_EntityTooltipFormat", resourceCulture);
            }
        }
        public static string Resources_EntityTooltipFormatShort {
            get {
                return ResourceManager.GetString("Resources_EntityTooltipFormatShort", resourceCulture);
            }
        }
        public static string Resources_Import {
            get {
                return ResourceManager.GetString("Resources_Import", resourceCulture);
            }
        }
        public static string Resources_ProcessTooltipFormat {
            get {
                return ResourceManager.GetString("Resources_ProcessTooltipFormat", resourceCulture);
            }
        }
        public static string Resources_TooltipFormat {
            get {
                return ResourceManager.GetString("Resources_TooltipFormat", resourceCulture);
            }
        }
    }
}
