using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.SimpleServiceBus;

/// <summary>
/// The callers' form of Send and Publish: the message's own type selects the subscriber set.
/// </summary>
public static class SimpleServiceBusExtensions
{
    public static Task Send<T>(this ISimpleServiceBus simpleServiceBus, T message) where T : ICommand
        => simpleServiceBus.Send<T>(message);

    public static Task Publish<T>(this ISimpleServiceBus simpleServiceBus, T message) where T : IEvent
        => simpleServiceBus.Publish<T>(message);
}
