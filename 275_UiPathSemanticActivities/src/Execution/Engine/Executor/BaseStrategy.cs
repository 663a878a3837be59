/*
 * Abstract strategy base; ExecuteAsync returns true on success, after which the state machine
 * tries the strategy's transitions.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor
{
    using UiPath.Semantic.Activities.Execution.Engine.Contracts;

    internal abstract class BaseStrategy : IStrategy
    {
        public abstract Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token);
    }
}
