namespace UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources {
    /// <summary>The plug-in's shared error messages (ExceptionMessages.resx).</summary>
    public class ExceptionMessages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ExceptionMessages() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.ExceptionMessages", typeof(ExceptionMessages).Assembly);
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

        public static string AProjectIsAlreadyLoaded => ResourceManager.GetString("AProjectIsAlreadyLoaded", resourceCulture);

        public static string AssemblyCacheNotGenerated => ResourceManager.GetString("AssemblyCacheNotGenerated", resourceCulture);

        public static string ExportAsTemplateProjectFailed => ResourceManager.GetString("ExportAsTemplateProjectFailed", resourceCulture);

        public static string CannotEditProject => ResourceManager.GetString("CannotEditProject", resourceCulture);

        public static string TemplateNotImplemented => ResourceManager.GetString("TemplateNotImplemented", resourceCulture);

        public static string TemplateTypeNotSupported => ResourceManager.GetString("TemplateTypeNotSupported", resourceCulture);

        public static string FailedToCreateDocumentBasedOnTemplate => ResourceManager.GetString("FailedToCreateDocumentBasedOnTemplate", resourceCulture);
    }
}
