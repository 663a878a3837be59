/*
 * Starts and stops a set of background task services according to the EnableBackgroundTasks flag,
 * both at host start and whenever the monitored configuration changes. StartAsync reads the
 * current flag and subscribes to changes. If the flag is on, it runs the initializers and then the
 * task services. OnChange starts or stops them only when the flag actually flips, and _isEnabled
 * holds the last flag seen by either path. StopAsync stops the task services and drops the
 * configuration subscription.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;


namespace UiPath.TestManagementHub.WebAPI;

public sealed class BackgroundTasksManagerHostedService : IHostedService
{
    private readonly IOptionsMonitor<BasicConfiguration> _basicConfiguration;
    private readonly ILogger<BackgroundTasksManagerHostedService> _logger;
    private readonly List<IBackgroundTaskService> backgroundTasks;
    private readonly List<IBackgroundTaskInitializer> _backgroundTaskInitializers;
    private bool _isEnabled;
    private IDisposable? _configListener;

    public BackgroundTasksManagerHostedService(IOptionsMonitor<BasicConfiguration> basicConfiguration,
        IEnumerable<IBackgroundTaskService> taskServices, IEnumerable<IBackgroundTaskInitializer> tasksInitializers,
        ILogger<BackgroundTasksManagerHostedService> logger)
    {
        _basicConfiguration = basicConfiguration;
        _logger = logger;
        _backgroundTaskInitializers = tasksInitializers.ToList();
        backgroundTasks = taskServices.ToList();
    }

    /// <summary>
    /// Only a false-to-true or true-to-false transition acts, so a reload that leaves the flag
    /// unchanged does nothing. The start or stop task is not awaited, so this method returns while
    /// that work continues.
    /// </summary>
    private void OnChange(BasicConfiguration basicConfiguration)
    {
        var previousValue = _isEnabled;
        _isEnabled = basicConfiguration.EnableBackgroundTasks;
        if (!previousValue && _isEnabled)
        {
            StartTasks();
        }

        if (previousValue && !_isEnabled)
        {
            StopTasks();
        }
    }

    /// <summary>
    /// Every initializer completes before any service starts. The first exception ends the sequence
    /// and is logged rather than thrown, so later initializers or services are left unstarted.
    /// </summary>
    private async Task StartTasks(
        CancellationToken ct = default)
    {
        try
        {
            foreach (var initializer in _backgroundTaskInitializers)
            {
                await initializer.InitializeAsync(ct);
            }
            
            foreach (var backgroundTaskService in backgroundTasks)
            {
                await backgroundTaskService.StartAsync(ct);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error while starting background tasks");
        }
    }

    private async Task StopTasks(
        CancellationToken ct = default)
    {
        try
        {
            foreach (var backgroundTaskService in backgroundTasks)
            {
                await backgroundTaskService.StopAsync(ct);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error while stopping background tasks");
        }
    }

    public async Task StartAsync(CancellationToken ct)
    {
        // The flag is read before subscribing, so the first change notification is compared
        // against the value used at startup.
        _isEnabled = _basicConfiguration.CurrentValue.EnableBackgroundTasks;
        _configListener = _basicConfiguration.OnChange(OnChange);

        if (_isEnabled)
            await StartTasks(ct);
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Services are stopped even when the flag is off, and before the listener is disposed;
        // after that, configuration changes no longer affect them.
        await StopTasks(cancellationToken);
        _configListener?.Dispose();
        _configListener = null;
    }
}
