using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

/// <summary>
/// Defines an interface for an execution strategy. 
/// </summary>
internal interface IStrategy
{
    /// <summary>
    /// Executes a strategy using the given <paramref name="context"/> and <paramref name="token"/>.
    /// </summary>
    /// <param name="context">The execution context.</param>
    /// <param name="token">The cancellation token to use for observing cancellation requests.</param>
    /// <returns>True if the strategy executed successfully, false otherwise.</returns>
    Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token);
}
