using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.WebApiCommon.BackgroundServices;

/// <summary>
/// Represents a service that runs a callback at fixed intervals 
/// </summary>
public abstract class TimedExecutionService : BackgroundService
{
    private readonly TimeSpan _dueTime;
    private readonly TimeSpan _period;
    private readonly ILogger _logger;

    /// <param name="dueTime">The time to wait before starting the first execution after the service has started</param>
    /// <param name="period">The time to wait between two consecutive executions.</param>
    /// <param name="logger">Logger object used to log any potential exception thrown by the <see cref="OnExecuteCallbackAsync"/></param>
    protected TimedExecutionService(TimeSpan dueTime, TimeSpan period, ILogger logger)
    {
        _dueTime = dueTime;
        _period = period;
        _logger = logger;
    }

    /// <param name="period">The time to wait between two consecutive executions.</param>
    /// <param name="logger">Logger object used to log any potential exception thrown by the <see cref="OnExecuteCallbackAsync"/></param>
    protected TimedExecutionService(TimeSpan period, ILogger logger)
        :this(TimeSpan.Zero, period, logger)
    {
    }

    /// <summary>
    /// Method that is called during each iteration of the service.
    /// The next method is called with the appropriate delay
    /// </summary>
    protected abstract Task OnExecuteCallbackAsync(CancellationToken ct);

    /// <summary>
    /// A callback failure is logged and followed by one period of delay, so a failing callback
    /// keeps retrying at the normal interval instead of ending the service.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken ct)
    {
        // wait before the first execution
        if (_dueTime.TotalMilliseconds > 0)
        {
            try
            {
                await Task.Delay(_dueTime, ct);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }

        while (!ct.IsCancellationRequested)
        {
            try
            {
                await OnExecuteCallbackAsync(ct);

                // The period is counted from the end of one callback, so runs drift by the
                // callback's duration rather than keeping fixed start times.
                await Task.Delay(_period, ct);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                return;
            }
            catch (Exception ex)
            {
                if (!ct.IsCancellationRequested)
                {
                    _logger.LogError(ex, $"{GetType().Name}.{nameof(OnExecuteCallbackAsync)} has completed with failure");
                    // If shutdown happens during this delay, the cancellation escapes the catch
                    // block and ends ExecuteAsync with a cancelled task.
                    await Task.Delay(_period, ct);
                }
            }
        }
    }
}
