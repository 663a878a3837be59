/*
 * Subscriber for messages of T that also names its domain.
 */
namespace UiPath.TestManagementHub.Common.Messaging;


public interface IDomainSubscriber<in T> : ISubscriber<T>
    where T : IMessage
{
    public string Domain { get; }
}
