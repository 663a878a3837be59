/*
 * Ties a handler's subscriptions to its lifetime: they start in the constructor and stop on
 * Dispose, so a using block bounds them.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.SimpleServiceBus;

public abstract class BaseScopedMessageHandler : IDisposable
{
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly Guid _correlationId;

    protected ISimpleServiceBus SimpleServiceBus => _simpleServiceBus;
    protected Guid CorrelationId => _correlationId;

    public BaseScopedMessageHandler(ISimpleServiceBus simpleServiceBus, Guid correlationId)
    {
        _simpleServiceBus = simpleServiceBus;
        _correlationId = correlationId;

        // The override runs before the subclass constructor body, so it may use only the bus, the
        // correlation id and field initializers.
        StartSubscribing();
    }

    public abstract void StartSubscribing();

    public abstract void StopSubscribing();

    public void Dispose()
    {
        StopSubscribing();
    }
}
