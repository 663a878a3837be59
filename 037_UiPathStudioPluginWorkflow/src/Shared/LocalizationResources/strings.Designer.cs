namespace UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources {
    /// <summary>The plug-in's shared texts (strings.resx).</summary>
    public class strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal strings() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.strings", typeof(strings).Assembly);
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

        public static string Adornment_GenerateComment => ResourceManager.GetString("Adornment_GenerateComment", resourceCulture);

        public static string Adornment_ImplementCandidate => ResourceManager.GetString("Adornment_ImplementCandidate", resourceCulture);

        public static string CSharp_ExpressionLanguage_Text => ResourceManager.GetString("CSharp_ExpressionLanguage_Text", resourceCulture);

        public static string ProjectPublish_InvalidFiles => ResourceManager.GetString("ProjectPublish_InvalidFiles", resourceCulture);

        public static string ProjectPublish_NoPublishableTests => ResourceManager.GetString("ProjectPublish_NoPublishableTests", resourceCulture);

        public static string ProjectPublish_ProjectNameIsEmpty => ResourceManager.GetString("ProjectPublish_ProjectNameIsEmpty", resourceCulture);

        public static string ProjectPublish_ProjectNameIsTooLong => ResourceManager.GetString("ProjectPublish_ProjectNameIsTooLong", resourceCulture);

        public static string ProjectPublish_WFAnalyzerErrors => ResourceManager.GetString("ProjectPublish_WFAnalyzerErrors", resourceCulture);

        public static string FolderExists_Question => ResourceManager.GetString("FolderExists_Question", resourceCulture);

        public static string FolderExists_Warning => ResourceManager.GetString("FolderExists_Warning", resourceCulture);

        public static string TemplateProject_BlankTemplate_DefaultName => ResourceManager.GetString("TemplateProject_BlankTemplate_DefaultName", resourceCulture);

        public static string TemplateProject_BlankTemplate_Description => ResourceManager.GetString("TemplateProject_BlankTemplate_Description", resourceCulture);

        public static string TemplateProject_BlankTemplate_Title => ResourceManager.GetString("TemplateProject_BlankTemplate_Title", resourceCulture);

        public static string TestCase_HasMissingVariations => ResourceManager.GetString("TestCase_HasMissingVariations", resourceCulture);

        public static string VB_ExpressionLanguage_Text => ResourceManager.GetString("VB_ExpressionLanguage_Text", resourceCulture);
    }
}
