namespace UiPath.Studio.Shell.LocalizationResources {
    /// <summary>The texts of the resource file beside this class (not in the sources: plain English).</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    public class ExceptionMessages {
        private static global::System.Resources.ResourceManager resourceMan;
        internal ExceptionMessages() { }
        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("UiPath.Studio.Shell.LocalizationResources.ExceptionMessages", typeof(ExceptionMessages).Assembly);
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        public static string LicenseAcquireOrchestratorError => ResourceManager.GetString("LicenseAcquireOrchestratorError", Culture);
        public static string LicenseActivationError => ResourceManager.GetString("LicenseActivationError", Culture);
        public static string LicenseErrorBeforeStartDate => ResourceManager.GetString("LicenseErrorBeforeStartDate", Culture);
        public static string LicenseErrorInvalidLicense => ResourceManager.GetString("LicenseErrorInvalidLicense", Culture);
        public static string LicenseErrorLicenseExpired => ResourceManager.GetString("LicenseErrorLicenseExpired", Culture);
        public static string LicenseErrorNoStudioProduct => ResourceManager.GetString("LicenseErrorNoStudioProduct", Culture);
        public static string LicenseErrorSystemTimeTampering => ResourceManager.GetString("LicenseErrorSystemTimeTampering", Culture);
        public static string LicenseErrorUnknownReason => ResourceManager.GetString("LicenseErrorUnknownReason", Culture);
        public static string NoTenantsAvailable => ResourceManager.GetString("NoTenantsAvailable", Culture);
        public static string Orchestrator_StandaloneLicenseRequired => ResourceManager.GetString("Orchestrator_StandaloneLicenseRequired", Culture);
        public static string ProjectItems_FileDoesNotExist => ResourceManager.GetString("ProjectItems_FileDoesNotExist", Culture);
        public static string ProjectSaveAsFailed => ResourceManager.GetString("ProjectSaveAsFailed", Culture);
        public static string SaveAs_FolderAlreadyExists => ResourceManager.GetString("SaveAs_FolderAlreadyExists", Culture);
        public static string SaveInCloud_Failed => ResourceManager.GetString("SaveInCloud_Failed", Culture);
        public static string UpdateAddFileAssociationFailure => ResourceManager.GetString("UpdateAddFileAssociationFailure", Culture);
        public static string UpdateCanNotRemoveStub => ResourceManager.GetString("UpdateCanNotRemoveStub", Culture);
        public static string UpdateCanNotRepairExtension => ResourceManager.GetString("UpdateCanNotRepairExtension", Culture);
        public static string UpdateRemoveFileAssociationFailure => ResourceManager.GetString("UpdateRemoveFileAssociationFailure", Culture);
    }
}
