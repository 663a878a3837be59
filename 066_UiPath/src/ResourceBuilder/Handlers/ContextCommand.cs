/*
 * Abstract base for mediator commands that carry one fixed solution context.
 */
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers;

public abstract class ContextCommand(ISolutionContext solutionContext) : ICommand
{
    public ISolutionContext Context { get; } = solutionContext;
}
