namespace UiPath.Studio.Plugin.Workflow.LocalizationResources {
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
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.LocalizationResources.strings", typeof(strings).Assembly);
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

        public static string OutputWindow_AssertFail_Tooltip => ResourceManager.GetString("OutputWindow_AssertFail_Tooltip", resourceCulture);

        public static string OutputWindow_AssertPass_Tooltip => ResourceManager.GetString("OutputWindow_AssertPass_Tooltip", resourceCulture);
    }
}
