using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

/// <summary>
/// Defines an interface for a transition used in executor state machine.
/// </summary>
internal interface ITransition
{
    /// <summary>
    /// Evaluates if the transition should fire using the given <paramref name="context"/> and <paramref name="token"/>.
    /// </summary>
    /// <param name="context">The execution context.</param>
    /// <param name="token">The cancellation token to use for observing cancellation requests.</param>
    /// <returns>True if the transition should take place, false otherwise.</returns>
    Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token);
}
