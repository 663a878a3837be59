/*
 * Automation id strings for QA controls, each being the action name with a QA_ prefix.
 */
namespace UiPath.Studio.Plugin.Workflow.QA
{
    internal static class ControlsAutomationIds
    {
        public const string RunTestCasesAutomationId = "QA_RunTestCases";
        public const string DebugTestCasesAutomationId = "QA_DebugTestCases";
        public const string SetTestCaseToInWorkAutomationId = "QA_SetTestCaseToInWork";
        public const string SetTestCaseToPublishableAutomationId = "QA_SetTestCaseToPublishable";
        public const string ConvertTestCaseToWorkflowAutomationId = "QA_ConvertTestCaseToWorkflow";
        /// <summary>
        /// This is distinct from ConvertTestCaseToWorkflow and names a separate control.
        /// </summary>
        public const string ConvertTestCasesAutomationId = "QA_ConvertTestCases";
    }
}
