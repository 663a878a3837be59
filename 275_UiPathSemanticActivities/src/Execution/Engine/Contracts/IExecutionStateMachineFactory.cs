using System;
using UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;

namespace UiPath.Semantic.Activities.Execution.Engine.Contracts;

/// <summary>
/// The interface defining the logic for creating execution state machine.
/// </summary>
internal interface IExecutionStateMachineFactory
{
    /// <summary>
    /// Creates a new instance of the state machine with the states, strategies and transitions defined using the <c>builder</c>.
    /// </summary>
    /// <param name="builder">The builder where the state machine structure is defined.</param>
    IExecutionStateMachine CreateExecutor(Action<IExecutorDefinitionBuilder> builder);
}
