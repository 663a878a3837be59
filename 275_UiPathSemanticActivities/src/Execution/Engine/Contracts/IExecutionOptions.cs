using System.Collections.Generic;

namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

/// <summary>
/// Represents the configuration that can be passed to the state machine.
/// </summary>
internal interface IExecutionOptions
{
    /// <summary>
    /// Gets or sets a list of state names that should be traced (for debugging purposes).
    /// </summary>
    IReadOnlyList<string> Trace { get; set; }
}
