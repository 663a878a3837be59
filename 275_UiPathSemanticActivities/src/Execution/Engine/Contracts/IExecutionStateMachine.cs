using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

/// <summary>
/// Represents the state machine responsible for executing a specific schema matching.
/// </summary>
internal interface IExecutionStateMachine
{
    /// <summary>
    /// Executes the states starting from the provided state using the specified context.
    /// </summary>
    /// <param name="startState">The name of the starting state.</param>
    /// <param name="context">The execution context.</param>
    /// <param name="options">The execution options.</param>
    /// <param name="token">The cancellation token.</param>
    /// <returns>Returns the final execution result.</returns>
    Task<ExecutionResult> ExecuteAsync(string startState, IExecutionContext context, IExecutionOptions options, CancellationToken token);
}
