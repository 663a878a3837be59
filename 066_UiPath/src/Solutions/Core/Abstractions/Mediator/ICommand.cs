namespace UiPath.Solutions.Core.Abstractions.Mediator;

/// <summary>
/// A command that returns no result; its handler is an ICommandHandler of the command alone.
/// </summary>
public interface ICommand
{
}

/// <summary>
/// A command whose handler returns a TResult.
/// </summary>
public interface ICommand<TResult>
{
}
