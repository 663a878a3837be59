/*
 * Base for message consumers that, when a subclass reports IsEnabled, builds a listener from the
 * connection string and consumer id and passes the subclass's ProcessMessage as its message
 * callback. StartAsync creates and starts that listener. StopAsync stops it only if one was
 * created, so stopping a disabled or never-started consumer only logs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.Messaging.Abstractions;

public abstract class ConsumerService : IConsumerService
{
    private readonly ILogger<IConsumerService> _logger;
    private readonly string _connectionString;
    private readonly string _consumerId;
    /// <summary>
    /// Stays null until StartAsync runs with IsEnabled true; StopAsync relies on that null check to
    /// skip consumers that never started.
    /// </summary>
    private IListener _listener;

    protected ConsumerService(ILogger<IConsumerService> logger, string connectionString, string consumerId, IListenerFactory listenerFactory)
    {
        _logger = logger;
        _connectionString = connectionString;
        _consumerId = consumerId;
        ListenerFactory = listenerFactory;
    }

    protected IListenerFactory ListenerFactory { get; }

    protected abstract bool IsEnabled { get; }
    protected abstract Task ProcessMessage(EventWrapper eventWrapper, CancellationToken token);

    public async Task StartAsync(CancellationToken token)
    {
        // The abstract IsEnabled getter is read here and again in the if below, so the logged
        // value and the branch taken come from two separate reads.
        _logger.LogInformation($"StartAsync {GetType().Name} with IsEnabled {IsEnabled}");

        if (IsEnabled)
        {
            // Each call assigns a new listener to the field, replacing any listener that a
            // previous StartAsync call stored.
            _listener = ListenerFactory.CreateListener(_connectionString, _consumerId, ProcessMessage);
            await _listener.StartConsumingAsync(token);
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("StopAsync " + GetType().Name);
        if (_listener != null)
        {
            await _listener.StopConsumingAsync(cancellationToken);
        }
    }
}
