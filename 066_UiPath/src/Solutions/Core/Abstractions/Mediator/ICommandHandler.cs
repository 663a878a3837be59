namespace UiPath.Solutions.Core.Abstractions.Mediator;

/// <summary>
/// Handles a command that returns no result. TCommand is contravariant.
/// </summary>
public interface ICommandHandler<in TCommand>
    where TCommand : ICommand
{
    Task HandleAsync(TCommand command, CancellationToken cancellationToken = default);
}
