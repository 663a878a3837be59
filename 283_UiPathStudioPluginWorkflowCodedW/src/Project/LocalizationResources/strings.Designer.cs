namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    public class strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal strings() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.LocalizationResources.strings", typeof(strings).Assembly);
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

        public static string CodeAnalysis_ShowPotentialFixes => ResourceManager.GetString("CodeAnalysis_ShowPotentialFixes", resourceCulture);

        public static string CodeGeneartion_Prefix => ResourceManager.GetString("CodeGeneartion_Prefix", resourceCulture);

        public static string CodeGenerationWindow_Label => ResourceManager.GetString("CodeGenerationWindow_Label", resourceCulture);

        public static string CodeGeneration_GeneratingCode => ResourceManager.GetString("CodeGeneration_GeneratingCode", resourceCulture);

        public static string CodeGeneration_LogMessage_Failure => ResourceManager.GetString("CodeGeneration_LogMessage_Failure", resourceCulture);

        public static string CodeGeneration_LogMessage_Issued => ResourceManager.GetString("CodeGeneration_LogMessage_Issued", resourceCulture);

        public static string CodeGeneration_LogMessage_Success => ResourceManager.GetString("CodeGeneration_LogMessage_Success", resourceCulture);

        public static string CodeGeneration_LogMessage_Success_NewUsings => ResourceManager.GetString("CodeGeneration_LogMessage_Success_NewUsings", resourceCulture);

        public static string CodeGeneration_Result => ResourceManager.GetString("CodeGeneration_Result", resourceCulture);

        public static string GenerateCodeButton_ToolTip_Disabled => ResourceManager.GetString("GenerateCodeButton_ToolTip_Disabled", resourceCulture);

        public static string RenameMetadataErrorMessage => ResourceManager.GetString("RenameMetadataErrorMessage", resourceCulture);

        public static string RenameMetadataNoIdentifierErrorMessage => ResourceManager.GetString("RenameMetadataNoIdentifierErrorMessage", resourceCulture);

        public static string ValidationError => ResourceManager.GetString("ValidationError", resourceCulture);

        public static string ValidationInfo => ResourceManager.GetString("ValidationInfo", resourceCulture);

        public static string ValidationWarning => ResourceManager.GetString("ValidationWarning", resourceCulture);

        public static string WaitingForResponse => ResourceManager.GetString("WaitingForResponse", resourceCulture);
    }
}
