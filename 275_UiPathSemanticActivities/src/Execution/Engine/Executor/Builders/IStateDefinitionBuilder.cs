using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;

/// <summary>
/// Defines a builder for creating a state in an execution state machine.
/// </summary>
internal interface IStateDefinitionBuilder
{
    /// <summary>
    /// Adds a <see cref="IStrategy"/> instance to execute when transitioning to the new state.
    /// </summary>
    /// <param name="strategy">The strategy instance to execute.</param>
    /// <returns>Returns an <see cref="IStrategyDefinitionBuilder"/> to update the state being defined.</returns>
    IStrategyDefinitionBuilder Execute(IStrategy strategy);

    /// <summary>
    /// Adds a <see cref="IStrategy"/> instance to execute when transitioning to the new state.
    /// </summary>
    /// <typeparam name="T">The type of the strategy instance to execute.</typeparam>
    /// <returns>Returns an <see cref="IStrategyDefinitionBuilder"/> to update the state being defined.</returns>
    IStrategyDefinitionBuilder Execute<T>() where T : IStrategy;

    /// <summary>
    /// Indicates that a transition should take place to the state with <paramref name="state"/> name.
    /// </summary>
    /// <param name="state">Name of the state to transition into.</param>
    /// <returns>Returns an <see cref="IExecutorDefinitionBuilder"/> to update the state machine</returns>
    IExecutorDefinitionBuilder GoTo(string state);

    /// <summary>
    /// Indicates that a transition should take place to the exit state with <paramref name="result"/>.
    /// </summary>
    /// <param name="result">The execution result.</param>
    /// <returns>Returns an <see cref="IExecutorDefinitionBuilder"/> to update the state machine</returns>
    IExecutorDefinitionBuilder Exit(ExitExecutionResult result);
}
