namespace UiPath.Solutions.Core.Abstractions.Mediator;

/// <summary>
/// Handles a command that returns no result. TCommand is contravariant.
/// </summary>
public interface ICommandHandler<in TCommand>
    where TCommand : ICommand
{
    Task HandleAsync(TCommand command, CancellationToken cancellationToken = default);
}

/// <summary>
/// Handles a command that returns a TResult, which ICommand binds to the command type.
/// </summary>
public interface ICommandHandler<in TCommand, TResult>
    where TCommand : ICommand<TResult>
{
    Task<TResult> HandleAsync(TCommand command, CancellationToken cancellationToken = default);
}
