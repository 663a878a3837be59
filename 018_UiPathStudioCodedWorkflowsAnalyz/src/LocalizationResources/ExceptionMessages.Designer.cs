namespace UiPath.Studio.CodedWorkflows.Analyzer.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ExceptionMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal ExceptionMessages() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.CodedWorkflows.Analyzer.LocalizationResources.ExceptionMessages", typeof(ExceptionMessages).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        ///   Looks up a localized string similar to The project {0} was not found in the code analysis workspace..
        /// </summary>
        internal static string AddAssemblyReference_ProjectNotFound => ResourceManager.GetString("AddAssemblyReference_ProjectNotFound", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to No assembly paths were given..
        /// </summary>
        internal static string OpenProject_NoAssemblyPaths => ResourceManager.GetString("OpenProject_NoAssemblyPaths", Culture);
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to remove the reference {0} from code analysis: {1}.
        /// </summary>
        internal static string RemoveAssemblyReference_FailedToRemove => ResourceManager.GetString("RemoveAssemblyReference_FailedToRemove", Culture);
    }
}
