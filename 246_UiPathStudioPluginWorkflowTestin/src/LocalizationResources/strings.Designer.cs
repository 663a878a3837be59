namespace UiPath.Studio.Plugin.Workflow.Testing.LocalizationResources {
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
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.Testing.LocalizationResources.strings", typeof(strings).Assembly);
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

        public static string EntityQueryBuilder_AllFilter => ResourceManager.GetString("EntityQueryBuilder_AllFilter", resourceCulture);

        public static string EntityQueryBuilder_AnyFilter => ResourceManager.GetString("EntityQueryBuilder_AnyFilter", resourceCulture);

        public static string LimitFilter_ErrorMessage => ResourceManager.GetString("LimitFilter_ErrorMessage", resourceCulture);
    }
}
