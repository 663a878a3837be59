namespace UiPath.Studio.Forms.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Forms.LocalizationResources.Resources", typeof(Resources).Assembly);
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
        
        
        /// <summary>
        ///   Looks up a localized string similar to NewForm.
        /// </summary>
        public static string CreateNewFormDefaultName {
            get {
                return ResourceManager.GetString("CreateNewFormDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New form.
        /// </summary>
        public static string CreateNewFormTitle {
            get {
                return ResourceManager.GetString("CreateNewFormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to More than one form has the same id..
        /// </summary>
        public static string Error_FailedGenerateFormsExecutionData_DuplicateIds {
            get {
                return ResourceManager.GetString("Error_FailedGenerateFormsExecutionData_DuplicateIds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The forms could not be prepared for running..
        /// </summary>
        public static string Error_FailedToInitializeBrowser {
            get {
                return ResourceManager.GetString("Error_FailedToInitializeBrowser", resourceCulture);
            }
        }
    }
}
