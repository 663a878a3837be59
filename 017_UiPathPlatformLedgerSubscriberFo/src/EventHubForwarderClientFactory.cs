/*
 * Hands out one forwarder client per name. The client is built from the named EventHubOptions on
 * the first request and the cached one is returned afterwards. Clients are never removed, so later
 * option changes do not reach a client that was already built.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

public class EventHubForwarderClientFactory : IEventHubForwarderClientFactory
{
    
    private readonly IOptionsMonitor<EventHubOptions> _eventHubOptions;
    
    private readonly ILoggerFactory _loggerFactory;
    private readonly ConcurrentDictionary<string, IEventHubForwarderClient> _clients;

    public EventHubForwarderClientFactory(IOptionsMonitor<EventHubOptions> eventHubOptions,
                                          ILoggerFactory loggerFactory)
    {
        
        _eventHubOptions = eventHubOptions;
        _loggerFactory = loggerFactory;
        _clients = new ConcurrentDictionary<string, IEventHubForwarderClient>();
    }

    public IEventHubForwarderClient? Create(string clientName)
    {
        if (clientName is null)
        {
            throw new ArgumentNullException(nameof(clientName));
        }
        
        if (_clients.TryGetValue(clientName, out var client))
        {
            return client;
        }

        var newClient = new EventHubForwarderClient(_eventHubOptions.Get(clientName),
                                                    _loggerFactory.CreateLogger<EventHubForwarderClient>());

        // If two threads build a client for the same name at once, only the first one stored is
        // kept, and the thread that lost returns that stored client instead of its own.
        return _clients.TryAdd(clientName, newClient) ? newClient : _clients[clientName];
    }
}
