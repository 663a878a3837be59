/*
 * Pairs a state with the strategy being run in it, plus two settable flags that record whether
 * that strategy and its transition succeeded.
 */
using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor;

internal class ExecutionStep
{
    public ExecutionStep(StateDefinition stateDefinition, StrategyDefinition strategyDefinition)
    {
        StateDefinition = stateDefinition;
        StrategyDefinition = strategyDefinition;
    }

    public StateDefinition StateDefinition { get; }
    public StrategyDefinition StrategyDefinition { get; }
    public bool StrategySuccessful { get; set; }
    public bool TransitionSuccessful { get; set; }
}
