namespace UiPath.Studio.Contracts.Features
{
    /// <summary>
    /// The features whose availability the application registers.
    /// </summary>
    public static class FeatureIds
    {
        public static readonly FeatureId LongRunningWorkflow = new FeatureId(nameof(LongRunningWorkflow));
        public static readonly FeatureId FlowChart = new FeatureId(nameof(FlowChart));
        public static readonly FeatureId StateMachine = new FeatureId(nameof(StateMachine));
        public static readonly FeatureId Analyzer = new FeatureId(nameof(Analyzer));
        public static readonly FeatureId CreateOrOpenLibraryProject = new FeatureId(nameof(CreateOrOpenLibraryProject));
        public static readonly FeatureId CreateOrOpenTestProject = new FeatureId(nameof(CreateOrOpenTestProject));
        public static readonly FeatureId Profiling = new FeatureId(nameof(Profiling));
        public static readonly FeatureId Forms = new FeatureId(nameof(Forms));
        public static readonly FeatureId LiveStream = new FeatureId(nameof(LiveStream));
        public static readonly FeatureId ExportToExcel = new FeatureId(nameof(ExportToExcel));
        public static readonly FeatureId BreakpointsConditional = new FeatureId(nameof(BreakpointsConditional));
        public static readonly FeatureId EditDuringDebugging = new FeatureId(nameof(EditDuringDebugging));
        public static readonly FeatureId ImmediatePanel = new FeatureId(nameof(ImmediatePanel));
        public static readonly FeatureId Bookmarks = new FeatureId(nameof(Bookmarks));
        public static readonly FeatureId WorkflowTestCase = new FeatureId(nameof(WorkflowTestCase));
        public static readonly FeatureId RemoveUnused = new FeatureId(nameof(RemoveUnused));
        public static readonly FeatureId TestManager = new FeatureId(nameof(TestManager));
        public static readonly FeatureId TestExplorer = new FeatureId(nameof(TestExplorer));
        public static readonly FeatureId PublishToSharedFolder = new FeatureId(nameof(PublishToSharedFolder));
        public static readonly FeatureId PublishToTenantFeed = new FeatureId(nameof(PublishToTenantFeed));
        public static readonly FeatureId PackageManager = new FeatureId(nameof(PackageManager));
        public static readonly FeatureId SharedOrchestratorResources = new FeatureId(nameof(SharedOrchestratorResources));
        public static readonly FeatureId UseObjectRepository = new FeatureId(nameof(UseObjectRepository));
        public static readonly FeatureId CanCustomizeGlobalHandler = new FeatureId(nameof(CanCustomizeGlobalHandler));
        public static readonly FeatureId ManageObjectRepository = new FeatureId(nameof(ManageObjectRepository));
        public static readonly FeatureId CanAddStandardFiles = new FeatureId(nameof(CanAddStandardFiles));
        public static readonly FeatureId PublishObjectRepository = new FeatureId(nameof(PublishObjectRepository));
        public static readonly FeatureId ExtractObjectRepositoryAsLibrary = new FeatureId(nameof(ExtractObjectRepositoryAsLibrary));
        public static readonly FeatureId Governance = new FeatureId(nameof(Governance));
        public static readonly FeatureId AppTestDeveloper = new FeatureId(nameof(AppTestDeveloper));
        public static readonly FeatureId Debug = new FeatureId(nameof(Debug));
    }
}
