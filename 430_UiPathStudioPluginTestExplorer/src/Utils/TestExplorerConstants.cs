/*
 * Shared Test Explorer names: the feature flag name, icon names for tabs, run and debug commands,
 * tree nodes and their result states, and the format strings for execution times.
 */
namespace UiPath.Studio.Plugin.TestExplorer.Utils;

public static class TestExplorerConstants
{
    public const string EnableTestExplorerFlagName = "EnableTestExplorer";

    /// <summary>
    /// Despite the Uri suffix, each of these constants holds a bare icon name rather than a URI;
    /// run maps to the start-without-debugging icon and debug to the plain start icon.
    /// </summary>
    public const string RunWorkflowImageUri = "StartWithoutDebuggingIcon";
    public const string DebugWorkflowImageUri = "StartIcon";
    public const string SuccessfulIconUri = "ValidInput";
    public const string FailedIconUri = "InvalidInput";
    public const string WorkflowIconUri = "XamlFileIcon";
    public const string ActivityCoverageTabIconUri = "ShowExecutionTrail";
    public const string DescriptorCoverageTabIconUri = "DescriptorCoverageIcon";
    public const string DescriptorCoverageInfoIconUri = "DescriptorCoverageInfoIcon";
    
    public const string DataVariationTabIconUri = "DataVariationFolderIcon";

    public const string TestResultsTabIconUri = "TestExplorerTestResultsIcon";
    public const string TestManagerTabIconUri = "TestManagerTabIcon";

    /// <summary>
    /// Icons for running or debugging all, selected or failed tests, and for repeating the last
    /// test run.
    /// </summary>
    public const string RunAllIconUri = "RunAllIcon";
    public const string RunSelectedIconUri = "RunSelectedIcon";
    public const string RunFailedIconUri = "RunFailedIcon";
    public const string DebugSelectedIconUri = "DebugSelectedIcon";
    public const string DebugFailedIconUri = "DebugFailedIcon";
    public const string RepeatLastTestRunIconUri = "RepeatLastTestRunIcon";

    /// <summary>
    /// Grey status icons for each result of test cases and workflows; a workflow not yet executed
    /// reuses the sequence icon.
    /// </summary>
    public const string TestCasePassedUri = "TestCasesPassedGreyIcon";
    public const string TestCaseFailedUri = "TestCasesFailedGreyIcon";
    public const string TestCaseNotExecutedUri = "TestCasesNotTestedGreyIcon";
    public const string TestCaseManualIconUri = "TestCaseManualIcon";

    public const string WorkflowPassedUri = "WorkflowPassedGreyIcon";
    public const string WorkflowFailedUri = "WorkflowFailedGreyIcon";
    public const string WorkflowNotExecutedUri = "SequenceGreyIcon";

    /// <summary>
    /// Data variation icons cover the plain, passed and failed states plus previously passed and
    /// previously failed variants; test cases and workflows get matching previous-result icons
    /// below.
    /// </summary>
    public const string DataVariationIconUri = "TestExplorerDataVariationIcon";
    public const string DataVariationSuccessfulIconUri = "TestExplorerDataVariationSuccessfulIcon";
    public const string DataVariationFailedIconUri = "TestExplorerDataVariationFailedIcon";
    public const string DataVariationPreviouslyPassedIconUri = "TestExplorerDataVariationPreviouslySuccessfulIcon";
    public const string DataVariationPreviouslyFailedIconUri = "TestExplorerDataVariationPreviouslyFailedIcon";

    public const string TestCasePreviouslyPassedIconUri = "TestExplorerTestCasePreviouslySuccessfulIcon";
    public const string TestCasePreviouslyFailedIconUri = "TestExplorerTestCasePreviouslyFailedIcon";

    public const string WorkflowPreviouslyPassedIconUri = "TestExplorerWorflowPreviouslySuccessfulIcon";
    public const string WorkflowPreviouslyFailedIconUri = "TestExplorerWorkflowPreviouslyFailedIcon";

    /// <summary>
    /// These are TimeSpan custom format strings in which the backslash escapes the colon; the short
    /// form shows only the minutes and seconds components, so 75 seconds gives 01:15, and the long
    /// form adds hours, giving 00:01:15.
    /// </summary>
    public const string ExecutionTimeShortFormat = "mm\\:ss";
    public const string ExecutionTimeLongFormat = "hh\\:mm\\:ss";

    /// <summary>
    /// Icons for linking to Test Manager and uploading results to it; the upload icon reuses the
    /// generic publish icon.
    /// </summary>
    public const string LinkTestManagerIcon = "TestExplorerLinkToTestManager";
    public const string UploadResultToTestManagerIcon = "PublishIcon";

    public const string CopyIconUri = "CopyIcon";
    public const string ExecutionTemplateIconUri = "ExecutionTemplatePublishableIcon";
    public const string ProjectExplorerIconUri = "FolderIcon";
    public const string CodedTestCaseIconUri = "FileTestCaseCodedDefaultIcon";
    public const string LowCodeTestCaseIconUri = "FileTestCaseDefaultIcon";
}
