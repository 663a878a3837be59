/*
 * Holds every state of a machine in insertion order, starting with the built-in success and failed
 * states.
 */
namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

internal class ExecutionDefinition
{
    private readonly List<StateDefinition> _states = new List<StateDefinition>();

    public ExecutionDefinition()
    {
        AddState(new SuccessStateDefinition());
        AddState(new FailedStateDefinition());
    }

    public void AddState(StateDefinition stateDefinition)
    {
        _states.Add(stateDefinition);
    }

    public StateDefinition? GetState(string state)
    {
        // Case-insensitive, and the first match wins, so a user state with the same name as a
        // built-in one is shadowed by it.
        return _states.FirstOrDefault(sd => string.Equals(sd.State, state, StringComparison.InvariantCultureIgnoreCase));
    }

    public void OrderFromTrace(IReadOnlyList<string> contextOptimizedTrace)
    {
        if (contextOptimizedTrace is null)
        {
            return;
        }
        // Each state moves the strategies whose ids appear in the trace to the front of its list.
        _states.ForEach(state =>
        {
            state.OrderStrategiesFromTrace(contextOptimizedTrace);
        });
    }
}
