namespace UiPath.TestManagementHub.Common.Messaging;

using System.Threading.Tasks;

/// <summary>
/// Handles a command of type <typeparamref name="T"/>; the bus delivers each command to one handler.
/// </summary>
public interface ICommandHandler<T> : ISubscriber<T> where T : ICommand
{
    Task Handle(T message);
}
