/*
 * String constants for QA actions on test cases, data variations and mocks, placed in the
 * analytics namespace. Each value equals its own identifier.
 */
namespace UiPath.Studio.Plugin.Workflow.QA.Analytics
{
    internal static class WorkflowAnalyticsFriendlyNames
    {
        // Friendly names for workflows
        public const string SetTestCaseToInWork = "SetTestCaseToInWork"; 
        public const string SetTestCaseToPublishable = "SetTestCaseToPublishable";
        /// <summary>
        /// Because these are const, their values are copied into callers at compile time, so
        /// changing one means rebuilding the callers.
        /// </summary>
        public const string ImportTestCases = "ImportTestCases";
        public const string CreateTestCaseForWorkflow = "CreateTestCaseForWorkflow";
        /// <summary>
        /// Each value repeats its identifier exactly; new entries should keep that pattern.
        /// </summary>
        public const string RunMultipleTestCases = "RunMultipleTestCases";
        public const string DebugMultipleTestCases = "DebugMultipleTestCases";
        public const string ConvertWorkflowToTestcase = "ConvertWorkflowToTestcase";
        public const string ConvertTestCaseToWorkflow = "ConvertTestCaseToWorkflow";
        public const string AddDataVariationToTestCase = "AddDataVariationToTestCase";
        public const string RemoveDataVariationFromTestCase = "RemoveDataVariationFromTestCase";
        public const string SurroundWithMockActivity = "SurroundWithMockActivity";
        public const string RemoveMock = "RemoveMock";
        public const string SyncMock = "SyncMock";
        public const string SyncMocks = "SyncMocks";
        public const string SyncMocksFolder = "SyncMocksFolder";
    }
}
