namespace UiPath.Studio.Plugin.Workflow.QA.LocalizationResources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal strings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.QA.LocalizationResources.strings", typeof(strings).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ActivityCoverage_ToolWindow_Title => ResourceManager.GetString("ActivityCoverage_ToolWindow_Title", resourceCulture);

        internal static string AddDataVariation_Success_Notification => ResourceManager.GetString("AddDataVariation_Success_Notification", resourceCulture);

        internal static string AddTestData_Command => ResourceManager.GetString("AddTestData_Command", resourceCulture);

        internal static string ConvertDataDrivenToWorkflow_Description => ResourceManager.GetString("ConvertDataDrivenToWorkflow_Description", resourceCulture);

        internal static string ConvertDataDrivenToWorkflow_Title => ResourceManager.GetString("ConvertDataDrivenToWorkflow_Title", resourceCulture);

        internal static string ConvertToTestCase_Command => ResourceManager.GetString("ConvertToTestCase_Command", resourceCulture);

        internal static string ConvertToTestCases_Command => ResourceManager.GetString("ConvertToTestCases_Command", resourceCulture);

        internal static string ConvertToWorkflow_Command => ResourceManager.GetString("ConvertToWorkflow_Command", resourceCulture);

        internal static string ConvertToWorkflows_Command => ResourceManager.GetString("ConvertToWorkflows_Command", resourceCulture);

        internal static string CreateMockFailed_ErrorMessage => ResourceManager.GetString("CreateMockFailed_ErrorMessage", resourceCulture);

        internal static string CreateTestCaseForWorkflow_MenuLabel => ResourceManager.GetString("CreateTestCaseForWorkflow_MenuLabel", resourceCulture);

        internal static string DebugTestCases_Label => ResourceManager.GetString("DebugTestCases_Label", resourceCulture);

        internal static string DebugWithDataVariation_Command => ResourceManager.GetString("DebugWithDataVariation_Command", resourceCulture);

        internal static string DebugWithDataVariation_Tooltip => ResourceManager.GetString("DebugWithDataVariation_Tooltip", resourceCulture);

        internal static string EditMockConfigFailed_ErrorMessage => ResourceManager.GetString("EditMockConfigFailed_ErrorMessage", resourceCulture);

        internal static string ExcelFileDescription => ResourceManager.GetString("ExcelFileDescription", resourceCulture);

        internal static string ImportDataVariation_Error_Message => ResourceManager.GetString("ImportDataVariation_Error_Message", resourceCulture);

        internal static string ImportDataVariation_Error_Title => ResourceManager.GetString("ImportDataVariation_Error_Title", resourceCulture);

        internal static string ImportDataVariationWindow_Title => ResourceManager.GetString("ImportDataVariationWindow_Title", resourceCulture);

        internal static string ImportedJsonDescription => ResourceManager.GetString("ImportedJsonDescription", resourceCulture);

        internal static string ImportExcelDataWindow_Error_ColumnNameDuplicate => ResourceManager.GetString("ImportExcelDataWindow_Error_ColumnNameDuplicate", resourceCulture);

        internal static string ImportExcelDataWindow_Error_ColumnNameEmpty => ResourceManager.GetString("ImportExcelDataWindow_Error_ColumnNameEmpty", resourceCulture);

        internal static string ImportExcelDataWindow_Error_FileOpen => ResourceManager.GetString("ImportExcelDataWindow_Error_FileOpen", resourceCulture);

        internal static string ImportExcelDataWindow_Error_PathNotFound => ResourceManager.GetString("ImportExcelDataWindow_Error_PathNotFound", resourceCulture);

        internal static string ImportExcelDataWindow_Error_SheetEmpty => ResourceManager.GetString("ImportExcelDataWindow_Error_SheetEmpty", resourceCulture);

        internal static string ImportExcelDataWindow_Error_SheetNotFound => ResourceManager.GetString("ImportExcelDataWindow_Error_SheetNotFound", resourceCulture);

        internal static string ImportTestCases => ResourceManager.GetString("ImportTestCases", resourceCulture);

        internal static string ImportTestCases_Dialog_Title => ResourceManager.GetString("ImportTestCases_Dialog_Title", resourceCulture);

        internal static string ImportTestCases_FailedToImportTestCases_Description => ResourceManager.GetString("ImportTestCases_FailedToImportTestCases_Description", resourceCulture);

        internal static string ImportTestCases_FailedToImportTestCases_Title => ResourceManager.GetString("ImportTestCases_FailedToImportTestCases_Title", resourceCulture);

        internal static string ImportTestCases_WillNotImportTestCases => ResourceManager.GetString("ImportTestCases_WillNotImportTestCases", resourceCulture);

        internal static string InvalidTemplate => ResourceManager.GetString("InvalidTemplate", resourceCulture);

        internal static string NewBlankTestProjectTemplateTitle => ResourceManager.GetString("NewBlankTestProjectTemplateTitle", resourceCulture);

        internal static string NewTestCaseTemplate_Description => ResourceManager.GetString("NewTestCaseTemplate_Description", resourceCulture);

        internal static string NewTestCaseTemplate_Name => ResourceManager.GetString("NewTestCaseTemplate_Name", resourceCulture);

        internal static string NewTestCaseTemplate_NewTemplateTitle => ResourceManager.GetString("NewTestCaseTemplate_NewTemplateTitle", resourceCulture);

        internal static string NewTestCaseViewModel_InvalidVariationFile => ResourceManager.GetString("NewTestCaseViewModel_InvalidVariationFile", resourceCulture);

        internal static string QAProjectFactory_SaveOptions_FileDescription => ResourceManager.GetString("QAProjectFactory_SaveOptions_FileDescription", resourceCulture);

        internal static string RemoveMocksQuestion => ResourceManager.GetString("RemoveMocksQuestion", resourceCulture);

        internal static string RemoveTestData_Command => ResourceManager.GetString("RemoveTestData_Command", resourceCulture);

        internal static string RenameMockFailed_ErrorMessage => ResourceManager.GetString("RenameMockFailed_ErrorMessage", resourceCulture);

        internal static string RenameMockedFileFailed_ErrorMessage => ResourceManager.GetString("RenameMockedFileFailed_ErrorMessage", resourceCulture);

        internal static string RenameMocksQuestion => ResourceManager.GetString("RenameMocksQuestion", resourceCulture);

        internal static string RunTestCases_Label => ResourceManager.GetString("RunTestCases_Label", resourceCulture);

        internal static string RunWithDataVariation_Command => ResourceManager.GetString("RunWithDataVariation_Command", resourceCulture);

        internal static string RunWithDataVariation_Tooltip => ResourceManager.GetString("RunWithDataVariation_Tooltip", resourceCulture);

        internal static string SynchMock_MenuLabel => ResourceManager.GetString("SynchMock_MenuLabel", resourceCulture);

        internal static string SynchMocks_MenuLabel => ResourceManager.GetString("SynchMocks_MenuLabel", resourceCulture);

        internal static string TestCaseFromWorkflowTemplate_Description => ResourceManager.GetString("TestCaseFromWorkflowTemplate_Description", resourceCulture);

        internal static string TestCaseFromWorkflowTemplate_NewTemplateTitle => ResourceManager.GetString("TestCaseFromWorkflowTemplate_NewTemplateTitle", resourceCulture);

        internal static string TestCaseFromWorkflowTemplate_Title => ResourceManager.GetString("TestCaseFromWorkflowTemplate_Title", resourceCulture);

        internal static string WorkflowDesigner_SurroundWithMock => ResourceManager.GetString("WorkflowDesigner_SurroundWithMock", resourceCulture);
    }
}
