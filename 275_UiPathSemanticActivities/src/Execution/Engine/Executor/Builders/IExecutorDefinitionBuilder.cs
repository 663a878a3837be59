namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;

/// <summary>
/// Defines a builder for creating an execution state machine.
/// </summary>
internal interface IExecutorDefinitionBuilder
{
    /// <summary>
    /// Adds or resumes a state in the state machine being defined in the current builder.
    /// </summary>
    /// <param name="name">The name of the state.</param>
    /// <returns>Returns an <see cref="IStateDefinitionBuilder"/> to define or update the state.</returns>
    IStateDefinitionBuilder State(string name);
}
