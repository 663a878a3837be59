/*
 * Automation identifiers for Test Explorer commands, each a QA_-prefixed string that names a
 * control for UI automation and tests.
 */
namespace UiPath.Studio.Plugin.TestExplorer.Utils;
internal static class ControlsAutomationIds
{
    public const string RunTestCasesAutomationId = "QA_RunTestCases";
    public const string DebugTestCasesAutomationId = "QA_DebugTestCases";
    public const string AddTestDataAutomationId = "QA_AddTestData";
    public const string UpdateTestDataAutomationId = "QA_UpdateTestData";
    public const string RemoveTestDataAutomationId = "QA_RemoveTestData";
    public const string SetExecutionTemplateAutomationId = "QA_SetExecutionTemplate";
    public const string ShowInProjectExplorerAutomationId = "QA_ShowInProjectExplorer";
    public const string CopyTestDataAutomationId = "QA_CopyTestData";
    /// <summary>
    /// Linking and uploading results to Test Manager each have separate identifiers for single and
    /// multiple selection, so the two variants can be told apart.
    /// </summary>
    public const string SingleSelectLinkToTestManagerAutomationId = "QA_SingleSelectLinkToTestManager";
    public const string MultiSelectLinkToTestManagerAutomationId = "QA_MultiSelectLinkToTestManager";
    public const string MultiSelectUploadResultToTestManagerAutomationId = "QA_MultiSelectUploadResultToTestManager";
    public const string SingleSelectUploadResultToTestManagerAutomationId = "QA_SingleSelectUploadResultToTestManager";
}
