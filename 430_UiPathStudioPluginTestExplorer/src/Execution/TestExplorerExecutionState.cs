namespace UiPath.Studio.Plugin.TestExplorer.Execution;

/// <summary>
/// The execution state of a test explorer node: queued for a run or a debug, the result of the
/// current run, or the result kept from an earlier run.
/// </summary>
public enum TestExplorerExecutionState
{
    None,
    QueuedRun,
    QueuedDebug,
    Successful,
    PreviouslySuccessful,
    Failed,
    PreviouslyFailed
}

public static class TestExplorerExecutionStateExtensions
{
    /// <summary>Passed in the current run or in an earlier one.</summary>
    public static bool HasPassed(this TestExplorerExecutionState state)
        => state is TestExplorerExecutionState.Successful or TestExplorerExecutionState.PreviouslySuccessful;

    /// <summary>Failed in the current run or in an earlier one.</summary>
    public static bool HasFailed(this TestExplorerExecutionState state)
        => state is TestExplorerExecutionState.Failed or TestExplorerExecutionState.PreviouslyFailed;
}
