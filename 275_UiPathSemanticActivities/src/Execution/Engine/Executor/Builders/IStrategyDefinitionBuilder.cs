using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;

namespace UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;

/// <summary>
/// Defines a builder for creating a <see cref="IStrategy"/> in an execution state machine.
/// </summary>
internal interface IStrategyDefinitionBuilder
{
    /// <summary>
    /// Adds a <see cref="ITransition"/> method to execute.
    /// </summary>
    /// <param name="transition">The transition to add.</param>
    /// <returns>Returns an <see cref="ITransitionDefinitionBuilder"/> to update the strategy.</returns>
    ITransitionDefinitionBuilder On(Func<IExecutionContext, bool> transition);

    /// <summary>
    /// Adds a <see cref="ITransition"/> method to execute.
    /// </summary>
    /// <param name="transition">The transition to add.</param>
    /// <returns>Returns an <see cref="ITransitionDefinitionBuilder"/> to update the strategy.</returns>
    ITransitionDefinitionBuilder On(Func<IExecutionContext, CancellationToken, Task<bool>> transition);

    /// <summary>
    /// Adds a <see cref="ITransition"/> instance to execute.
    /// </summary>
    /// <typeparam name="T">The type of the instance to execute.</typeparam>
    /// <returns>Returns an <see cref="ITransitionDefinitionBuilder"/> to update the strategy.</returns>
    ITransitionDefinitionBuilder On<T>() where T : ITransition;

    /// <summary>
    /// Adds a <see cref="ITransition"/> instance to execute.
    /// </summary>
    /// <param name="transition">The transition.</param>
    /// <returns>Returns an <see cref="ITransitionDefinitionBuilder"/> to update the strategy.</returns>
    ITransitionDefinitionBuilder On(ITransition transition);

    /// <summary>
    /// Indicates that the current strategy ends execution.
    /// </summary>
    /// <param name="result">The execution result.</param>
    /// <returns>Returns an <see cref="IStateDefinitionBuilder"/> to update the state.</returns>
    IStateDefinitionBuilder EndStrategy(ExitExecutionResult? result = null);
}
