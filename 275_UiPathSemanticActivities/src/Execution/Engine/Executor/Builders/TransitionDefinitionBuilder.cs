/*
 * Builds one transition of a strategy, wrapping the predicate, async predicate, type or instance
 * into a TransitionDefinition at construction. The definition stays detached until GoTo sets its
 * destination and appends it to the owning strategy. An On call without a following GoTo or Exit
 * therefore has no effect.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;

internal class TransitionDefinitionBuilder : ITransitionDefinitionBuilder
{
    private readonly StrategyDefinitionBuilder _strategyBuilder;
    private readonly TransitionDefinition _transitionDefinition;

    private TransitionDefinitionBuilder(StrategyDefinitionBuilder strategyBuilder)
    {
        _strategyBuilder = strategyBuilder;
    }

    public TransitionDefinitionBuilder(StrategyDefinitionBuilder strategyBuilder, ITransition transition) : this(
        strategyBuilder)
    {
        _transitionDefinition = new TransitionInstanceDefinition(transition);
    }

    public TransitionDefinitionBuilder(StrategyDefinitionBuilder strategyBuilder, Type transitionType) : this(
        strategyBuilder)
    {
        _transitionDefinition = new TransitionTypeDefinition(transitionType);
    }

    public TransitionDefinitionBuilder(StrategyDefinitionBuilder strategyBuilder,
        Func<IExecutionContext, CancellationToken, Task<bool>> callback) : this(strategyBuilder)
    {
        _transitionDefinition = new TransitionCallbackDefinition(callback);
    }
    
    public TransitionDefinitionBuilder(StrategyDefinitionBuilder strategyBuilder,
        Func<IExecutionContext, bool> callback) : this(strategyBuilder)
    {
        // Adapts the synchronous predicate to the async shape; the cancellation token is ignored.
        _transitionDefinition =
            new TransitionCallbackDefinition((ctx,_) => Task.FromResult(callback.Invoke(ctx)));
    }

    public IStrategyDefinitionBuilder GoTo(string state)
    {
        // Only the name is stored and it is not checked here, so it may refer to a state declared
        // later in the builder chain.
        _transitionDefinition.DestinationState = state;
        _strategyBuilder.StrategyDefinition.AddTransition(_transitionDefinition);
        return _strategyBuilder;
    }

    public IStrategyDefinitionBuilder Exit(ExitExecutionResult result)
    {
        return GoTo(result == ExitExecutionResult.Success
            ? SuccessStateDefinition.StateName
            : FailedStateDefinition.StateName);
    }
}
