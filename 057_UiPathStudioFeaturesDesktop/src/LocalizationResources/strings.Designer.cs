namespace UiPath.Studio.Features.Desktop.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal strings() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Features.Desktop.LocalizationResources.strings", typeof(strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        ///   Looks up a localized string similar to Your license does not include the workflow analyzer..
        /// </summary>
        public static string Feature_Analyzer_NotAvailable => ResourceManager.GetString("Feature_Analyzer_NotAvailable", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to Workflow analyzer not available.
        /// </summary>
        public static string Feature_Analyzer_NotAvailable_Title => ResourceManager.GetString("Feature_Analyzer_NotAvailable_Title", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to This feature is not available with your license..
        /// </summary>
        public static string Feature_NotAvailable_Generic => ResourceManager.GetString("Feature_NotAvailable_Generic", Culture);
    }
}
