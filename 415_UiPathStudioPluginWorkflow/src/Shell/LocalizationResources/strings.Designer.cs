namespace UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal strings() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources.strings", typeof(strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static string ExtractAsLibrary {
            get { return ResourceManager.GetString("ExtractAsLibrary", resourceCulture); }
        }
        
        internal static string ExtractAsLibrary_Completed {
            get { return ResourceManager.GetString("ExtractAsLibrary_Completed", resourceCulture); }
        }
        
        internal static string ExtractAsLibrary_CreateLibraryFailed {
            get { return ResourceManager.GetString("ExtractAsLibrary_CreateLibraryFailed", resourceCulture); }
        }
        
        internal static string ExtractAsLibrary_DeletingWorkflows {
            get { return ResourceManager.GetString("ExtractAsLibrary_DeletingWorkflows", resourceCulture); }
        }
        
        internal static string ExtractAsLibrary_InstallingPackage {
            get { return ResourceManager.GetString("ExtractAsLibrary_InstallingPackage", resourceCulture); }
        }
        
        internal static string ExtractAsLibrary_InstallingPackageFailed {
            get { return ResourceManager.GetString("ExtractAsLibrary_InstallingPackageFailed", resourceCulture); }
        }
        
        internal static string ExtractAsLibrary_ProjectCreatedSuccessQuestion {
            get { return ResourceManager.GetString("ExtractAsLibrary_ProjectCreatedSuccessQuestion", resourceCulture); }
        }
        
        internal static string ExtractAsLibrary_ProjectCreatedTitle {
            get { return ResourceManager.GetString("ExtractAsLibrary_ProjectCreatedTitle", resourceCulture); }
        }
        
        internal static string ExtractAsLibrary_ReplacingInvokesMessage {
            get { return ResourceManager.GetString("ExtractAsLibrary_ReplacingInvokesMessage", resourceCulture); }
        }
        
        internal static string ExtractAsLibrary_ReplacingWorkflowsMessage {
            get { return ResourceManager.GetString("ExtractAsLibrary_ReplacingWorkflowsMessage", resourceCulture); }
        }
        
        internal static string ExtractAsLibrary_ValidationFailed {
            get { return ResourceManager.GetString("ExtractAsLibrary_ValidationFailed", resourceCulture); }
        }
        
        internal static string NewItemWizardWindow_TargetFramework_Windows {
            get { return ResourceManager.GetString("NewItemWizardWindow_TargetFramework_Windows", resourceCulture); }
        }
        
        internal static string NewItemWizardWindow_TargetFramework_Windows_Description {
            get { return ResourceManager.GetString("NewItemWizardWindow_TargetFramework_Windows_Description", resourceCulture); }
        }
        
        internal static string NewItemWizardWindow_TargetFramework_Portable {
            get { return ResourceManager.GetString("NewItemWizardWindow_TargetFramework_Portable", resourceCulture); }
        }
        
        internal static string NewItemWizardWindow_TargetFramework_Portable_Description {
            get { return ResourceManager.GetString("NewItemWizardWindow_TargetFramework_Portable_Description", resourceCulture); }
        }
        
        internal static string NewItemWizardWindow_TargetFramework_Legacy {
            get { return ResourceManager.GetString("NewItemWizardWindow_TargetFramework_Legacy", resourceCulture); }
        }
        
        internal static string NewItemWizardWindow_TargetFramework_Legacy_Description {
            get { return ResourceManager.GetString("NewItemWizardWindow_TargetFramework_Legacy_Description", resourceCulture); }
        }
    }
}
