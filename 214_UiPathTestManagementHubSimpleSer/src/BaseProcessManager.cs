/*
 * Does for command handlers what the event-handler base does for events. The constructor collects
 * T from every closed ICommandHandler<T> on the concrete subclass, and the start and stop methods
 * subscribe or unsubscribe this object on the bus once per collected type through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.SimpleServiceBus;

public abstract class BaseProcessManager : ISubscriberRegistrar
{
    private static readonly MethodInfo _subscribeMethodInfo = typeof(ISimpleServiceBus).GetMethod("Subscribe", [typeof(object)]);
    private static readonly MethodInfo _unsubscribeMethodInfo = typeof(ISimpleServiceBus).GetMethod("Unsubscribe", [typeof(object)]);

    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly Type[] _commandTypes;

    protected BaseProcessManager(ISimpleServiceBus simpleServiceBus)
    {
        _simpleServiceBus = simpleServiceBus;

        _commandTypes = GetType().GetInterfaces()
       .Where(iType => iType.IsGenericType && iType.GetGenericTypeDefinition() == typeof(ICommandHandler<>))
       .Select(iType => iType.GetGenericArguments()[0])
       .ToArray();
    }

    public void StartSubscribing()
    {
        // Each iteration calls Subscribe<T>(this) with T set to the command type; an exception
        // inside the bus reaches the caller wrapped by Invoke and skips the remaining types.
        foreach (var eventType in _commandTypes)
        {
            var subscribeMethod = _subscribeMethodInfo.MakeGenericMethod(eventType);

            subscribeMethod.Invoke(_simpleServiceBus, new object[] { this });
        }
    }

    public void StopSubscribing()
    {
        foreach (var eventType in _commandTypes)
        {
            var unsubscribeMethod = _unsubscribeMethodInfo.MakeGenericMethod(eventType);

            unsubscribeMethod.Invoke(_simpleServiceBus, new object[] { this });
        }
    }
}
