using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;

/// <summary>
/// Defines a builder for creating an <see cref="Engine.Contracts.ITransition"/> in an execution state machine.
/// </summary>
internal interface ITransitionDefinitionBuilder
{
    /// <summary>
    /// Indicates that a transition should occur to the state with <paramref name="state"/> name.
    /// </summary>
    /// <param name="state">Name of the state to transition into.</param>
    /// <returns>Returns an <see cref="IStrategyDefinitionBuilder"/> to update the strategy.</returns>
    IStrategyDefinitionBuilder GoTo(string state);

    /// <summary>
    /// Indicates that a transition should take place to the exit state with <paramref name="result"/>.
    /// </summary>
    /// <param name="result">The execution result.</param>
    /// <returns>Returns an <see cref="IStateDefinitionBuilder"/> to update the state.</returns>
    IStrategyDefinitionBuilder Exit(ExitExecutionResult result);
}
