/*
 * Root of the fluent builder: each State call registers a new named state on the shared
 * ExecutionDefinition and returns a builder scoped to that state.
 */
using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;

internal class ExecutorDefinitionBuilder : IExecutorDefinitionBuilder
{
    public ExecutionDefinition ExecutionDefinition { get; } = new ExecutionDefinition();

    public IStateDefinitionBuilder State(string name)
    {
        var stateDefinition = new StateDefinition(name);
        ExecutionDefinition.AddState(stateDefinition);
        return new StateDefinitionBuilder(this, stateDefinition);
    }
}
