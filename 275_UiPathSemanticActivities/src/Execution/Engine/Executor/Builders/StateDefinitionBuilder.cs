/*
 * Fills one state through a fluent chain. Execute appends a strategy and returns a strategy
 * builder. GoTo and Exit append a do-nothing strategy whose single transition jumps to a named
 * state, then return to the root builder so the next state can be declared. Strategies are added
 * to the state in call order.
 */
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;

internal class StateDefinitionBuilder : IStateDefinitionBuilder
{
    private readonly ExecutorDefinitionBuilder _executorDefinitionBuilder;

    public StateDefinitionBuilder(ExecutorDefinitionBuilder executorDefinitionBuilder, StateDefinition stateDefinition)
    {
        _executorDefinitionBuilder = executorDefinitionBuilder;
        StateDefinition = stateDefinition;
    }

    public StateDefinition StateDefinition { get; set; }

    public IExecutorDefinitionBuilder GoTo(string state)
    {
        StateDefinition.AddStrategy(new EndStrategyDefinition(state));
        return _executorDefinitionBuilder;
    }

    public IExecutorDefinitionBuilder Exit(ExitExecutionResult result)
    {
        // Any result other than Success maps to the built-in failed state, so Exit needs no
        // user-declared end states.
        return GoTo(result == ExitExecutionResult.Success
            ? SuccessStateDefinition.StateName
            : FailedStateDefinition.StateName);
    }

    public IStrategyDefinitionBuilder Execute<T>() where T : IStrategy
    {
        var strategyDefinition = new TypedStrategyDefinition<T>();
        StateDefinition.AddStrategy(strategyDefinition);
        return new StrategyDefinitionBuilder(this, strategyDefinition);
    }

    public IStrategyDefinitionBuilder Execute(IStrategy strategy)
    {
        var strategyDefinition = new InstanceStrategyDefinition(strategy);
        StateDefinition.AddStrategy(strategyDefinition);
        return new StrategyDefinitionBuilder(this, strategyDefinition);
    }
}
