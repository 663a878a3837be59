/*
 * Fluent step for one strategy that is already added to its state. The On overloads take a
 * predicate, an async predicate, a transition type or an instance, and return a transition
 * builder. That builder records the transition only when its GoTo or Exit is called. EndStrategy
 * closes the strategy and returns to the state builder.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;

internal class StrategyDefinitionBuilder : IStrategyDefinitionBuilder
{
    private readonly StateDefinitionBuilder _stateDefinitionBuilder;

    public StrategyDefinitionBuilder(StateDefinitionBuilder stateDefinitionBuilder,
        StrategyDefinition strategyDefinition)
    {
        StrategyDefinition = strategyDefinition;
        _stateDefinitionBuilder = stateDefinitionBuilder;
    }

    public StrategyDefinition StrategyDefinition { get; }

    public ITransitionDefinitionBuilder On(Func<IExecutionContext, bool> transition)
    {
        return new TransitionDefinitionBuilder(this, transition);
    }

    public ITransitionDefinitionBuilder On(Func<IExecutionContext, CancellationToken, Task<bool>> transition)
    {
        return new TransitionDefinitionBuilder(this, transition);
    }
    
    public ITransitionDefinitionBuilder On<T>() where T : ITransition
    {
        return new TransitionDefinitionBuilder(this, typeof(T));
    }
    
    public ITransitionDefinitionBuilder On(ITransition transition)
    {
        return new TransitionDefinitionBuilder(this, transition);
    }

    public IStateDefinitionBuilder EndStrategy(ExitExecutionResult? result = null)
    {
        // With a result, an always-true transition to the success or failed state is appended
        // after any transitions declared earlier; without one, nothing is added.
        if (result.HasValue)
        {
            var transition = new TransitionDefinitionBuilder(this, TrueTransition);
            transition.Exit(result.Value);
        }
        return _stateDefinitionBuilder;
    }

    private static Task<bool> TrueTransition(IExecutionContext context, CancellationToken token)
    {
        return Task.FromResult(true);
    }
}
