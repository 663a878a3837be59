namespace UiPath.Studio.Plugin.Workflow.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the plug-in's data resources (Properties/Resources.resx).
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.Properties.Resources", typeof(Resources).Assembly);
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

        /// <summary>The default category structure of the activities panel, as XML.</summary>
        internal static string ToolboxActivities => ResourceManager.GetString("ToolboxActivities", resourceCulture);

        /// <summary>The XAML of a workflow made by Extract as Workflow; {0} is the workflow name.</summary>
        internal static string ExtractAsWorkflowTemplate => ResourceManager.GetString("ExtractAsWorkflowTemplate", resourceCulture);
    }
}
