namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

/// <summary>
/// Represents possible execution results.
/// </summary>
internal enum ExitExecutionResult
{
    /// <summary>
    /// Represents a successful execution.
    /// </summary>
    Success,

    /// <summary>
    /// Represents an unsuccessful execution.
    /// </summary>
    Failure
}
