/*
 * Hosted service that calls StartSubscribing on every injected registrar when the host starts and
 * StopSubscribing on each when it stops, both synchronously and in injection order.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using UiPath.TestManagementHub.Common.Messaging;
using System.Linq;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.SimpleServiceBus;

public sealed class HandlerRegistrationHostedService : IHostedService
{
    private readonly ISubscriberRegistrar[] _subscribers;

    public HandlerRegistrationHostedService(IEnumerable<ISubscriberRegistrar> subscribers)
    {
        // Materialised once, so start and stop walk the same registrars in the same order.
        _subscribers = subscribers.ToArray();
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        if (_subscribers is not null)
        {
            foreach (var subscriber in _subscribers)
            {
                // An exception here ends the loop, leaving later registrars unsubscribed, and
                // propagates to the host.
                subscriber.StartSubscribing();
            }
        }

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        if (_subscribers is not null)
        {
            foreach (var subscriber in _subscribers)
            {
                subscriber.StopSubscribing();
            }
        }

        return Task.CompletedTask;
    }
}
