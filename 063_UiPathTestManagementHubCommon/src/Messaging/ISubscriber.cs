namespace UiPath.TestManagementHub.Common.Messaging;

using System.Threading.Tasks;

public interface ISubscriber<in T> : ISubscriber where T : IMessage
{
    /// <summary>
    /// An override of the subscriber contract used for specific message handlers. This also means that multiple message handlers can be declared in one class.
    /// </summary>
    Task Handle(T message);
}
