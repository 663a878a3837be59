namespace UiPath.Studio.App.Desktop.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Studio.App.Desktop.LocalizationResources.strings", typeof(strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Certificates.
        /// </summary>
        public static string CertificateFilter_Description {
            get {
                return ResourceManager.GetString("CertificateFilter_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string ProjectExplorer_DeleteContextMenu_Header {
            get {
                return ResourceManager.GetString("ProjectExplorer_DeleteContextMenu_Header", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string ProjectExplorer_OpenContextMenu_Header {
            get {
                return ResourceManager.GetString("ProjectExplorer_OpenContextMenu_Header", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open File Location.
        /// </summary>
        public static string ProjectExplorer_OpenFileLocationContextMenu_Header {
            get {
                return ResourceManager.GetString("ProjectExplorer_OpenFileLocationContextMenu_Header", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename.
        /// </summary>
        public static string ProjectExplorer_RenameContextMenu_Header {
            get {
                return ResourceManager.GetString("ProjectExplorer_RenameContextMenu_Header", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select the folder to publish to.
        /// </summary>
        public static string PublishWindow_FolderDialogTitle {
            get {
                return ResourceManager.GetString("PublishWindow_FolderDialogTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Packages must be signed on this machine and no certificate is set. Publish the package unsigned?.
        /// </summary>
        public static string PublishWindow_NoCertificate_Confirmation {
            get {
                return ResourceManager.GetString("PublishWindow_NoCertificate_Confirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Package name.
        /// </summary>
        public static string PublishWindow_PublishPackageName {
            get {
                return ResourceManager.GetString("PublishWindow_PublishPackageName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Object library.
        /// </summary>
        public static string PublishWizard_ObjectBrowserPage_Caption {
            get {
                return ResourceManager.GetString("PublishWizard_ObjectBrowserPage_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The certificate cannot be opened with this password..
        /// </summary>
        public static string Validation_CertificateInvalid {
            get {
                return ResourceManager.GetString("Validation_CertificateInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The certificate file does not exist..
        /// </summary>
        public static string Validation_CertificateNotFound {
            get {
                return ResourceManager.GetString("Validation_CertificateNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The certificate needs a password..
        /// </summary>
        public static string Validation_CertificatePasswordRequired {
            get {
                return ResourceManager.GetString("Validation_CertificatePasswordRequired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The feed must be a web address or a folder..
        /// </summary>
        public static string Validation_FeedUrlInvalid {
            get {
                return ResourceManager.GetString("Validation_FeedUrlInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The feed address is required..
        /// </summary>
        public static string Validation_FeedUrlRequired {
            get {
                return ResourceManager.GetString("Validation_FeedUrlRequired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} is required..
        /// </summary>
        public static string Validation_FieldRequired {
            get {
                return ResourceManager.GetString("Validation_FieldRequired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} cannot be longer than {1} characters..
        /// </summary>
        public static string Validation_FieldTooLong {
            get {
                return ResourceManager.GetString("Validation_FieldTooLong", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A folder or file with this name already exists here..
        /// </summary>
        public static string Validation_FolderExists {
            get {
                return ResourceManager.GetString("Validation_FolderExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The icon must be a web address or a file that exists..
        /// </summary>
        public static string Validation_IconNotFound {
            get {
                return ResourceManager.GetString("Validation_IconNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The name cannot be empty..
        /// </summary>
        public static string Validation_NameEmpty {
            get {
                return ResourceManager.GetString("Validation_NameEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The name holds characters that a file name cannot hold..
        /// </summary>
        public static string Validation_NameInvalidCharacters {
            get {
                return ResourceManager.GetString("Validation_NameInvalidCharacters", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} can hold only letters, digits and single '.', '-' or '_' between them..
        /// </summary>
        public static string Validation_PackageIdInvalid {
            get {
                return ResourceManager.GetString("Validation_PackageIdInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The timestamp server must be a web address..
        /// </summary>
        public static string Validation_TimestamperInvalid {
            get {
                return ResourceManager.GetString("Validation_TimestamperInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The version must be Major.Minor.Patch, with an optional fourth number and prerelease label..
        /// </summary>
        public static string Validation_VersionInvalid {
            get {
                return ResourceManager.GetString("Validation_VersionInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The version is required..
        /// </summary>
        public static string Validation_VersionRequired {
            get {
                return ResourceManager.GetString("Validation_VersionRequired", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Copying....
        /// </summary>
        public static string CopyBusyMessage {
            get {
                return ResourceManager.GetString("CopyBusyMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Deleting....
        /// </summary>
        public static string DeleteBusyMessage {
            get {
                return ResourceManager.GetString("DeleteBusyMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Renaming....
        /// </summary>
        public static string RenameBusyMessage {
            get {
                return ResourceManager.GetString("RenameBusyMessage", resourceCulture);
            }
        }

            /// <summary>
        ///   Looks up a localized string similar to Copying {0} to {1}....
        /// </summary>
        public static string CopyProjectBusyMessage {
            get {
                return ResourceManager.GetString("CopyProjectBusyMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Local.
        /// </summary>
        public static string Diff_Local {
            get {
                return ResourceManager.GetString("Diff_Local", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check in before publishing.
        /// </summary>
        public static string EnforceCheckInOnPublishLabel {
            get {
                return ResourceManager.GetString("EnforceCheckInOnPublishLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading....
        /// </summary>
        public static string LoadingBusyMessage {
            get {
                return ResourceManager.GetString("LoadingBusyMessage", resourceCulture);
            }
        }
            /// <summary>
        ///   Looks up a localized string similar to Remote
        /// </summary>
        public static string Diff_Remote {
            get {
                return ResourceManager.GetString("Diff_Remote", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Retry
        /// </summary>
        public static string Retry {
            get {
                return ResourceManager.GetString("Retry", resourceCulture);
            }
        }


        /// <summary>
        ///   Looks up a localized string similar to On
        /// </summary>
        public static string ToggleButton_EnableText {
            get {
                return ResourceManager.GetString("ToggleButton_EnableText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Off
        /// </summary>
        public static string ToggleButton_DisableText {
            get {
                return ResourceManager.GetString("ToggleButton_DisableText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to  Restart the application to apply the change.
        /// </summary>
        public static string RestartStudio_Message {
            get {
                return ResourceManager.GetString("RestartStudio_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The setting was saved as your default.
        /// </summary>
        public static string SettingSavedDefaultMessage {
            get {
                return ResourceManager.GetString("SettingSavedDefaultMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The setting was reset to its default.
        /// </summary>
        public static string SettingResetedMessage {
            get {
                return ResourceManager.GetString("SettingResetedMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This setting is enforced by your organization's governance policy.
        /// </summary>
        public static string Governance_ActionDisabled {
            get {
                return ResourceManager.GetString("Governance_ActionDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Publish options
        /// </summary>
        public static string PublishWizard_PublishOptionsPage_Caption {
            get {
                return ResourceManager.GetString("PublishWizard_PublishOptionsPage_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Package properties
        /// </summary>
        public static string PublishWizard_PackagePropertiesPage_Caption {
            get {
                return ResourceManager.GetString("PublishWizard_PackagePropertiesPage_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export as Template
        /// </summary>
        public static string ExportAsTemplateProject_DialogTitle {
            get {
                return ResourceManager.GetString("ExportAsTemplateProject_DialogTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export
        /// </summary>
        public static string ExportAsTemplateProject_FinishButtonLabel {
            get {
                return ResourceManager.GetString("ExportAsTemplateProject_FinishButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The template project was created. Open it now?
        /// </summary>
        public static string ExportAsTemplateProject_OpenProjectQuestion {
            get {
                return ResourceManager.GetString("ExportAsTemplateProject_OpenProjectQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create a template project from the current project.
        /// </summary>
        public static string TemplateProjectDescription {
            get {
                return ResourceManager.GetString("TemplateProjectDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The folder doesn't exist.
        /// </summary>
        public static string Validation_FolderNotFound {
            get {
                return ResourceManager.GetString("Validation_FolderNotFound", resourceCulture);
            }
        }
        
        public static string PublishWindow_ValidationStepHeaderFormat {
            get {
                return ResourceManager.GetString("PublishWindow_ValidationStepHeaderFormat", resourceCulture);
            }
        }
        
        public static string PublishWizard_CertificateSigningPage_Caption {
            get {
                return ResourceManager.GetString("PublishWizard_CertificateSigningPage_Caption", resourceCulture);
            }
        }
        
        public static string PublishWindow_VersionHeader {
            get {
                return ResourceManager.GetString("PublishWindow_VersionHeader", resourceCulture);
            }
        }
        
        public static string ProjectExplorer_SetAsEntryPointContextMenu_Header {
            get {
                return ResourceManager.GetString("ProjectExplorer_SetAsEntryPointContextMenu_Header", resourceCulture);
            }
        }
        
        public static string Validation_IdentifierInvalidCharacters {
            get {
                return ResourceManager.GetString("Validation_IdentifierInvalidCharacters", resourceCulture);
            }
        }
    
        public static string FileAlreadyExistsError {
            get {
                return ResourceManager.GetString("FileAlreadyExistsError", resourceCulture);
            }
        }
        
        public static string ValidateWorkflow_IsNotValidMessage {
            get {
                return ResourceManager.GetString("ValidateWorkflow_IsNotValidMessage", resourceCulture);
            }
        }
            
        public static string LearnMore_Text {
            get {
                return ResourceManager.GetString("LearnMore_Text", resourceCulture);
            }
        }
        
        public static string DontShowAgain_Text {
            get {
                return ResourceManager.GetString("DontShowAgain_Text", resourceCulture);
            }
        }
        
        public static string ExtractAsFileTemplate_Suffix {
            get {
                return ResourceManager.GetString("ExtractAsFileTemplate_Suffix", resourceCulture);
            }
        }
        
        public static string ProjectExplorer_ExtractAsTemplateContextMenu_Header {
            get {
                return ResourceManager.GetString("ProjectExplorer_ExtractAsTemplateContextMenu_Header", resourceCulture);
            }
        }
        
        public static string CommaListSeparator {
            get {
                return ResourceManager.GetString("CommaListSeparator", resourceCulture);
            }
        }
        
        public static string ExperimentalFormat {
            get {
                return ResourceManager.GetString("ExperimentalFormat", resourceCulture);
            }
        }
        
        public static string TooltipFormat {
            get {
                return ResourceManager.GetString("TooltipFormat", resourceCulture);
            }
        }
        
        public static string Window_Title_ReadOnlyDecorator {
            get {
                return ResourceManager.GetString("Window_Title_ReadOnlyDecorator", resourceCulture);
            }
        }
    }
}
