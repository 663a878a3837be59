namespace UiPath.Studio.Plugin.Workflow.LocalizationResources {
    /// <summary>The plug-in's error messages (ExceptionMessages.resx).</summary>
    public class ExceptionMessages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ExceptionMessages() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.LocalizationResources.ExceptionMessages", typeof(ExceptionMessages).Assembly);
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

        public static string AddVariable_InvalidName_WithParameter => ResourceManager.GetString("AddVariable_InvalidName_WithParameter", resourceCulture);

        public static string BusinessWorkflow_CouldNotReadFile => ResourceManager.GetString("BusinessWorkflow_CouldNotReadFile", resourceCulture);

        public static string BusinessWorkflow_ErrorValidatingFile => ResourceManager.GetString("BusinessWorkflow_ErrorValidatingFile", resourceCulture);

        public static string BusinessWorkflow_InvalidRootActivity => ResourceManager.GetString("BusinessWorkflow_InvalidRootActivity", resourceCulture);

        public static string BusinessWorkflow_MissingActivityBuilderImplementation => ResourceManager.GetString("BusinessWorkflow_MissingActivityBuilderImplementation", resourceCulture);

        public static string BusinessWorkflow_MissingNamespaceDeclarations => ResourceManager.GetString("BusinessWorkflow_MissingNamespaceDeclarations", resourceCulture);

        public static string BusinessWorkflow_MissingVariables => ResourceManager.GetString("BusinessWorkflow_MissingVariables", resourceCulture);

        public static string BusinessWorkflow_MissingWorkspaceVariable => ResourceManager.GetString("BusinessWorkflow_MissingWorkspaceVariable", resourceCulture);

        public static string BusinessWorkflow_TooManyWorkspaceVariables => ResourceManager.GetString("BusinessWorkflow_TooManyWorkspaceVariables", resourceCulture);

        public static string CSharp5OrLowerVersionError => ResourceManager.GetString("CSharp5OrLowerVersionError", resourceCulture);

        public static string ExistingAppDomain => ResourceManager.GetString("ExistingAppDomain", resourceCulture);

        public static string FailedToReloadEditorForDocument => ResourceManager.GetString("FailedToReloadEditorForDocument", resourceCulture);

        public static string GenerateExpression_AnErrorHasOccured => ResourceManager.GetString("GenerateExpression_AnErrorHasOccured", resourceCulture);

        public static string InvalidArgumentName => ResourceManager.GetString("InvalidArgumentName", resourceCulture);

        public static string InvalidWorkflowDirectory => ResourceManager.GetString("InvalidWorkflowDirectory", resourceCulture);

        public static string InvalidXamlName => ResourceManager.GetString("InvalidXamlName", resourceCulture);

        public static string OpenWorkbook_ErrorOpeningFile => ResourceManager.GetString("OpenWorkbook_ErrorOpeningFile", resourceCulture);

        public static string PastePatchFailed_Message => ResourceManager.GetString("PastePatchFailed_Message", resourceCulture);

        public static string ProjectAppDomainNotCreated => ResourceManager.GetString("ProjectAppDomainNotCreated", resourceCulture);

        public static string ProjectSaveAsFailed => ResourceManager.GetString("ProjectSaveAsFailed", resourceCulture);

        public static string RemoteDebugging_BadBucketId => ResourceManager.GetString("RemoteDebugging_BadBucketId", resourceCulture);

        public static string RemoteDebugging_CreateBucketError => ResourceManager.GetString("RemoteDebugging_CreateBucketError", resourceCulture);

        public static string RemoteDebugging_UploadFileError => ResourceManager.GetString("RemoteDebugging_UploadFileError", resourceCulture);

        public static string ServiceInstanceMustInheritFromMarshalByRefServiceBase => ResourceManager.GetString("ServiceInstanceMustInheritFromMarshalByRefServiceBase", resourceCulture);

        public static string TypeMustInheritMarshalByRef => ResourceManager.GetString("TypeMustInheritMarshalByRef", resourceCulture);

        public static string StudioXProfile_ProjectIncompatible_Title => ResourceManager.GetString("StudioXProfile_ProjectIncompatible_Title", resourceCulture);

        public static string StudioXProfile_ProjectIsIncompatibleOpenInStudio => ResourceManager.GetString("StudioXProfile_ProjectIsIncompatibleOpenInStudio", resourceCulture);

        public static string UnableToUnloadProject => ResourceManager.GetString("UnableToUnloadProject", resourceCulture);

        public static string WorkbookApplicationService_ServiceNotRegistered => ResourceManager.GetString("WorkbookApplicationService_ServiceNotRegistered", resourceCulture);

        public static string WorkspaceConfiguration_InvalidDesigner => ResourceManager.GetString("WorkspaceConfiguration_InvalidDesigner", resourceCulture);

        public static string WorkspaceConfiguration_MissingWorkspaceVariable => ResourceManager.GetString("WorkspaceConfiguration_MissingWorkspaceVariable", resourceCulture);

        public static string WrongWorkflowDirectory => ResourceManager.GetString("WrongWorkflowDirectory", resourceCulture);

        public static string FailedToCreateDocumentBasedOnTemplate => ResourceManager.GetString("FailedToCreateDocumentBasedOnTemplate", resourceCulture);
    }
}
