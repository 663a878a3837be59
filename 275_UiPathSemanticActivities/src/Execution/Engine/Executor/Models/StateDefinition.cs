using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

/// <summary>
/// A named state with its strategies kept in the order they are tried.
/// </summary>
internal class StateDefinition
{
    public List<StrategyDefinition> Strategies { get; } = new List<StrategyDefinition>();

    public StateDefinition(string state)
    {
        State = state;
    }

    public string State { get; }

    public void AddStrategy(StrategyDefinition strategyDefinition)
    {
        Strategies.Add(strategyDefinition);
    }

    public bool IsSameStateName(StateDefinition stateDefinition)
    {
        return string.Equals(State, stateDefinition.State, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Reverse order as first index is the last strategy. The result must
    /// end with the first strategy in trace <br/>
    /// Example: <c>A B C</c> -> <c>C B A</c> (so A will be the first)
    /// </summary>
    public void OrderStrategiesFromTrace(IReadOnlyList<string> contextOptimizedTrace)
    {
        // Intersect keeps the order of Strategies, not the trace, and drops duplicate and null
        // ids. With strategies X A B and trace B A, the result is A B X.
        Strategies
            .Select(strategy => strategy.GetId())
            .Intersect(contextOptimizedTrace)
            .Select(strategyId => Strategies.FirstOrDefault(s => s.HasId(strategyId)))
            .Reverse()
            .ForEach(strategy =>
            {
                // Moving each match to the front in reverse order leaves the matched strategies
                // first and the rest after them in their earlier order.
                Strategies.Remove(strategy);
                Strategies.Insert(0, strategy);
            });
    }
}
