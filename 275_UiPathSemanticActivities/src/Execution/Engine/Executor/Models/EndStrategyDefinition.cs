/*
 * Synthetic strategy used by GoTo and Exit. It wraps a strategy that always succeeds and a single
 * always-true transition to the given state, so reaching it moves execution straight on.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal class EndStrategyDefinition : StrategyDefinition
{
    public EndStrategyDefinition(string toState)
    {
        Strategy = new InstanceWrapper<IStrategy>(EmptyStrategy.Instance);
        AddTransition(new TransitionInstanceDefinition(EmptyTransition.Instance)
        {
            DestinationState = toState
        });
    }

    private class EmptyTransition : ITransition
    {
        /// <summary>
        /// Expression-bodied, so each read returns a new instance, unlike the shared
        /// EmptyStrategy.Instance.
        /// </summary>
        public static ITransition Instance => new EmptyTransition();

        public Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            return Task.FromResult(true);
        }
    }

    public class EmptyStrategy : IStrategy
    {
        public static readonly IStrategy Instance = new EmptyStrategy();

        public Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            return Task.FromResult(true);
        }
    }
}
