namespace UiPath.Studio.Orchestrator.LocalizationResources {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Studio.Orchestrator.LocalizationResources.strings", typeof(strings).Assembly);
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

        /// <summary>
        ///   Looks up a localized string similar to The server address has changed. Refresh the resources from the new server?.
        /// </summary>
        public static string Cloud_ServerUrlChanged_RefreshConfirmation {
            get {
                return ResourceManager.GetString("Cloud_ServerUrlChanged_RefreshConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Assets.
        /// </summary>
        public static string Folders_Assets {
            get {
                return ResourceManager.GetString("Folders_Assets", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Entities.
        /// </summary>
        public static string Folders_Entities {
            get {
                return ResourceManager.GetString("Folders_Entities", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description: .
        /// </summary>
        public static string Folders_FolderDescription {
            get {
                return ResourceManager.GetString("Folders_FolderDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Folder: .
        /// </summary>
        public static string Folders_FolderName {
            get {
                return ResourceManager.GetString("Folders_FolderName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No folder selected.
        /// </summary>
        public static string Folders_NoCurrentFolder {
            get {
                return ResourceManager.GetString("Folders_NoCurrentFolder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Processes.
        /// </summary>
        public static string Folders_Processes {
            get {
                return ResourceManager.GetString("Folders_Processes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Queues.
        /// </summary>
        public static string Folders_Queues {
            get {
                return ResourceManager.GetString("Folders_Queues", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server connection.
        /// </summary>
        public static string Orchestrator_Cloud_Connection {
            get {
                return ResourceManager.GetString("Orchestrator_Cloud_Connection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not connected.
        /// </summary>
        public static string Orchestrator_NoConfiguredConnection {
            get {
                return ResourceManager.GetString("Orchestrator_NoConfiguredConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No server connection is configured..
        /// </summary>
        public static string Orchestrator_NotConfigured_Tooltip {
            get {
                return ResourceManager.GetString("Orchestrator_NotConfigured_Tooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Resources.
        /// </summary>
        public static string Orchestrator_Resources {
            get {
                return ResourceManager.GetString("Orchestrator_Resources", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Robot error.
        /// </summary>
        public static string Orchestrator_RobotError {
            get {
                return ResourceManager.GetString("Orchestrator_RobotError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The robot service reported an error: {0}.
        /// </summary>
        public static string Orchestrator_RobotError_Tooltip {
            get {
                return ResourceManager.GetString("Orchestrator_RobotError_Tooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The robot service cannot be reached..
        /// </summary>
        public static string Orchestrator_RobotUnavailable_Tooltip {
            get {
                return ResourceManager.GetString("Orchestrator_RobotUnavailable_Tooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Service unavailable.
        /// </summary>
        public static string Orchestrator_ServiceUnavailable {
            get {
                return ResourceManager.GetString("Orchestrator_ServiceUnavailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server: .
        /// </summary>
        public static string Orchestrator_Url {
            get {
                return ResourceManager.GetString("Orchestrator_Url", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connect to server.
        /// </summary>
        public static string Resources_ConnectToOrchestrator {
            get {
                return ResourceManager.GetString("Resources_ConnectToOrchestrator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnect.
        /// </summary>
        public static string Resources_Disconnect {
            get {
                return ResourceManager.GetString("Resources_Disconnect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Entities of the data service.
        /// </summary>
        public static string Resources_EntitiesStore {
            get {
                return ResourceManager.GetString("Resources_EntitiesStore", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} records.
        /// </summary>
        public static string Resources_EntityRecords {
            get {
                return ResourceManager.GetString("Resources_EntityRecords", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} {1}.
        /// </summary>
        public static string Resources_EntityTooltipFormat {
            get {
                return ResourceManager.GetString("Resources_EntityTooltipFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}.
        /// </summary>
        public static string Resources_EntityTooltipFormatShort {
            get {
                return ResourceManager.GetString("Resources_EntityTooltipFormatShort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import.
        /// </summary>
        public static string Resources_Import {
            get {
                return ResourceManager.GetString("Resources_Import", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} Package: {1} Version: {2}.
        /// </summary>
        public static string Resources_ProcessTooltipFormat {
            get {
                return ResourceManager.GetString("Resources_ProcessTooltipFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string Resources_Refresh {
            get {
                return ResourceManager.GetString("Resources_Refresh", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Refreshing the resources....
        /// </summary>
        public static string Resources_RefreshBusyMessage {
            get {
                return ResourceManager.GetString("Resources_RefreshBusyMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sign in.
        /// </summary>
        public static string Resources_SignInLabel {
            get {
                return ResourceManager.GetString("Resources_SignInLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} {1}.
        /// </summary>
        public static string Resources_TooltipFormat {
            get {
                return ResourceManager.GetString("Resources_TooltipFormat", resourceCulture);
            }
        }
    }
}
