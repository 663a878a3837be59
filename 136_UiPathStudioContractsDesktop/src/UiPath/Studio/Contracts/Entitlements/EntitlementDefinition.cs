namespace UiPath.Studio.Contracts.Entitlements
{
    /// <summary>
    /// An entitlement of the user's licence, by name.
    /// </summary>
    public sealed class EntitlementDefinition
    {
        public EntitlementDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// The entitlements that the application's features check.
    /// </summary>
    public static class KnownEntitlements
    {
        public static readonly EntitlementDefinition LongRunningWorkflow = new EntitlementDefinition(nameof(LongRunningWorkflow));
        public static readonly EntitlementDefinition FlowChartFileSupport = new EntitlementDefinition(nameof(FlowChartFileSupport));
        public static readonly EntitlementDefinition StateMachineFileSupport = new EntitlementDefinition(nameof(StateMachineFileSupport));
        public static readonly EntitlementDefinition WorkflowAnalyzer = new EntitlementDefinition(nameof(WorkflowAnalyzer));
        public static readonly EntitlementDefinition ProjectCanCreateLibrary = new EntitlementDefinition(nameof(ProjectCanCreateLibrary));
        public static readonly EntitlementDefinition ProjectCanCreateTestAutomation = new EntitlementDefinition(nameof(ProjectCanCreateTestAutomation));
        public static readonly EntitlementDefinition Profiling = new EntitlementDefinition(nameof(Profiling));
        public static readonly EntitlementDefinition Forms = new EntitlementDefinition(nameof(Forms));
        public static readonly EntitlementDefinition LiveStream = new EntitlementDefinition(nameof(LiveStream));
        public static readonly EntitlementDefinition ExportToExcel = new EntitlementDefinition(nameof(ExportToExcel));
        public static readonly EntitlementDefinition BreakpointsConditional = new EntitlementDefinition(nameof(BreakpointsConditional));
        public static readonly EntitlementDefinition EditDuringDebugging = new EntitlementDefinition(nameof(EditDuringDebugging));
        public static readonly EntitlementDefinition ImmediatePanel = new EntitlementDefinition(nameof(ImmediatePanel));
        public static readonly EntitlementDefinition Bookmarks = new EntitlementDefinition(nameof(Bookmarks));
        public static readonly EntitlementDefinition FileTypeCreateTestCases = new EntitlementDefinition(nameof(FileTypeCreateTestCases));
        public static readonly EntitlementDefinition CodedTestCaseFileSupport = new EntitlementDefinition(nameof(CodedTestCaseFileSupport));
        public static readonly EntitlementDefinition RemoveUnused = new EntitlementDefinition(nameof(RemoveUnused));
        public static readonly EntitlementDefinition PublishToSharedFolder = new EntitlementDefinition(nameof(PublishToSharedFolder));
        public static readonly EntitlementDefinition PublishToTenantFeed = new EntitlementDefinition(nameof(PublishToTenantFeed));
        public static readonly EntitlementDefinition PackageManager = new EntitlementDefinition(nameof(PackageManager));
        public static readonly EntitlementDefinition SharedResources = new EntitlementDefinition(nameof(SharedResources));
        public static readonly EntitlementDefinition UseObjectRepository = new EntitlementDefinition(nameof(UseObjectRepository));
        public static readonly EntitlementDefinition FullyCustomizeGlobalHandler = new EntitlementDefinition(nameof(FullyCustomizeGlobalHandler));
        public static readonly EntitlementDefinition ObjectRepositoryManage = new EntitlementDefinition(nameof(ObjectRepositoryManage));
        public static readonly EntitlementDefinition MultiFile = new EntitlementDefinition(nameof(MultiFile));
        public static readonly EntitlementDefinition PublishObjectRepository = new EntitlementDefinition(nameof(PublishObjectRepository));
        public static readonly EntitlementDefinition Governance = new EntitlementDefinition(nameof(Governance));
        public static readonly EntitlementDefinition CanCreateProdAutomation = new EntitlementDefinition(nameof(CanCreateProdAutomation));
        public static readonly EntitlementDefinition Debug = new EntitlementDefinition(nameof(Debug));
    }
}
