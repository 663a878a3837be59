/*
 * Runs the registered message consumer services only while EnableMessaging is set, and reacts to
 * live configuration changes. StartAsync records the current flag, subscribes to changes, and
 * starts every consumer if messaging is on. OnChange compares each new value with the stored
 * _isEnabled and starts or stops the consumers when it flips. StopAsync stops the consumers and
 * ends the subscription.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Messaging.Abstractions;

namespace UiPath.TestManagementHub.WebAPI;

public sealed class EventConsumerManagerHostedService : IHostedService
{
    private readonly IOptionsMonitor<BasicConfiguration> _basicConfiguration;
    private readonly ILogger<EventConsumerManagerHostedService> _logger;
    private readonly List<IConsumerService> services;
    private bool _isEnabled;
    private IDisposable? _configListener;

    public EventConsumerManagerHostedService(IOptionsMonitor<BasicConfiguration> basicConfiguration,
        IEnumerable<IConsumerService> consumerServices,
        ILogger<EventConsumerManagerHostedService> logger)
    {
        _basicConfiguration = basicConfiguration;
        _logger = logger;
        services = consumerServices.ToList();
    }

    private void OnChange(BasicConfiguration basicConfiguration)
    {
        var previousValue = _isEnabled;
        _isEnabled = basicConfiguration.EnableMessaging;

        // This is logged on every notification, even when the value is unchanged, for example
        // "from True to True".
        _logger.LogInformation($"Detected EnableMessaging settings change from {previousValue} to {_isEnabled}");

        if (!previousValue && _isEnabled)
        {

            StartConsumersAsync();
        }

        if (previousValue && !_isEnabled)
        {
            StopConsumersAsync();
        }
    }

    /// <summary>
    /// Consumers start in list order. An exception from one is logged, leaves the rest unstarted,
    /// and never reaches the caller.
    /// </summary>
    private async Task StartConsumersAsync(CancellationToken ct = default)
    {
        try
        {
            _logger.LogInformation("Starting consumers");
            foreach (var consumerService in services)
            {
                await consumerService.StartAsync(ct);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error while starting consumers");
        }
    }

    /// <summary>
    /// Stops run in the same order as starts and also end at the first error.
    /// </summary>
    private async Task StopConsumersAsync(CancellationToken ct = default)
    {
        try
        {
            _logger.LogInformation("Stopping consumers");
            foreach (var consumerService in services)
            {
                await consumerService.StopAsync(ct);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error while stopping consumers");
        }
    }

    public async Task StartAsync(CancellationToken ct)
    {
        _isEnabled = _basicConfiguration.CurrentValue.EnableMessaging;
        _configListener = _basicConfiguration.OnChange(OnChange);

        if (_isEnabled)
            await StartConsumersAsync(ct);
    }

    /// <summary>
    /// Consumers are stopped regardless of the flag, and only then is the change listener released,
    /// so later configuration changes no longer start or stop them.
    /// </summary>
    public async Task StopAsync(CancellationToken cancellationToken)
    {
        await StopConsumersAsync(cancellationToken);
        _configListener?.Dispose();
        _configListener = null;
    }
}
