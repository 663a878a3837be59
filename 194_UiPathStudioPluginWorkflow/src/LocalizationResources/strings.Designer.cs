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

        public static string Month_January => ResourceManager.GetString("Month_January", resourceCulture);

        public static string Month_February => ResourceManager.GetString("Month_February", resourceCulture);

        public static string Month_March => ResourceManager.GetString("Month_March", resourceCulture);

        public static string Month_April => ResourceManager.GetString("Month_April", resourceCulture);

        public static string Month_May => ResourceManager.GetString("Month_May", resourceCulture);

        public static string Month_June => ResourceManager.GetString("Month_June", resourceCulture);

        public static string Month_July => ResourceManager.GetString("Month_July", resourceCulture);

        public static string Month_August => ResourceManager.GetString("Month_August", resourceCulture);

        public static string Month_September => ResourceManager.GetString("Month_September", resourceCulture);

        public static string Month_October => ResourceManager.GetString("Month_October", resourceCulture);

        public static string Month_November => ResourceManager.GetString("Month_November", resourceCulture);

        public static string Month_December => ResourceManager.GetString("Month_December", resourceCulture);
    }
}
