/*
 * Turns a tree node's type and execution state into the name of an icon resource. ToIconUri picks
 * a helper by execution state, and each helper then picks a name by node type. Unknown states or
 * node types yield an empty string. Queued states keep the default icon for workflows and use a
 * start icon for every other node type, so a queued workflow looks unchanged.
 */
using UiPath.Studio.Plugin.TestExplorer.Execution;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;

namespace UiPath.Studio.Plugin.TestExplorer.Utils;

public static class TestExplorerIconExtensions
{
    /// <summary>
    /// Example: a TestCase in PreviouslyFailed goes to GetPreviouslyFailedIconUri and yields
    /// TestExplorerTestCasePreviouslyFailedIcon; any state not listed here returns an empty string
    /// rather than throwing.
    /// </summary>
    public static string ToIconUri(this TestExplorerNodeType nodeType, TestExplorerExecutionState executionState)
    {
        return executionState switch
        {
            TestExplorerExecutionState.None => nodeType.GetDefaultIconUri(),
            TestExplorerExecutionState.QueuedRun => nodeType.GetQueuedRunIconUri(),
            TestExplorerExecutionState.QueuedDebug => nodeType.GetQueuedDebugIconUri(),
            TestExplorerExecutionState.Successful => nodeType.GetSuccesfulIconUri(),
            TestExplorerExecutionState.PreviouslySuccessful => nodeType.GetPreviouslySuccessfulIconUri(),
            TestExplorerExecutionState.Failed => nodeType.GetFailedIconUri(),
            TestExplorerExecutionState.PreviouslyFailed => nodeType.GetPreviouslyFailedIconUri(),
            _ => string.Empty
        };
    }

    /// <summary>
    /// Icon for nodes that have not run; the queued helpers also fall back to it for workflows.
    /// </summary>
    private static string GetDefaultIconUri(this TestExplorerNodeType nodeType)
    {
        return nodeType switch
        {
            TestExplorerNodeType.Workflow => "SequenceGreyIcon",
            TestExplorerNodeType.TestCase => "TestCasesNotTestedGreyIcon",
            TestExplorerNodeType.DataVariation => "TestExplorerDataVariationIcon",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Each state helper covers only Workflow, TestCase and DataVariation; any other node type maps
    /// to an empty string.
    /// </summary>
    private static string GetSuccesfulIconUri(this TestExplorerNodeType nodeType)
    {
        return nodeType switch
        {
            TestExplorerNodeType.Workflow => "WorkflowPassedGreyIcon",
            TestExplorerNodeType.TestCase => "TestCasesPassedGreyIcon",
            TestExplorerNodeType.DataVariation => "TestExplorerDataVariationSuccessfulIcon",
            _ => string.Empty
        };
    }

    private static string GetPreviouslySuccessfulIconUri(this TestExplorerNodeType nodeType)
    {
        return nodeType switch
        {
            TestExplorerNodeType.Workflow => "TestExplorerWorflowPreviouslySuccessfulIcon",
            TestExplorerNodeType.TestCase => "TestExplorerTestCasePreviouslySuccessfulIcon",
            TestExplorerNodeType.DataVariation => "TestExplorerDataVariationPreviouslySuccessfulIcon",
            _ => string.Empty
        };
    }

    private static string GetFailedIconUri(this TestExplorerNodeType nodeType)
    {
        return nodeType switch
        {
            TestExplorerNodeType.Workflow => "WorkflowFailedGreyIcon",
            TestExplorerNodeType.TestCase => "TestCasesFailedGreyIcon",
            TestExplorerNodeType.DataVariation => "TestExplorerDataVariationFailedIcon",
            _ => string.Empty
        };
    }

    private static string GetPreviouslyFailedIconUri(this TestExplorerNodeType nodeType)
    {
        return nodeType switch
        {
            TestExplorerNodeType.Workflow => "TestExplorerWorkflowPreviouslyFailedIcon",
            TestExplorerNodeType.TestCase => "TestExplorerTestCasePreviouslyFailedIcon",
            TestExplorerNodeType.DataVariation => "TestExplorerDataVariationPreviouslyFailedIcon",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Workflows keep the default icon while a run is queued; every other node type, including ones
    /// with no default icon, gets StartWithoutDebuggingIcon.
    /// </summary>
    private static string GetQueuedRunIconUri(this TestExplorerNodeType nodeType)
    {
        return nodeType switch
        {
            TestExplorerNodeType.Workflow => nodeType.GetDefaultIconUri(),
            _ => "StartWithoutDebuggingIcon"
        };
    }

    /// <summary>
    /// Same split as the queued-run case, with StartIcon for debug runs of test cases, data
    /// variations and any other non-workflow type.
    /// </summary>
    private static string GetQueuedDebugIconUri(this TestExplorerNodeType nodeType)
    {
        return nodeType switch
        {
            TestExplorerNodeType.Workflow => nodeType.GetDefaultIconUri(),
            _ => "StartIcon"
        };
    }
}
