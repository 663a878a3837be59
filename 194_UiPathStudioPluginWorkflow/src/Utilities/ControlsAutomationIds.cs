/*
 * Holds constant string identifiers for Studio UI elements, such as ribbon buttons and groups,
 * Project Explorer context-menu and filter entries, test-case commands, publish-wizard parts and
 * profiler actions. The ribbon identifiers are built at compile time by appending an underscore
 * suffix to one root value. The other groups are written out in full. Every member is a public
 * const, so other assemblies copy the text into their own binaries when they build. Changing a
 * value therefore means rebuilding each consumer, and the element that carries an id and any code
 * that looks it up must use the same string.
 */
namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    /// <summary>
    /// The class is static and holds only constants, so it has no state and no initialization
    /// order.
    /// </summary>
    public static class ControlsAutomationIds
    {
        /// <summary>
        /// Root of every Ribbon_ member below, since each is written as Ribbon_AutomationId plus a
        /// suffix; for example "Ribbon" + "_Copy" yields "Ribbon_Copy", so editing this value
        /// renames all of them at once.
        /// </summary>
        public const string Ribbon_AutomationId = "Ribbon";
        public const string Ribbon_UiExplorerAutomationId = Ribbon_AutomationId + "_UiExplorer";
        public const string Ribbon_SelectorsGroupAutomationId = Ribbon_AutomationId + "_SelectorsGroup";
        public const string Ribbon_SlowStepAutomationId = Ribbon_AutomationId + "_SlowStep";
        public const string Ribbon_ExecutionTrailAutomationId = Ribbon_AutomationId + "_ExecutionTrail";
        public const string Ribbon_HightlightElementsAutomationId = Ribbon_AutomationId + "_HightlightElements";
        public const string Ribbon_LogActivitiesAutomationId = Ribbon_AutomationId + "_LogActivities";
        public const string Ribbon_ContinueOnExceptionAutomationId = Ribbon_AutomationId + "_ContinueOnException";
        public const string Ribbon_RunInChildSessionAutomationId = Ribbon_AutomationId + "_RunInChildSession";
        public const string Ribbon_RunInRemoteSessionAutomationId = Ribbon_AutomationId + "_RunInRemoteSession";
        public const string Ribbon_ProfileExecutionAutomationId = Ribbon_AutomationId + "_ProfileExecution";
        public const string Ribbon_OpenProfilingWindowAutomationId = Ribbon_AutomationId + "_OpenProfilingWindow";
        public const string Ribbon_ImportProfilingSessionAutomationId = Ribbon_AutomationId + "_ImportProfilingSession";
        /// <summary>
        /// Resolves to "Ribbon_OpenRemoteSessionSettings", not to the wording of the member name,
        /// so code that matches on the string must use that text.
        /// </summary>
        public const string Ribbon_ConfigureRemoteSessionAutomationId = Ribbon_AutomationId + "_OpenRemoteSessionSettings";
        public const string Ribbon_PublishAutomationId = Ribbon_AutomationId + "_Publish";
        public const string Ribbon_PublishTemplateAutomationId = Ribbon_AutomationId + "_PublishTemplate";
        public const string Ribbon_PublishTestCasesAutomationId = Ribbon_AutomationId + "_PublishTestCases";
        public const string Ribbon_CutAutomationId = Ribbon_AutomationId + "_Cut";
        public const string Ribbon_CopyAutomationId = Ribbon_AutomationId + "_Copy";
        /// <summary>
        /// Yields "Ribbon_Edit_Paste", which has an extra _Edit segment that the sibling _Cut and
        /// _Copy ids lack.
        /// </summary>
        public const string Ribbon_PasteAutomationAutomationId = Ribbon_AutomationId + "_Edit_Paste";
        public const string Ribbon_UndoAutomationId = Ribbon_AutomationId + "_Undo";
        public const string Ribbon_RedoAutomationId = Ribbon_AutomationId + "_Redo";
        /// <summary>
        /// The workspace members resolve to ProjectNotebook suffixes, for example
        /// "Ribbon_ProjectNotebook"; the configure and open workspace ids below follow the same
        /// pattern.
        /// </summary>
        public const string Ribbon_WorkspaceButtonAutomationId = Ribbon_AutomationId + "_ProjectNotebook";
        public const string Ribbon_ConfigureWorkspaceAutomationId = Ribbon_AutomationId + "_ConfigureProjectNotebook";
        public const string Ribbon_ConvertBusinessProjectAutomationId = Ribbon_AutomationId + "_ConvertBusinessProject";
        public const string Ribbon_OpenWorkspaceAutomationId = Ribbon_AutomationId + "_OpenProjectNotebook";
        public const string Ribbon_RemoveUnusedWorkflowsAutomationId = Ribbon_AutomationId + "_RemoveUnusedWorkflows";
        public const string Ribbon_RemoveUnusedVariablesAutomationId = Ribbon_AutomationId + "_RemoveUnusedVariables";
        public const string Ribbon_RemoveUnusedArgumentsAutomationId = Ribbon_AutomationId + "_RemoveUnusedArguments";
        public const string Ribbon_RemoveUnusedDependenciesAutomationId = Ribbon_AutomationId + "_RemoveUnusedDependencies";
        public const string Ribbon_RemoveUnusedImportsAutomationId = Ribbon_AutomationId + "_RemoveUnusedImports";
        public const string Ribbon_RemoveUnusedScreenshotsAutomationId = Ribbon_AutomationId + "_RemoveUnusedScreenshots";
        /// <summary>
        /// "Ribbon_RemoveUnused" is a prefix of every specific RemoveUnused id above, so prefix or
        /// substring matching would hit all of them; compare whole ids.
        /// </summary>
        public const string Ribbon_RemoveUnusedAutomationId = Ribbon_AutomationId + "_RemoveUnused";
        public const string Ribbon_WorkflowAnalyzerSettingsAutomationId = Ribbon_AutomationId + "_WorkflowAnalyzerSettings";
        public const string Ribbon_AnalyzePopupButtonAutomationId = Ribbon_AutomationId + "_AnalyzePopupButton";
        public const string Ribbon_AnalyzeProjectAutomationId = Ribbon_AutomationId + "_AnalyzeProject";
        public const string Ribbon_ValidateFileAutomationId = Ribbon_AutomationId + "_ValidateFile";
        /// <summary>
        /// The member says ValidateAll, but the value resolves to "Ribbon_ValidateProject".
        /// </summary>
        public const string Ribbon_ValidateAllAutomationId = Ribbon_AutomationId + "_ValidateProject";
        public const string Ribbon_ImportEntitiesAutomationId = Ribbon_AutomationId + "_ImportEntities";
        public const string Ribbon_NewServiceAutomationId = Ribbon_AutomationId + "_NewService";
        public const string Ribbon_ExportToExcelAutomationId = Ribbon_AutomationId + "_ExportToExcel";
        public const string Ribbon_ImportsGroupAutomationId = Ribbon_AutomationId + "_ImportsGroup";
        public const string Ribbon_ExportGroupAutomationId = Ribbon_AutomationId + "_ExportGroup";
        public const string Ribbon_ServicesGroupAutomationId = Ribbon_AutomationId + "_ServicesGroup";
        public const string Ribbon_EditGroupAutomationId = Ribbon_AutomationId + "_EditGroup";
        /// <summary>
        /// The Business_ ids keep the Ribbon_ root but add a _Business_ segment, so
        /// "Ribbon_Business_AnalyzePopupButton" stays distinct from "Ribbon_AnalyzePopupButton".
        /// </summary>
        public const string Ribbon_Business_AnalyzePopupButtonAutomationId = Ribbon_AutomationId + "_Business_AnalyzePopupButton";
        public const string Ribbon_Business_AnalyzeFileAutomationId = Ribbon_AutomationId + "_Business_AnalyzeFile";
        /// <summary>
        /// Resolves to "Ribbon_Business_ValidateWorkflow", with a Workflow suffix that the member
        /// name does not have.
        /// </summary>
        public const string Ribbon_Business_ValidateAutomationId = Ribbon_AutomationId + "_Business_ValidateWorkflow";
        public const string Ribbon_Business_WorkflowAnalyzerSettingsAutomationId = Ribbon_AutomationId + "_Business_WorkflowAnalyzerSettings";

        /// <summary>
        /// The Project Explorer ids are full literals, not derived from a shared constant, so a
        /// change to the "ProjectExplorer_ContextMenu_" prefix has to be made on each line.
        /// </summary>
        public const string ProjectExplorer_NewServiceAutomationId = "ProjectExplorer_ContextMenu_NewService";
        public const string ProjectExplorer_RepairServiceCollectionAutomationId = "ProjectExplorer_ContextMenu_RepairServiceCollection";
        public const string ProjectExplorer_RepairServiceAutomationId = "ProjectExplorer_ContextMenu_RepairService";
        public const string ProjectExplorer_EditServiceAutomationId = "ProjectExplorer_ContextMenu_EditService";
        public const string ProjectExplorer_RemoveServiceAutomationId = "ProjectExplorer_ContextMenu_RemoveService";
        public const string ProjectExplorer_ImportNamespacesAutomationId = "ProjectExplorer_ContextMenu_ImportNamespaces";
        /// <summary>
        /// The filter-option ids drop the ContextMenu segment and end in the filter kind, for
        /// example "ProjectExplorer_FilterOptions_Workflows".
        /// </summary>
        public const string ProjectExplorer_FilterOptions_Workflows_AutomationId = "ProjectExplorer_FilterOptions_Workflows";
        public const string ProjectExplorer_FilterOptions_TestCases_AutomationId = "ProjectExplorer_FilterOptions_TestCases";
        public const string ProjectExplorer_FilterOptions_TestAssets_AutomationId = "ProjectExplorer_FilterOptions_TestAssets";
        public const string ProjectExplorer_FilterOptions_CodeFiles_AutomationId = "ProjectExplorer_FilterOptions_CodeFiles";

        /// <summary>
        /// The member says PropertyGrid, but the value is "PropertyInspector".
        /// </summary>
        public const string PropertyGrid_AutomationId = "PropertyInspector";

        public const string PublishWindow = "PublishWindow";
        /// <summary>
        /// The wizard button ids use bare PART_ names with no publish prefix, so the same strings
        /// identify next and finish buttons wherever they are used.
        /// </summary>
        public const string Wizard_NextButton = "PART_NextButton";
        public const string Wizard_FinishButton = "PART_FinishButton";
        
        public const string Publish_PublishTo_Group = "Publish_PublishTo";

        /// <summary>
        /// The QA_ prefix groups these test-case commands; the TestExplorer_ ids below are a
        /// separate set with parallel run and debug names.
        /// </summary>
        public const string RunTestCasesAutomationId = "QA_RunTestCases"; 
        public const string DebugTestCasesAutomationId = "QA_DebugTestCases";
        public const string SetTestCaseToInWorkAutomationId = "QA_SetTestCaseToInWork";
        public const string SetTestCaseToPublishableAutomationId = "QA_SetTestCaseToPublishable";
        public const string ConvertTestCaseToWorkflowAutomationId = "QA_ConvertTestCaseToWorkflow";
        public const string ConvertTestCasesAutomationId = "QA_ConvertTestCases";
        /// <summary>
        /// Unlike most values, this string ends with the literal text AutomationId, and so do both
        /// multi-delete ids.
        /// </summary>
        public const string DeleteMissingFileAutomationId = "QA_DeleteMissingFileAutomationId";
        public const string MultiDeleteMissingTestCaseAutomationId = "QA_MultiDeleteMissingTestCaseAutomationId";
        public const string TestExplorerRunTestCaseAutomationId = "TestExplorer_RunTestCase"; 
        public const string TestExplorerDebugTestCaseAutomationId = "TestExplorer_DebugTestCase"; 
        public const string TestExplorerRunTestCasesAutomationId = "TestExplorer_RunTestCases"; 
        public const string TestExplorerDebugTestCasesAutomationId = "TestExplorer_DebugTestCases"; 
        /// <summary>
        /// Declared apart from its QA_MultiDeleteMissingTestCase sibling but written in the same
        /// form.
        /// </summary>
        public const string MultiDeleteMissingFileAutomationId = "QA_MultiDeleteMissingFileAutomationId";

        public const string Backstage_SaveAsPage_AutomationId = "Backstage_SaveAsPage";

        /// <summary>
        /// A further context-menu id that shares the literal "ProjectExplorer_ContextMenu_" prefix
        /// of the service entries above.
        /// </summary>
        public const string ProjectExplorer_ExtractAsLibraryAutomationId = "ProjectExplorer_ContextMenu_ExtractAsLibrary";

        /// <summary>
        /// Each of these three values equals its member name without the _AutomationId suffix.
        /// </summary>
        public const string ToolboxControl_AutomationId = "ToolboxControl";
        public const string DesignerAddActivityButton_AutomationId = "DesignerAddActivityButton";
        public const string DataManagerControl_AutomationId = "DataManagerControl";

        /// <summary>
        /// The Profiler_ ids are separate from the ribbon's profiling ids and share no root
        /// constant with them.
        /// </summary>
        public const string Profiler_OpenFile_AutomationId = "Profiler_OpenFile";
        public const string Profiler_FocusActivity_AutomationId = "Profiler_FocusActivity";
    }
}
