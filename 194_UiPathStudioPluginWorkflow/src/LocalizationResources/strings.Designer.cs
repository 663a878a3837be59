namespace UiPath.Studio.Plugin.Workflow.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    public class strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal strings() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.LocalizationResources.strings", typeof(strings).Assembly);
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

        public static string OutputWindow_AssertFail_Tooltip => ResourceManager.GetString("OutputWindow_AssertFail_Tooltip", resourceCulture);

        public static string OutputWindow_AssertPass_Tooltip => ResourceManager.GetString("OutputWindow_AssertPass_Tooltip", resourceCulture);

        public static string Month_January => ResourceManager.GetString("Month_January", resourceCulture);

        public static string Month_February => ResourceManager.GetString("Month_February", resourceCulture);

        public static string Month_March => ResourceManager.GetString("Month_March", resourceCulture);

        public static string Month_April => ResourceManager.GetString("Month_April", resourceCulture);

        public static string Month_May => ResourceManager.GetString("Month_May", resourceCulture);

        public static string Month_June => ResourceManager.GetString("Month_June", resourceCulture);

        public static string Month_July => ResourceManager.GetString("Month_July", resourceCulture);

        public static string Month_August => ResourceManager.GetString("Month_August", resourceCulture);

        public static string Month_September => ResourceManager.GetString("Month_September", resourceCulture);

        public static string Month_October => ResourceManager.GetString("Month_October", resourceCulture);

        public static string Month_November => ResourceManager.GetString("Month_November", resourceCulture);

        public static string Month_December => ResourceManager.GetString("Month_December", resourceCulture);

        public static string ActivitiesPanel_DeveloperCategory_Warning => ResourceManager.GetString("ActivitiesPanel_DeveloperCategory_Warning", resourceCulture);

        public static string ActivitiesToolWindow_AddToFavorites => ResourceManager.GetString("ActivitiesToolWindow_AddToFavorites", resourceCulture);

        public static string ActivitiesToolWindow_AvailableToInstallNode_Tooltip => ResourceManager.GetString("ActivitiesToolWindow_AvailableToInstallNode_Tooltip", resourceCulture);

        public static string ActivitiesToolWindow_BusinessNode => ResourceManager.GetString("ActivitiesToolWindow_BusinessNode", resourceCulture);

        public static string ActivitiesToolWindow_Classic => ResourceManager.GetString("ActivitiesToolWindow_Classic", resourceCulture);

        public static string ActivitiesToolWindow_DiscoveredNode_Loading => ResourceManager.GetString("ActivitiesToolWindow_DiscoveredNode_Loading", resourceCulture);

        public static string ActivitiesToolWindow_FavoritesNode => ResourceManager.GetString("ActivitiesToolWindow_FavoritesNode", resourceCulture);

        public static string ActivitiesToolWindow_FavoritesNode_Tooltip => ResourceManager.GetString("ActivitiesToolWindow_FavoritesNode_Tooltip", resourceCulture);

        public static string ActivitiesToolWindow_InstallPackage => ResourceManager.GetString("ActivitiesToolWindow_InstallPackage", resourceCulture);

        public static string ActivitiesToolWindow_InstallableNode => ResourceManager.GetString("ActivitiesToolWindow_InstallableNode", resourceCulture);

        public static string ActivitiesToolWindow_InstalledNode => ResourceManager.GetString("ActivitiesToolWindow_InstalledNode", resourceCulture);

        public static string ActivitiesToolWindow_InstalledNode_Tooltip => ResourceManager.GetString("ActivitiesToolWindow_InstalledNode_Tooltip", resourceCulture);

        public static string ActivitiesToolWindow_Modern => ResourceManager.GetString("ActivitiesToolWindow_Modern", resourceCulture);

        public static string ActivitiesToolWindow_OpenPackageManager => ResourceManager.GetString("ActivitiesToolWindow_OpenPackageManager", resourceCulture);

        public static string ActivitiesToolWindow_RecentNode => ResourceManager.GetString("ActivitiesToolWindow_RecentNode", resourceCulture);

        public static string ActivitiesToolWindow_RecentNode_Tooltip => ResourceManager.GetString("ActivitiesToolWindow_RecentNode_Tooltip", resourceCulture);

        public static string ActivitiesToolWindow_RemoveFromFavorites => ResourceManager.GetString("ActivitiesToolWindow_RemoveFromFavorites", resourceCulture);

        public static string Add => ResourceManager.GetString("Add", resourceCulture);

        public static string AddActivitySearchControl_WatermarkHint => ResourceManager.GetString("AddActivitySearchControl_WatermarkHint", resourceCulture);

        public static string AddToCollectionDescription => ResourceManager.GetString("AddToCollectionDescription", resourceCulture);

        public static string AddToCollectionDisplayName => ResourceManager.GetString("AddToCollectionDisplayName", resourceCulture);

        public static string AssignDescription => ResourceManager.GetString("AssignDescription", resourceCulture);

        public static string AssignDisplayName => ResourceManager.GetString("AssignDisplayName", resourceCulture);

        public static string AssignToDisplayName => ResourceManager.GetString("AssignToDisplayName", resourceCulture);

        public static string AssignValueDisplayName => ResourceManager.GetString("AssignValueDisplayName", resourceCulture);

        public static string BindingNameAlreadyExists => ResourceManager.GetString("BindingNameAlreadyExists", resourceCulture);

        public static string BindingNameCannotBeNull => ResourceManager.GetString("BindingNameCannotBeNull", resourceCulture);

        public static string BindingNameCannotContainLeadingOrTrailingSpaces => ResourceManager.GetString("BindingNameCannotContainLeadingOrTrailingSpaces", resourceCulture);

        public static string BindingNameContainsDisallowedChars => ResourceManager.GetString("BindingNameContainsDisallowedChars", resourceCulture);

        public static string BindingNameDialog_DefaultFormat => ResourceManager.GetString("BindingNameDialog_DefaultFormat", resourceCulture);

        public static string BindingNameDialog_Title => ResourceManager.GetString("BindingNameDialog_Title", resourceCulture);

        public static string BindingRenameOperationFailed => ResourceManager.GetString("BindingRenameOperationFailed", resourceCulture);

        public static string BusinessProjectWorkspace_Name => ResourceManager.GetString("BusinessProjectWorkspace_Name", resourceCulture);

        public static string BusinessRootCategoryName => ResourceManager.GetString("BusinessRootCategoryName", resourceCulture);

        public static string BusinessToolbox_ActionsRootName => ResourceManager.GetString("BusinessToolbox_ActionsRootName", resourceCulture);

        public static string BusinessToolbox_AllFilterDescription => ResourceManager.GetString("BusinessToolbox_AllFilterDescription", resourceCulture);

        public static string BusinessToolbox_AllFilterName => ResourceManager.GetString("BusinessToolbox_AllFilterName", resourceCulture);

        public static string BusinessToolbox_CommonFilterDescription => ResourceManager.GetString("BusinessToolbox_CommonFilterDescription", resourceCulture);

        public static string BusinessToolbox_CommonFilterName => ResourceManager.GetString("BusinessToolbox_CommonFilterName", resourceCulture);

        public static string BusinessToolbox_OtherFilterDescription => ResourceManager.GetString("BusinessToolbox_OtherFilterDescription", resourceCulture);

        public static string BusinessToolbox_OtherFilterName => ResourceManager.GetString("BusinessToolbox_OtherFilterName", resourceCulture);

        public static string BusinessToolbox_ResourcesRootName => ResourceManager.GetString("BusinessToolbox_ResourcesRootName", resourceCulture);

        public static string BusinessVariablesMenuItemLabel => ResourceManager.GetString("BusinessVariablesMenuItemLabel", resourceCulture);

        public static string BusinessVariables_ActivityDoesNotSupportVariables => ResourceManager.GetString("BusinessVariables_ActivityDoesNotSupportVariables", resourceCulture);

        public static string BusinessVariables_DuplicateVariableName => ResourceManager.GetString("BusinessVariables_DuplicateVariableName", resourceCulture);

        public static string BusinessVariables_EmptyVariableName => ResourceManager.GetString("BusinessVariables_EmptyVariableName", resourceCulture);

        public static string Business_HostedTool_InvalidResponse => ResourceManager.GetString("Business_HostedTool_InvalidResponse", resourceCulture);

        public static string Business_HostedTool_Title => ResourceManager.GetString("Business_HostedTool_Title", resourceCulture);

        public static string CalculationComposerDescription => ResourceManager.GetString("CalculationComposerDescription", resourceCulture);

        public static string CalculationComposerHint => ResourceManager.GetString("CalculationComposerHint", resourceCulture);

        public static string CalculationComposerTitle => ResourceManager.GetString("CalculationComposerTitle", resourceCulture);

        public static string CancelButton => ResourceManager.GetString("CancelButton", resourceCulture);

        public static string CancellationScopeDescription => ResourceManager.GetString("CancellationScopeDescription", resourceCulture);

        public static string CancellationScopeDisplayName => ResourceManager.GetString("CancellationScopeDisplayName", resourceCulture);

        public static string CaptionAnalyzeFile => ResourceManager.GetString("CaptionAnalyzeFile", resourceCulture);

        public static string CaptionAnalyzeProject => ResourceManager.GetString("CaptionAnalyzeProject", resourceCulture);

        public static string CaptionCopy => ResourceManager.GetString("CaptionCopy", resourceCulture);

        public static string CaptionCut => ResourceManager.GetString("CaptionCut", resourceCulture);

        public static string CaptionExecutionTrail_Label => ResourceManager.GetString("CaptionExecutionTrail_Label", resourceCulture);

        public static string CaptionExecutionTrail_Tooltip => ResourceManager.GetString("CaptionExecutionTrail_Tooltip", resourceCulture);

        public static string CaptionImportProfilingSession_Label => ResourceManager.GetString("CaptionImportProfilingSession_Label", resourceCulture);

        public static string CaptionImportProfilingSession_Tooltip => ResourceManager.GetString("CaptionImportProfilingSession_Tooltip", resourceCulture);

        public static string CaptionOpenProfilingWindow_Label => ResourceManager.GetString("CaptionOpenProfilingWindow_Label", resourceCulture);

        public static string CaptionOpenProfilingWindow_Tooltip => ResourceManager.GetString("CaptionOpenProfilingWindow_Tooltip", resourceCulture);

        public static string CaptionPaste => ResourceManager.GetString("CaptionPaste", resourceCulture);

        public static string CaptionProfileExecution_Label => ResourceManager.GetString("CaptionProfileExecution_Label", resourceCulture);

        public static string CaptionProfileExecution_Tooltip => ResourceManager.GetString("CaptionProfileExecution_Tooltip", resourceCulture);

        public static string CaptionSlowStep => ResourceManager.GetString("CaptionSlowStep", resourceCulture);

        public static string CategoryCollection => ResourceManager.GetString("CategoryCollection", resourceCulture);

        public static string CategoryControl => ResourceManager.GetString("CategoryControl", resourceCulture);

        public static string CategoryDataTable => ResourceManager.GetString("CategoryDataTable", resourceCulture);

        public static string CategoryDebug => ResourceManager.GetString("CategoryDebug", resourceCulture);

        public static string CategoryErrorHandling => ResourceManager.GetString("CategoryErrorHandling", resourceCulture);

        public static string CategoryExecute => ResourceManager.GetString("CategoryExecute", resourceCulture);

        public static string CategoryFlowchart => ResourceManager.GetString("CategoryFlowchart", resourceCulture);

        public static string CategoryProgramming => ResourceManager.GetString("CategoryProgramming", resourceCulture);

        public static string CategoryStateMachine => ResourceManager.GetString("CategoryStateMachine", resourceCulture);

        public static string CategoryWorkflow => ResourceManager.GetString("CategoryWorkflow", resourceCulture);

        public static string CertificateFilter_Description => ResourceManager.GetString("CertificateFilter_Description", resourceCulture);

        public static string ChooseAValue => ResourceManager.GetString("ChooseAValue", resourceCulture);

        public static string ClearCollectionDescription => ResourceManager.GetString("ClearCollectionDescription", resourceCulture);

        public static string ClearCollectionDisplayName => ResourceManager.GetString("ClearCollectionDisplayName", resourceCulture);

        public static string ClearValue => ResourceManager.GetString("ClearValue", resourceCulture);

        public static string CodeEditorCommentLines => ResourceManager.GetString("CodeEditorCommentLines", resourceCulture);

        public static string CodeEditorUncommentLines => ResourceManager.GetString("CodeEditorUncommentLines", resourceCulture);

        public static string CodeEditorWatermark => ResourceManager.GetString("CodeEditorWatermark", resourceCulture);

        public static string CollectibleAssemblyCleanupFailed => ResourceManager.GetString("CollectibleAssemblyCleanupFailed", resourceCulture);

        public static string CollectionDisplayName => ResourceManager.GetString("CollectionDisplayName", resourceCulture);

        public static string CollectionResultDisplayName => ResourceManager.GetString("CollectionResultDisplayName", resourceCulture);

        public static string CollectionWidget_KeyColumnName => ResourceManager.GetString("CollectionWidget_KeyColumnName", resourceCulture);

        public static string CollectionWidget_UnableToConvert => ResourceManager.GetString("CollectionWidget_UnableToConvert", resourceCulture);

        public static string CollectionWidget_ValueColumnName => ResourceManager.GetString("CollectionWidget_ValueColumnName", resourceCulture);

        public static string CommonPropertiesCategoryName => ResourceManager.GetString("CommonPropertiesCategoryName", resourceCulture);

        public static string ConditionPropertyName => ResourceManager.GetString("ConditionPropertyName", resourceCulture);

        public static string ConfigureRemoteSessionLabel => ResourceManager.GetString("ConfigureRemoteSessionLabel", resourceCulture);

        public static string ConfigureRemoteSessionTooltip => ResourceManager.GetString("ConfigureRemoteSessionTooltip", resourceCulture);

        public static string ConfigureWorkspace_OpenExcel => ResourceManager.GetString("ConfigureWorkspace_OpenExcel", resourceCulture);

        public static string ConnectionWidget_DefaultConnection_Label => ResourceManager.GetString("ConnectionWidget_DefaultConnection_Label", resourceCulture);

        public static string CurrentProjectFolder => ResourceManager.GetString("CurrentProjectFolder", resourceCulture);

        public static string DataManagerToolWindow_DisplayName => ResourceManager.GetString("DataManagerToolWindow_DisplayName", resourceCulture);

        public static string DataManager_AddResource_Tooltip => ResourceManager.GetString("DataManager_AddResource_Tooltip", resourceCulture);

        public static string DataManager_DefaultExcelWorkspaceLabel => ResourceManager.GetString("DataManager_DefaultExcelWorkspaceLabel", resourceCulture);

        public static string DataManager_GlobalVariables_ScopeName => ResourceManager.GetString("DataManager_GlobalVariables_ScopeName", resourceCulture);

        public static string DataManager_OpenVariablesLabel => ResourceManager.GetString("DataManager_OpenVariablesLabel", resourceCulture);

        public static string DataManager_ResourcesLabel => ResourceManager.GetString("DataManager_ResourcesLabel", resourceCulture);

        public static string DataManager_SavedValuesLabel => ResourceManager.GetString("DataManager_SavedValuesLabel", resourceCulture);

        public static string DataManager_UnknownTreeNode => ResourceManager.GetString("DataManager_UnknownTreeNode", resourceCulture);

        public static string DataManager_ValueMappingsLabel => ResourceManager.GetString("DataManager_ValueMappingsLabel", resourceCulture);

        public static string DataPropertiesCategoryName => ResourceManager.GetString("DataPropertiesCategoryName", resourceCulture);

        public static string DateOptionsMenu => ResourceManager.GetString("DateOptionsMenu", resourceCulture);

        public static string DatePreviewFormat => ResourceManager.GetString("DatePreviewFormat", resourceCulture);

        public static string DateTimeEditor_ChooseDateTimeTitle => ResourceManager.GetString("DateTimeEditor_ChooseDateTimeTitle", resourceCulture);

        public static string DateTimeEditor_ChooseDateTitle => ResourceManager.GetString("DateTimeEditor_ChooseDateTitle", resourceCulture);

        public static string DateTimeEditor_ChooseTimeTitle => ResourceManager.GetString("DateTimeEditor_ChooseTimeTitle", resourceCulture);

        public static string Debug_Delayed_EditVariablesAndContinue => ResourceManager.GetString("Debug_Delayed_EditVariablesAndContinue", resourceCulture);

        public static string Debug_Delayed_MoreInfoCommandLabel => ResourceManager.GetString("Debug_Delayed_MoreInfoCommandLabel", resourceCulture);

        public static string DefaultActivities_CategoryName => ResourceManager.GetString("DefaultActivities_CategoryName", resourceCulture);

        public static string DelayDescription => ResourceManager.GetString("DelayDescription", resourceCulture);

        public static string DelayDisplayName => ResourceManager.GetString("DelayDisplayName", resourceCulture);

        public static string DelayDurationDisplayName => ResourceManager.GetString("DelayDurationDisplayName", resourceCulture);

        public static string DelayOnBusinessProfileDescription => ResourceManager.GetString("DelayOnBusinessProfileDescription", resourceCulture);

        public static string Delay_DurationDescription => ResourceManager.GetString("Delay_DurationDescription", resourceCulture);

        public static string DeveloperCategoryName => ResourceManager.GetString("DeveloperCategoryName", resourceCulture);

        public static string DevelopmentProjectItemUiService_DisableEntryPoint => ResourceManager.GetString("DevelopmentProjectItemUiService_DisableEntryPoint", resourceCulture);

        public static string DevelopmentProjectItemUiService_EnableEntryPoint => ResourceManager.GetString("DevelopmentProjectItemUiService_EnableEntryPoint", resourceCulture);

        public static string DictionaryWidget_NullOrEmptyValue => ResourceManager.GetString("DictionaryWidget_NullOrEmptyValue", resourceCulture);

        public static string Dictionary_DuplicateKeys => ResourceManager.GetString("Dictionary_DuplicateKeys", resourceCulture);

        public static string DirectoryDoesNotExist => ResourceManager.GetString("DirectoryDoesNotExist", resourceCulture);

        public static string DiscoveredActivity_Adding => ResourceManager.GetString("DiscoveredActivity_Adding", resourceCulture);

        public static string DiscoveredActivity_InstallPackage => ResourceManager.GetString("DiscoveredActivity_InstallPackage", resourceCulture);

        public static string DisplayNamePropertyName => ResourceManager.GetString("DisplayNamePropertyName", resourceCulture);

        public static string DoWhileConditionDisplayName => ResourceManager.GetString("DoWhileConditionDisplayName", resourceCulture);

        public static string DoWhileDescription => ResourceManager.GetString("DoWhileDescription", resourceCulture);

        public static string DoWhileDisplayName => ResourceManager.GetString("DoWhileDisplayName", resourceCulture);

        public static string EmptyHintText => ResourceManager.GetString("EmptyHintText", resourceCulture);

        public static string ExistsInCollectionDescription => ResourceManager.GetString("ExistsInCollectionDescription", resourceCulture);

        public static string ExistsInCollectionDisplayName => ResourceManager.GetString("ExistsInCollectionDisplayName", resourceCulture);

        public static string ExportToExcel_Label => ResourceManager.GetString("ExportToExcel_Label", resourceCulture);

        public static string ExpressionDropdown_Loading => ResourceManager.GetString("ExpressionDropdown_Loading", resourceCulture);

        public static string ExpressionDropdown_OpenExcel => ResourceManager.GetString("ExpressionDropdown_OpenExcel", resourceCulture);

        public static string ExpressionDropwdown_ErrorFetchingData => ResourceManager.GetString("ExpressionDropwdown_ErrorFetchingData", resourceCulture);

        public static string ExpressionEditor_CreateVariable_MenuItem => ResourceManager.GetString("ExpressionEditor_CreateVariable_MenuItem", resourceCulture);

        public static string ExpressionTextBox_EditorNotFound => ResourceManager.GetString("ExpressionTextBox_EditorNotFound", resourceCulture);

        public static string ExternalToolErrorTitle => ResourceManager.GetString("ExternalToolErrorTitle", resourceCulture);

        public static string ExtractAsWorkflowTemplate_Description => ResourceManager.GetString("ExtractAsWorkflowTemplate_Description", resourceCulture);

        public static string ExtractAsWorkflowTemplate_NewTemplateTitle => ResourceManager.GetString("ExtractAsWorkflowTemplate_NewTemplateTitle", resourceCulture);

        public static string ExtractAsWorkflowTemplate_Title => ResourceManager.GetString("ExtractAsWorkflowTemplate_Title", resourceCulture);

        public static string FailedToLoadAssembly => ResourceManager.GetString("FailedToLoadAssembly", resourceCulture);

        public static string FinalStateDescription => ResourceManager.GetString("FinalStateDescription", resourceCulture);

        public static string FinalStateDisplayName => ResourceManager.GetString("FinalStateDisplayName", resourceCulture);

        public static string FlowDecisionConditionDisplayName => ResourceManager.GetString("FlowDecisionConditionDisplayName", resourceCulture);

        public static string FlowDecisionDescription => ResourceManager.GetString("FlowDecisionDescription", resourceCulture);

        public static string FlowDecisionDisplayName => ResourceManager.GetString("FlowDecisionDisplayName", resourceCulture);

        public static string FlowDecisionExpressionDisplayName => ResourceManager.GetString("FlowDecisionExpressionDisplayName", resourceCulture);

        public static string FlowDecisionFalseDisplayName => ResourceManager.GetString("FlowDecisionFalseDisplayName", resourceCulture);

        public static string FlowDecisionTrueDisplayName => ResourceManager.GetString("FlowDecisionTrueDisplayName", resourceCulture);

        public static string FlowSwitchDescription => ResourceManager.GetString("FlowSwitchDescription", resourceCulture);

        public static string FlowSwitchDisplayName => ResourceManager.GetString("FlowSwitchDisplayName", resourceCulture);

        public static string FlowchartDescription => ResourceManager.GetString("FlowchartDescription", resourceCulture);

        public static string FlowchartDisplayName => ResourceManager.GetString("FlowchartDisplayName", resourceCulture);

        public static string FlowchartValidateUnconnectedNodesDisplayName => ResourceManager.GetString("FlowchartValidateUnconnectedNodesDisplayName", resourceCulture);

        public static string ForEachDisplayName => ResourceManager.GetString("ForEachDisplayName", resourceCulture);

        public static string GeneralProjectSettings_DisablePause => ResourceManager.GetString("GeneralProjectSettings_DisablePause", resourceCulture);

        public static string GeneralProjectSettings_DisablePause_Description => ResourceManager.GetString("GeneralProjectSettings_DisablePause_Description", resourceCulture);

        public static string GeneralProjectSettings_IsBackgroundProcess => ResourceManager.GetString("GeneralProjectSettings_IsBackgroundProcess", resourceCulture);

        public static string GeneralProjectSettings_IsBackgroundProcess_Description => ResourceManager.GetString("GeneralProjectSettings_IsBackgroundProcess_Description", resourceCulture);

        public static string GeneralProjectSettings_ModernBehavior => ResourceManager.GetString("GeneralProjectSettings_ModernBehavior", resourceCulture);

        public static string GeneralProjectSettings_ModernBehavior_Description => ResourceManager.GetString("GeneralProjectSettings_ModernBehavior_Description", resourceCulture);

        public static string GeneralProjectSettings_ReadyForPiP => ResourceManager.GetString("GeneralProjectSettings_ReadyForPiP", resourceCulture);

        public static string GeneralProjectSettings_ReadyForPiP_Description => ResourceManager.GetString("GeneralProjectSettings_ReadyForPiP_Description", resourceCulture);

        public static string GeneralProjectSettings_StartsInPiP => ResourceManager.GetString("GeneralProjectSettings_StartsInPiP", resourceCulture);

        public static string GeneralProjectSettings_StartsInPiP_Description => ResourceManager.GetString("GeneralProjectSettings_StartsInPiP_Description", resourceCulture);

        public static string GeneralProjectSettings_SupportsPersistence => ResourceManager.GetString("GeneralProjectSettings_SupportsPersistence", resourceCulture);

        public static string GeneralProjectSettings_SupportsPersistence_Description => ResourceManager.GetString("GeneralProjectSettings_SupportsPersistence_Description", resourceCulture);

        public static string General_BusinessCategoryName => ResourceManager.GetString("General_BusinessCategoryName", resourceCulture);

        public static string General_BusinessResourcesCategoryName => ResourceManager.GetString("General_BusinessResourcesCategoryName", resourceCulture);

        public static string GenericTypeArgumentsDisplayName => ResourceManager.GetString("GenericTypeArgumentsDisplayName", resourceCulture);

        public static string GetUserConfirmationIfTargetIsWorkspace_Message => ResourceManager.GetString("GetUserConfirmationIfTargetIsWorkspace_Message", resourceCulture);

        public static string GetUserConfirmationIfTargetIsWorkspace_Title => ResourceManager.GetString("GetUserConfirmationIfTargetIsWorkspace_Title", resourceCulture);

        public static string GlobalSettings_AnalyzeRpaXamlOnly_Description => ResourceManager.GetString("GlobalSettings_AnalyzeRpaXamlOnly_Description", resourceCulture);

        public static string GlobalSettings_AnalyzeRpaXamlOnly_Label => ResourceManager.GetString("GlobalSettings_AnalyzeRpaXamlOnly_Label", resourceCulture);

        public static string GlobalSettings_CreateAnnotationAndDock_Description => ResourceManager.GetString("GlobalSettings_CreateAnnotationAndDock_Description", resourceCulture);

        public static string GlobalSettings_CreateAnnotationAndDock_Label => ResourceManager.GetString("GlobalSettings_CreateAnnotationAndDock_Label", resourceCulture);

        public static string GlobalSettings_CreateIsCollapsedViewSlim_Description => ResourceManager.GetString("GlobalSettings_CreateIsCollapsedViewSlim_Description", resourceCulture);

        public static string GlobalSettings_CreateIsCollapsedViewSlim_Label => ResourceManager.GetString("GlobalSettings_CreateIsCollapsedViewSlim_Label", resourceCulture);

        public static string GlobalSettings_DefaultAnalyzerRuleLocation_Description => ResourceManager.GetString("GlobalSettings_DefaultAnalyzerRuleLocation_Description", resourceCulture);

        public static string GlobalSettings_DefaultAnalyzerRuleLocation_DialogTitle => ResourceManager.GetString("GlobalSettings_DefaultAnalyzerRuleLocation_DialogTitle", resourceCulture);

        public static string GlobalSettings_DefaultAnalyzerRuleLocation_Label => ResourceManager.GetString("GlobalSettings_DefaultAnalyzerRuleLocation_Label", resourceCulture);

        public static string GlobalSettings_DefaultCSharpProject_Label => ResourceManager.GetString("GlobalSettings_DefaultCSharpProject_Label", resourceCulture);

        public static string GlobalSettings_DefaultProjectLanguage_Description => ResourceManager.GetString("GlobalSettings_DefaultProjectLanguage_Description", resourceCulture);

        public static string GlobalSettings_DefaultProjectPath_Description => ResourceManager.GetString("GlobalSettings_DefaultProjectPath_Description", resourceCulture);

        public static string GlobalSettings_DefaultProjectPath_DialogTitle => ResourceManager.GetString("GlobalSettings_DefaultProjectPath_DialogTitle", resourceCulture);

        public static string GlobalSettings_DefaultProjectPath_Label => ResourceManager.GetString("GlobalSettings_DefaultProjectPath_Label", resourceCulture);

        public static string GlobalSettings_DefaultPublishLibraryPath_Description => ResourceManager.GetString("GlobalSettings_DefaultPublishLibraryPath_Description", resourceCulture);

        public static string GlobalSettings_DefaultPublishLibraryPath_DialogTitle => ResourceManager.GetString("GlobalSettings_DefaultPublishLibraryPath_DialogTitle", resourceCulture);

        public static string GlobalSettings_DefaultPublishLibraryPath_Label => ResourceManager.GetString("GlobalSettings_DefaultPublishLibraryPath_Label", resourceCulture);

        public static string GlobalSettings_DefaultPublishProcessPath_Description => ResourceManager.GetString("GlobalSettings_DefaultPublishProcessPath_Description", resourceCulture);

        public static string GlobalSettings_DefaultPublishProcessPath_DialogTitle => ResourceManager.GetString("GlobalSettings_DefaultPublishProcessPath_DialogTitle", resourceCulture);

        public static string GlobalSettings_DefaultPublishProcessPath_Label => ResourceManager.GetString("GlobalSettings_DefaultPublishProcessPath_Label", resourceCulture);

        public static string GlobalSettings_DefaultPublishTemplatePath_Description => ResourceManager.GetString("GlobalSettings_DefaultPublishTemplatePath_Description", resourceCulture);

        public static string GlobalSettings_DefaultPublishTemplatePath_DialogTitle => ResourceManager.GetString("GlobalSettings_DefaultPublishTemplatePath_DialogTitle", resourceCulture);

        public static string GlobalSettings_DefaultPublishTemplatePath_Label => ResourceManager.GetString("GlobalSettings_DefaultPublishTemplatePath_Label", resourceCulture);

        public static string GlobalSettings_ForcedDefaultProjectLanguage_Description => ResourceManager.GetString("GlobalSettings_ForcedDefaultProjectLanguage_Description", resourceCulture);

        public static string GlobalSettings_ModernBehavior_Description => ResourceManager.GetString("GlobalSettings_ModernBehavior_Description", resourceCulture);

        public static string GlobalSettings_ModernBehavior_Label => ResourceManager.GetString("GlobalSettings_ModernBehavior_Label", resourceCulture);

        public static string GlobalSettings_ObjectRepositoryEnforced_Description => ResourceManager.GetString("GlobalSettings_ObjectRepositoryEnforced_Description", resourceCulture);

        public static string GlobalSettings_ObjectRepositoryEnforced_Label => ResourceManager.GetString("GlobalSettings_ObjectRepositoryEnforced_Label", resourceCulture);

        public static string GlobalSettings_RunAnalyzerOnPublish_Description => ResourceManager.GetString("GlobalSettings_RunAnalyzerOnPublish_Description", resourceCulture);

        public static string GlobalSettings_RunAnalyzerOnPublish_Label => ResourceManager.GetString("GlobalSettings_RunAnalyzerOnPublish_Label", resourceCulture);

        public static string GlobalSettings_RunAnalyzerOnRun_Description => ResourceManager.GetString("GlobalSettings_RunAnalyzerOnRun_Description", resourceCulture);

        public static string GlobalSettings_RunAnalyzerOnRun_Label => ResourceManager.GetString("GlobalSettings_RunAnalyzerOnRun_Label", resourceCulture);

        public static string GroupDisplayName => ResourceManager.GetString("GroupDisplayName", resourceCulture);

        public static string IfConditionDisplayName => ResourceManager.GetString("IfConditionDisplayName", resourceCulture);

        public static string IfDescription => ResourceManager.GetString("IfDescription", resourceCulture);

        public static string IfDisplayName => ResourceManager.GetString("IfDisplayName", resourceCulture);

        public static string IfOnBusinessProfileDescription => ResourceManager.GetString("IfOnBusinessProfileDescription", resourceCulture);

        public static string If_ConditionDescription => ResourceManager.GetString("If_ConditionDescription", resourceCulture);

        public static string ImportWorkflows_ContextMenuLabel => ResourceManager.GetString("ImportWorkflows_ContextMenuLabel", resourceCulture);

        public static string ImportWorkflows_Dialog_Title => ResourceManager.GetString("ImportWorkflows_Dialog_Title", resourceCulture);

        public static string ImportWorkflows_FailedToImportWorkflows_Description => ResourceManager.GetString("ImportWorkflows_FailedToImportWorkflows_Description", resourceCulture);

        public static string ImportWorkflows_FailedToImportWorkflows_Title => ResourceManager.GetString("ImportWorkflows_FailedToImportWorkflows_Title", resourceCulture);

        public static string ImportWorkflows_FileName_Imported => ResourceManager.GetString("ImportWorkflows_FileName_Imported", resourceCulture);

        public static string ImportWorkflows_WillNotImportWorkflows => ResourceManager.GetString("ImportWorkflows_WillNotImportWorkflows", resourceCulture);

        public static string InvalidNumberFormat => ResourceManager.GetString("InvalidNumberFormat", resourceCulture);

        public static string InvokeMethodDescription => ResourceManager.GetString("InvokeMethodDescription", resourceCulture);

        public static string InvokeMethodDisplayName => ResourceManager.GetString("InvokeMethodDisplayName", resourceCulture);

        public static string InvokeMethodResultDisplayName => ResourceManager.GetString("InvokeMethodResultDisplayName", resourceCulture);

        public static string ItemDisplayName => ResourceManager.GetString("ItemDisplayName", resourceCulture);

        public static string LibraryProject => ResourceManager.GetString("LibraryProject", resourceCulture);

        public static string Location => ResourceManager.GetString("Location", resourceCulture);

        public static string MethodNameDisplayName => ResourceManager.GetString("MethodNameDisplayName", resourceCulture);

        public static string MigrateProject_Error => ResourceManager.GetString("MigrateProject_Error", resourceCulture);

        public static string MigrateProject_Failed => ResourceManager.GetString("MigrateProject_Failed", resourceCulture);

        public static string MigrateProject_OpenFailed => ResourceManager.GetString("MigrateProject_OpenFailed", resourceCulture);

        public static string MigrateProject_ValidationFailed => ResourceManager.GetString("MigrateProject_ValidationFailed", resourceCulture);

        public static string MigrateWorkflows_CopyProject => ResourceManager.GetString("MigrateWorkflows_CopyProject", resourceCulture);

        public static string MigrateWorkflows_Migrating => ResourceManager.GetString("MigrateWorkflows_Migrating", resourceCulture);

        public static string MigrateWorkflows_NameStringFormat => ResourceManager.GetString("MigrateWorkflows_NameStringFormat", resourceCulture);

        public static string MigrateWorkflows_Subtitle => ResourceManager.GetString("MigrateWorkflows_Subtitle", resourceCulture);

        public static string MissingActivityTitle => ResourceManager.GetString("MissingActivityTitle", resourceCulture);

        public static string MissingTestCaseValidation_Message => ResourceManager.GetString("MissingTestCaseValidation_Message", resourceCulture);

        public static string Name => ResourceManager.GetString("Name", resourceCulture);

        public static string NewBlankProjectTemplateLabel => ResourceManager.GetString("NewBlankProjectTemplateLabel", resourceCulture);

        public static string NewBusinessProjectTemplateLabel => ResourceManager.GetString("NewBusinessProjectTemplateLabel", resourceCulture);

        public static string NewExceptionHandler_Description => ResourceManager.GetString("NewExceptionHandler_Description", resourceCulture);

        public static string NewExceptionHandler_Name => ResourceManager.GetString("NewExceptionHandler_Name", resourceCulture);

        public static string NewExceptionHandler_NewTemplateTitle => ResourceManager.GetString("NewExceptionHandler_NewTemplateTitle", resourceCulture);

        public static string NewFlowchartTemplate_Description => ResourceManager.GetString("NewFlowchartTemplate_Description", resourceCulture);

        public static string NewFlowchartTemplate_Name => ResourceManager.GetString("NewFlowchartTemplate_Name", resourceCulture);

        public static string NewFlowchartTemplate_NewTemplateTitle => ResourceManager.GetString("NewFlowchartTemplate_NewTemplateTitle", resourceCulture);

        public static string NewProjectWizardTitleTemplate => ResourceManager.GetString("NewProjectWizardTitleTemplate", resourceCulture);

        public static string NewSequenceTemplate_Description => ResourceManager.GetString("NewSequenceTemplate_Description", resourceCulture);

        public static string NewSequenceTemplate_Name => ResourceManager.GetString("NewSequenceTemplate_Name", resourceCulture);

        public static string NewSequenceTemplate_NewTemplateTitle => ResourceManager.GetString("NewSequenceTemplate_NewTemplateTitle", resourceCulture);

        public static string NewStateMachineTemplate_Description => ResourceManager.GetString("NewStateMachineTemplate_Description", resourceCulture);

        public static string NewStateMachine_NewTemplateTitle => ResourceManager.GetString("NewStateMachine_NewTemplateTitle", resourceCulture);

        public static string NewStateMachine_TemplateName => ResourceManager.GetString("NewStateMachine_TemplateName", resourceCulture);

        public static string NewTemplateDescription => ResourceManager.GetString("NewTemplateDescription", resourceCulture);

        public static string NewTemplateTitle => ResourceManager.GetString("NewTemplateTitle", resourceCulture);

        public static string NewTemplateWizardTitle => ResourceManager.GetString("NewTemplateWizardTitle", resourceCulture);

        public static string NewTemplateWizard_IconUrlInvalid => ResourceManager.GetString("NewTemplateWizard_IconUrlInvalid", resourceCulture);

        public static string NewTemplateWizard_TemplateNameIsEmpty => ResourceManager.GetString("NewTemplateWizard_TemplateNameIsEmpty", resourceCulture);

        public static string NoOptionsMenuItemLabel => ResourceManager.GetString("NoOptionsMenuItemLabel", resourceCulture);

        public static string NumerOutOfRange => ResourceManager.GetString("NumerOutOfRange", resourceCulture);

        public static string NumericEditorLabel => ResourceManager.GetString("NumericEditorLabel", resourceCulture);

        public static string NumericEditorTitle => ResourceManager.GetString("NumericEditorTitle", resourceCulture);

        public static string OpenInAdvancedEditor => ResourceManager.GetString("OpenInAdvancedEditor", resourceCulture);

        public static string OpenInCalculationBuilder => ResourceManager.GetString("OpenInCalculationBuilder", resourceCulture);

        public static string OpenInColorPicker => ResourceManager.GetString("OpenInColorPicker", resourceCulture);

        public static string OpenInConditionBuilder => ResourceManager.GetString("OpenInConditionBuilder", resourceCulture);

        public static string OpenInDateTimePicker => ResourceManager.GetString("OpenInDateTimePicker", resourceCulture);

        public static string OpenInOffSetPicker => ResourceManager.GetString("OpenInOffSetPicker", resourceCulture);

        public static string OpenInTextComposer => ResourceManager.GetString("OpenInTextComposer", resourceCulture);

        public static string OpenInTimeSpanPicker => ResourceManager.GetString("OpenInTimeSpanPicker", resourceCulture);

        public static string OpenWorkbook_CantFindFile => ResourceManager.GetString("OpenWorkbook_CantFindFile", resourceCulture);

        public static string OptionsMenu_ValueMappings => ResourceManager.GetString("OptionsMenu_ValueMappings", resourceCulture);

        public static string OrchestrationAndBackgroundProcessInfoText => ResourceManager.GetString("OrchestrationAndBackgroundProcessInfoText", resourceCulture);

        public static string PackageNameTooltipFormat => ResourceManager.GetString("PackageNameTooltipFormat", resourceCulture);

        public static string ParallelCompletionConditionDisplayName => ResourceManager.GetString("ParallelCompletionConditionDisplayName", resourceCulture);

        public static string ParallelDescription => ResourceManager.GetString("ParallelDescription", resourceCulture);

        public static string ParallelDisplayName => ResourceManager.GetString("ParallelDisplayName", resourceCulture);

        public static string ParallelForEachCompletionConditionDisplayName => ResourceManager.GetString("ParallelForEachCompletionConditionDisplayName", resourceCulture);

        public static string ParallelForEachValuesDisplayName => ResourceManager.GetString("ParallelForEachValuesDisplayName", resourceCulture);

        public static string ParallelForEachWithBodyFactoryDescription => ResourceManager.GetString("ParallelForEachWithBodyFactoryDescription", resourceCulture);

        public static string ParallelForEachWithBodyFactoryDisplayName => ResourceManager.GetString("ParallelForEachWithBodyFactoryDisplayName", resourceCulture);

        public static string ParametersDisplayName => ResourceManager.GetString("ParametersDisplayName", resourceCulture);

        public static string PickBranchDescription => ResourceManager.GetString("PickBranchDescription", resourceCulture);

        public static string PickBranchDisplayName => ResourceManager.GetString("PickBranchDisplayName", resourceCulture);

        public static string PickDescription => ResourceManager.GetString("PickDescription", resourceCulture);

        public static string PickDisplayName => ResourceManager.GetString("PickDisplayName", resourceCulture);

        public static string ProjectCleanup_CleaningDependenciesAndImports => ResourceManager.GetString("ProjectCleanup_CleaningDependenciesAndImports", resourceCulture);

        public static string ProjectCleanup_DependenciesAndImports_Confirmation => ResourceManager.GetString("ProjectCleanup_DependenciesAndImports_Confirmation", resourceCulture);

        public static string ProjectCleanup_DependenciesAndImports_Title => ResourceManager.GetString("ProjectCleanup_DependenciesAndImports_Title", resourceCulture);

        public static string ProjectItem_IgnoreFromPublish => ResourceManager.GetString("ProjectItem_IgnoreFromPublish", resourceCulture);

        public static string ProjectItem_SetAsPublishable => ResourceManager.GetString("ProjectItem_SetAsPublishable", resourceCulture);

        public static string ProjectResource_ActionDisplayName_Delete => ResourceManager.GetString("ProjectResource_ActionDisplayName_Delete", resourceCulture);

        public static string ProjectResource_ActionDisplayName_Edit => ResourceManager.GetString("ProjectResource_ActionDisplayName_Edit", resourceCulture);

        public static string ProjectResource_ActionDisplayName_New => ResourceManager.GetString("ProjectResource_ActionDisplayName_New", resourceCulture);

        public static string ProjectSettings_IncludeSources_ToolTip => ResourceManager.GetString("ProjectSettings_IncludeSources_ToolTip", resourceCulture);

        public static string Project_CSharpLanguage_Tooltip => ResourceManager.GetString("Project_CSharpLanguage_Tooltip", resourceCulture);

        public static string Project_VBLanguage_Tooltip => ResourceManager.GetString("Project_VBLanguage_Tooltip", resourceCulture);

        public static string PropertiesToolWindow_DisplayName => ResourceManager.GetString("PropertiesToolWindow_DisplayName", resourceCulture);

        public static string PublishButton_Label => ResourceManager.GetString("PublishButton_Label", resourceCulture);

        public static string PublishButton_ToolTip => ResourceManager.GetString("PublishButton_ToolTip", resourceCulture);

        public static string PublishProject_OpenPublish_Message => ResourceManager.GetString("PublishProject_OpenPublish_Message", resourceCulture);

        public static string PublishProject_OpenPublish_Title => ResourceManager.GetString("PublishProject_OpenPublish_Title", resourceCulture);

        public static string PublishProject_PublishOptions_Message => ResourceManager.GetString("PublishProject_PublishOptions_Message", resourceCulture);

        public static string PublishProject_PublishOptions_Title => ResourceManager.GetString("PublishProject_PublishOptions_Title", resourceCulture);

        public static string PublishTestCasesButton_Label => ResourceManager.GetString("PublishTestCasesButton_Label", resourceCulture);

        public static string PublishWindow_CompileExpressions => ResourceManager.GetString("PublishWindow_CompileExpressions", resourceCulture);

        public static string PublishWindow_CompileExpressions_Tooltip => ResourceManager.GetString("PublishWindow_CompileExpressions_Tooltip", resourceCulture);

        public static string PublishWindow_IncludeSources => ResourceManager.GetString("PublishWindow_IncludeSources", resourceCulture);

        public static string PublishWindow_NoCertificate_Confirmation => ResourceManager.GetString("PublishWindow_NoCertificate_Confirmation", resourceCulture);

        public static string PublishWindow_PublishPackageName => ResourceManager.GetString("PublishWindow_PublishPackageName", resourceCulture);

        public static string PublishWindow_UiDescriptors_NoDescriptorsFound => ResourceManager.GetString("PublishWindow_UiDescriptors_NoDescriptorsFound", resourceCulture);

        public static string PublishWindow_VersionHeader => ResourceManager.GetString("PublishWindow_VersionHeader", resourceCulture);

        public static string PublishWizard_CertificateSigningPage_Caption => ResourceManager.GetString("PublishWizard_CertificateSigningPage_Caption", resourceCulture);

        public static string PublishWizard_PackagePropertiesPage_Caption => ResourceManager.GetString("PublishWizard_PackagePropertiesPage_Caption", resourceCulture);

        public static string PublishWizard_TemplateInfo_Caption => ResourceManager.GetString("PublishWizard_TemplateInfo_Caption", resourceCulture);

        public static string Publish_InvalidOrMissingEntryPoint => ResourceManager.GetString("Publish_InvalidOrMissingEntryPoint", resourceCulture);

        public static string Publish_TextExpressionCleanup_CleanupLogMessage => ResourceManager.GetString("Publish_TextExpressionCleanup_CleanupLogMessage", resourceCulture);

        public static string ReloadButton_Label => ResourceManager.GetString("ReloadButton_Label", resourceCulture);

        public static string ReloadLaterButton_Label => ResourceManager.GetString("ReloadLaterButton_Label", resourceCulture);

        public static string RemoveFromCollectionDescription => ResourceManager.GetString("RemoveFromCollectionDescription", resourceCulture);

        public static string RemoveFromCollectionDisplayName => ResourceManager.GetString("RemoveFromCollectionDisplayName", resourceCulture);

        public static string RenameBinding => ResourceManager.GetString("RenameBinding", resourceCulture);

        public static string RequiredField_ErrorMessage => ResourceManager.GetString("RequiredField_ErrorMessage", resourceCulture);

        public static string Result => ResourceManager.GetString("Result", resourceCulture);

        public static string RethrowDescription => ResourceManager.GetString("RethrowDescription", resourceCulture);

        public static string RethrowDisplayName => ResourceManager.GetString("RethrowDisplayName", resourceCulture);

        public static string RunAsynchronouslyDisplayName => ResourceManager.GetString("RunAsynchronouslyDisplayName", resourceCulture);

        public static string RunInChildSessionLabel => ResourceManager.GetString("RunInChildSessionLabel", resourceCulture);

        public static string RunInChildSessionTooltip => ResourceManager.GetString("RunInChildSessionTooltip", resourceCulture);

        public static string RunInRemoteSessionLabel => ResourceManager.GetString("RunInRemoteSessionLabel", resourceCulture);

        public static string RunInRemoteSessionTooltip => ResourceManager.GetString("RunInRemoteSessionTooltip", resourceCulture);

        public static string SaveForLater => ResourceManager.GetString("SaveForLater", resourceCulture);

        public static string SaveForLaterDescription => ResourceManager.GetString("SaveForLaterDescription", resourceCulture);

        public static string SaveForLaterDisplayName => ResourceManager.GetString("SaveForLaterDisplayName", resourceCulture);

        public static string SaveForLater_SaveToDescription => ResourceManager.GetString("SaveForLater_SaveToDescription", resourceCulture);

        public static string SaveForLater_ValueDescription => ResourceManager.GetString("SaveForLater_ValueDescription", resourceCulture);

        public static string SelectFromWorkspace => ResourceManager.GetString("SelectFromWorkspace", resourceCulture);

        public static string SequenceDescription => ResourceManager.GetString("SequenceDescription", resourceCulture);

        public static string SequenceDisplayName => ResourceManager.GetString("SequenceDisplayName", resourceCulture);

        public static string SlowStepButton_Tooltip => ResourceManager.GetString("SlowStepButton_Tooltip", resourceCulture);

        public static string StateDescription => ResourceManager.GetString("StateDescription", resourceCulture);

        public static string StateDisplayName => ResourceManager.GetString("StateDisplayName", resourceCulture);

        public static string StateMachineDescription => ResourceManager.GetString("StateMachineDescription", resourceCulture);

        public static string StateMachineDisplayName => ResourceManager.GetString("StateMachineDisplayName", resourceCulture);

        public static string StatusBar_AddingDependencies => ResourceManager.GetString("StatusBar_AddingDependencies", resourceCulture);

        public static string StatusBar_CreatingProjectWorkspace => ResourceManager.GetString("StatusBar_CreatingProjectWorkspace", resourceCulture);

        public static string SwitchDescription => ResourceManager.GetString("SwitchDescription", resourceCulture);

        public static string SwitchDisplayName => ResourceManager.GetString("SwitchDisplayName", resourceCulture);

        public static string SwitchExpressionDisplayName => ResourceManager.GetString("SwitchExpressionDisplayName", resourceCulture);

        public static string SwitchOnBusinessProfileDescription => ResourceManager.GetString("SwitchOnBusinessProfileDescription", resourceCulture);

        public static string Switch_ExpressionDescription => ResourceManager.GetString("Switch_ExpressionDescription", resourceCulture);

        public static string TargetObjectDisplayName => ResourceManager.GetString("TargetObjectDisplayName", resourceCulture);

        public static string TargetTypeDisplayName => ResourceManager.GetString("TargetTypeDisplayName", resourceCulture);

        public static string TemplateInfoViewModel_IconUrlLocalFile => ResourceManager.GetString("TemplateInfoViewModel_IconUrlLocalFile", resourceCulture);

        public static string TerminateWorkflowDescription => ResourceManager.GetString("TerminateWorkflowDescription", resourceCulture);

        public static string TerminateWorkflowDisplayName => ResourceManager.GetString("TerminateWorkflowDisplayName", resourceCulture);

        public static string TerminateWorkflowExceptionDisplayName => ResourceManager.GetString("TerminateWorkflowExceptionDisplayName", resourceCulture);

        public static string TerminateWorkflowReasonDisplayName => ResourceManager.GetString("TerminateWorkflowReasonDisplayName", resourceCulture);

        public static string TestCase_HasMissingVariations => ResourceManager.GetString("TestCase_HasMissingVariations", resourceCulture);

        public static string TextComposerTitle => ResourceManager.GetString("TextComposerTitle", resourceCulture);

        public static string TextEditorMenuItemHeader => ResourceManager.GetString("TextEditorMenuItemHeader", resourceCulture);

        public static string ThrowDescription => ResourceManager.GetString("ThrowDescription", resourceCulture);

        public static string ThrowDisplayName => ResourceManager.GetString("ThrowDisplayName", resourceCulture);

        public static string ThrowExceptionDisplayName => ResourceManager.GetString("ThrowExceptionDisplayName", resourceCulture);

        public static string TimeSpanEditor_Title => ResourceManager.GetString("TimeSpanEditor_Title", resourceCulture);

        public static string TimeSpanPreview_Days => ResourceManager.GetString("TimeSpanPreview_Days", resourceCulture);

        public static string TimeSpanPreview_Hours => ResourceManager.GetString("TimeSpanPreview_Hours", resourceCulture);

        public static string TimeSpanPreview_Milliseconds => ResourceManager.GetString("TimeSpanPreview_Milliseconds", resourceCulture);

        public static string TimeSpanPreview_Minutes => ResourceManager.GetString("TimeSpanPreview_Minutes", resourceCulture);

        public static string TimeSpanPreview_Seconds => ResourceManager.GetString("TimeSpanPreview_Seconds", resourceCulture);

        public static string ToolboxControl_NoResultsFound => ResourceManager.GetString("ToolboxControl_NoResultsFound", resourceCulture);

        public static string TooltipTooLong => ResourceManager.GetString("TooltipTooLong", resourceCulture);

        public static string TransitionDisplayName => ResourceManager.GetString("TransitionDisplayName", resourceCulture);

        public static string Triggers_AllowedOnlyInSequence => ResourceManager.GetString("Triggers_AllowedOnlyInSequence", resourceCulture);

        public static string Triggers_Duplicate_Ids_Error_Template => ResourceManager.GetString("Triggers_Duplicate_Ids_Error_Template", resourceCulture);

        public static string Triggers_NotAllowedInLibrary => ResourceManager.GetString("Triggers_NotAllowedInLibrary", resourceCulture);

        public static string Triggers_OnlyAllowedInMainOrEntrypointWorkflow => ResourceManager.GetString("Triggers_OnlyAllowedInMainOrEntrypointWorkflow", resourceCulture);

        public static string Triggers_OnlyOneTriggerAllowed => ResourceManager.GetString("Triggers_OnlyOneTriggerAllowed", resourceCulture);

        public static string Triggers_TriggerMustBeFirstActivityInWorkflow => ResourceManager.GetString("Triggers_TriggerMustBeFirstActivityInWorkflow", resourceCulture);

        public static string Triggers_WorkflowAlreadyContainsTrigger => ResourceManager.GetString("Triggers_WorkflowAlreadyContainsTrigger", resourceCulture);

        public static string TryCatchDescription => ResourceManager.GetString("TryCatchDescription", resourceCulture);

        public static string TryCatchDisplayName => ResourceManager.GetString("TryCatchDisplayName", resourceCulture);

        public static string UIAutomationEmergencyUpdate1 => ResourceManager.GetString("UIAutomationEmergencyUpdate1", resourceCulture);

        public static string Url_InvalidFeed => ResourceManager.GetString("Url_InvalidFeed", resourceCulture);

        public static string Url_NotSupportedScheme => ResourceManager.GetString("Url_NotSupportedScheme", resourceCulture);

        public static string UsedSavedValue => ResourceManager.GetString("UsedSavedValue", resourceCulture);

        public static string UserFolderDesktop => ResourceManager.GetString("UserFolderDesktop", resourceCulture);

        public static string UserFolderMyDocuments => ResourceManager.GetString("UserFolderMyDocuments", resourceCulture);

        public static string UserFolderRoot => ResourceManager.GetString("UserFolderRoot", resourceCulture);

        public static string ValidateProject_Label => ResourceManager.GetString("ValidateProject_Label", resourceCulture);

        public static string ValidateProject_Tooltip => ResourceManager.GetString("ValidateProject_Tooltip", resourceCulture);

        public static string ValidateWorkflow_Label => ResourceManager.GetString("ValidateWorkflow_Label", resourceCulture);

        public static string ValidateWorkflow_Tooltip => ResourceManager.GetString("ValidateWorkflow_Tooltip", resourceCulture);

        public static string WebServiceHasReservedName_ValidationErrorMessage => ResourceManager.GetString("WebServiceHasReservedName_ValidationErrorMessage", resourceCulture);

        public static string WhileConditionDisplayName => ResourceManager.GetString("WhileConditionDisplayName", resourceCulture);

        public static string WhileDescription => ResourceManager.GetString("WhileDescription", resourceCulture);

        public static string WhileDisplayName => ResourceManager.GetString("WhileDisplayName", resourceCulture);

        public static string WorkflowAnalyzerMenuTitle => ResourceManager.GetString("WorkflowAnalyzerMenuTitle", resourceCulture);

        public static string WorkflowAnalyzerSettingsLabel => ResourceManager.GetString("WorkflowAnalyzerSettingsLabel", resourceCulture);

        public static string WorkflowAnalyzerSettingsTooltip => ResourceManager.GetString("WorkflowAnalyzerSettingsTooltip", resourceCulture);

        public static string WorkflowDesigner_ConfirmStopOnEdit => ResourceManager.GetString("WorkflowDesigner_ConfirmStopOnEdit", resourceCulture);

        public static string WorkflowDesigner_ConfirmStopOnEdit_Title => ResourceManager.GetString("WorkflowDesigner_ConfirmStopOnEdit_Title", resourceCulture);

        public static string WorkflowDesigner_HelpMenu => ResourceManager.GetString("WorkflowDesigner_HelpMenu", resourceCulture);

        public static string WorkflowInfoViewModel_WindowTitleFormat => ResourceManager.GetString("WorkflowInfoViewModel_WindowTitleFormat", resourceCulture);

        public static string WorkflowInformation_DefaultInputType => ResourceManager.GetString("WorkflowInformation_DefaultInputType", resourceCulture);

        public static string WorkflowPlugin_WorkflowAnalyzeFile_Tooltip => ResourceManager.GetString("WorkflowPlugin_WorkflowAnalyzeFile_Tooltip", resourceCulture);

        public static string WorkflowPlugin_WorkflowAnalyzeProject_Tooltip => ResourceManager.GetString("WorkflowPlugin_WorkflowAnalyzeProject_Tooltip", resourceCulture);

        public static string WorkflowProject => ResourceManager.GetString("WorkflowProject", resourceCulture);

        public static string WorkflowProjectFactory_SaveOptions_FileDescription => ResourceManager.GetString("WorkflowProjectFactory_SaveOptions_FileDescription", resourceCulture);

        public static string WorkflowSettingChanged_DialogTitle => ResourceManager.GetString("WorkflowSettingChanged_DialogTitle", resourceCulture);

        public static string WorkflowValidation_InvalidFilePathCharacters => ResourceManager.GetString("WorkflowValidation_InvalidFilePathCharacters", resourceCulture);

        public static string WriteLineDescription => ResourceManager.GetString("WriteLineDescription", resourceCulture);

        public static string WriteLineDisplayName => ResourceManager.GetString("WriteLineDisplayName", resourceCulture);

        public static string WriteLineOnBusinessProfileDescription => ResourceManager.GetString("WriteLineOnBusinessProfileDescription", resourceCulture);

        public static string WriteLineTextDisplayName => ResourceManager.GetString("WriteLineTextDisplayName", resourceCulture);

        public static string WriteLineTextWriterDisplayName => ResourceManager.GetString("WriteLineTextWriterDisplayName", resourceCulture);

        public static string WriteLine_TextDescription => ResourceManager.GetString("WriteLine_TextDescription", resourceCulture);

        public static string WriteLine_TextWriterDescription => ResourceManager.GetString("WriteLine_TextWriterDescription", resourceCulture);

        public static string ExportAsTemplate_NameFormat => ResourceManager.GetString("ExportAsTemplate_NameFormat", resourceCulture);

        public static string CodedWorkflows_Breakpoint_Indicator => ResourceManager.GetString("CodedWorkflows_Breakpoint_Indicator", resourceCulture);

        public static string ConditionBuilderPreviewAnd => ResourceManager.GetString("ConditionBuilderPreviewAnd", resourceCulture);

        public static string ConditionBuilderPreviewOr => ResourceManager.GetString("ConditionBuilderPreviewOr", resourceCulture);

        public static string DesignTimeCompilerService_DesignCompile_AssemblyLoadFailure => ResourceManager.GetString("DesignTimeCompilerService_DesignCompile_AssemblyLoadFailure", resourceCulture);

        public static string DesignTimeCompilerService_DesignCompile_Errors => ResourceManager.GetString("DesignTimeCompilerService_DesignCompile_Errors", resourceCulture);

        public static string DesignTimeCompilerService_DesignCompile_FinishedSuccessfully => ResourceManager.GetString("DesignTimeCompilerService_DesignCompile_FinishedSuccessfully", resourceCulture);

        public static string CaptionHighlightsElement_Label => ResourceManager.GetString("CaptionHighlightsElement_Label", resourceCulture);

        public static string CaptionHighlightsElement_Tooltip => ResourceManager.GetString("CaptionHighlightsElement_Tooltip", resourceCulture);

        public static string CaptionLogActivities_Label => ResourceManager.GetString("CaptionLogActivities_Label", resourceCulture);

        public static string CaptionLogActivities_Tooltip => ResourceManager.GetString("CaptionLogActivities_Tooltip", resourceCulture);

        public static string CaptionContinueOnException_Label => ResourceManager.GetString("CaptionContinueOnException_Label", resourceCulture);

        public static string CaptionContinueOnException_Tooltip => ResourceManager.GetString("CaptionContinueOnException_Tooltip", resourceCulture);

        public static string NewItemWizardWindow_CreateButton_Text => ResourceManager.GetString("NewItemWizardWindow_CreateButton_Text", resourceCulture);

        public static string NewWorkflowTemplate_Name => ResourceManager.GetString("NewWorkflowTemplate_Name", resourceCulture);

        public static string NewWorkflowTemplate_Description => ResourceManager.GetString("NewWorkflowTemplate_Description", resourceCulture);

        public static string NewWorkflowTemplate_NewTemplateTitle => ResourceManager.GetString("NewWorkflowTemplate_NewTemplateTitle", resourceCulture);

        public static string NewWorkflowFileTemplate_Name => ResourceManager.GetString("NewWorkflowFileTemplate_Name", resourceCulture);

        public static string NewWorkflowFileTemplate_Description => ResourceManager.GetString("NewWorkflowFileTemplate_Description", resourceCulture);

        public static string NewWorkflowFileTemplate_NewTemplateTitle => ResourceManager.GetString("NewWorkflowFileTemplate_NewTemplateTitle", resourceCulture);

        public static string NewExecutionTemplate_Name => ResourceManager.GetString("NewExecutionTemplate_Name", resourceCulture);

        public static string NewExecutionTemplate_Description => ResourceManager.GetString("NewExecutionTemplate_Description", resourceCulture);

        public static string NewExecutionTemplate_NewTemplateTitle => ResourceManager.GetString("NewExecutionTemplate_NewTemplateTitle", resourceCulture);

        public static string ExtractAsFileTemplate_Title => ResourceManager.GetString("ExtractAsFileTemplate_Title", resourceCulture);

        public static string ExtractAsFileTemplate_Description => ResourceManager.GetString("ExtractAsFileTemplate_Description", resourceCulture);

        public static string ExtractAsFileTemplate_NewTemplateTitle => ResourceManager.GetString("ExtractAsFileTemplate_NewTemplateTitle", resourceCulture);

        public static string WorkflowDocumentFactory_OpenOptions_FileDescription => ResourceManager.GetString("WorkflowDocumentFactory_OpenOptions_FileDescription", resourceCulture);

        public static string LoadingDocumentStatus => ResourceManager.GetString("LoadingDocumentStatus", resourceCulture);

        public static string DocumentNotLoaded_Status => ResourceManager.GetString("DocumentNotLoaded_Status", resourceCulture);

        public static string ExecutionCouldNotBeStarted => ResourceManager.GetString("ExecutionCouldNotBeStarted", resourceCulture);

        public static string ExecutionErrorAtRuntime => ResourceManager.GetString("ExecutionErrorAtRuntime", resourceCulture);

        public static string InfoBoxMessage_WindowsLegacyCompatibility => ResourceManager.GetString("InfoBoxMessage_WindowsLegacyCompatibility", resourceCulture);
    }
}
