/*
 * Runs a background refresh of the package cache from the available feeds, throttled by a check
 * interval measured in days. TriggerUpdate defers the run until the feed service is initialized;
 * each run then cancels the previous one, starts ExecuteUpdate on the thread pool and exposes it
 * through UpdateTask. ExecuteUpdate skips when the interval is 0 or the last check is too recent,
 * and otherwise stamps the check time before refreshing. Errors are traced instead of thrown, and
 * disposing cancels a run in progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Platform.Contracts.Updater;
using UiPath.Studio.Platform.Contracts.Updater.Interfaces;
using UiPath.Studio.Platform.Updater.Services.Interfaces;

namespace UiPath.Studio.Platform.Updater.Services;

/// <summary>
/// Used to download the platform packages and cache their version, to later show installed packages in add feed page
/// Ensures that the nuget cache is populated, when offline packages are not available, so the automatic download of
/// necessary packages from shell is not possible (eg: when installing a library from gallery with nuget references)
/// </summary>
public sealed class ShellPlatformUpdateService : IShellPlatformUpdateService
{
    private readonly IPackageCacheService _cacheService;
    private readonly IFeedService _feedsService;
    internal Task UpdateTask { get; private set; } = Task.CompletedTask;
    /// <summary>
    /// Belongs to the current run only; each trigger cancels it and replaces it with a new source.
    /// </summary>
    private CancellationTokenSource _cts;

    public ShellPlatformUpdateService(IPackageCacheService cacheService, IFeedService feedsService)
    {
        _cacheService = cacheService;
        _feedsService = feedsService;
    }

    public Func<int?> GetGovernedUpdateInterval { get; set; }

    private void HandledFeedsUpdated(object sender, EventArgs e)
    {
        // Unsubscribing before triggering makes this deferred subscription fire only once.
        _feedsService.FeedsUpdated -= HandledFeedsUpdated;
        TriggerUpdateInternal();
    }

    public void Cancel()
    {
        try
        {
            // Null before the first run; any exception from cancelling is traced, so triggering
            // and disposing do not throw from here.
            _cts?.Cancel();
        }
        catch (Exception ex)
        {
            ex.Trace("Cancel");
        }
    }

    public void TriggerUpdate()
    {
        // Before the feeds are initialized the run is deferred to the FeedsUpdated event instead
        // of starting now.
        if (!_feedsService.IsInitialized)
        {
            _feedsService.FeedsUpdated += HandledFeedsUpdated;
            return;
        }

        TriggerUpdateInternal();
    }

    private void TriggerUpdateInternal()
    {
        try
        {
            Cancel();
            _cts = new CancellationTokenSource();
            var token = _cts.Token;

            // UpdateTask lets callers await the run in progress; once the run finishes it is reset
            // to a completed task.
            UpdateTask = Task.Run(async () =>
            {
                await ExecuteUpdate(token);
                UpdateTask = Task.CompletedTask;
            });
        }
        catch (Exception ex)
        {
            ex.Trace("TriggerUpdate");
        }
    }

    private async Task ExecuteUpdate(CancellationToken token)
    {
        try
        {
            //tolerate null value
            var interval = GetGovernedUpdateInterval?.Invoke() ?? Constants.CheckIntervalDays;
            // An interval of 0 turns background checks off; a null delegate or null result falls
            // back to Constants.CheckIntervalDays.
            if (interval == 0)
            {
                return;
            }

            var now = DateTime.UtcNow;
            var time = _cacheService.GetLastCheckTime();
            // With no recorded check diff is null, and the lifted comparison null < checkInterval
            // is false, so the update runs. Example: interval 7, last check 3 days ago gives 3 < 7
            // and returns; 8 days ago proceeds.
            TimeSpan? diff = time is null ? null : now - (DateTime)time;
            var checkInterval = TimeSpan.FromDays(interval);
            if (diff < checkInterval)
            {
                return;
            }

            // Saved before refreshing, so a failed or cancelled refresh still counts as a check
            // and waits a full interval before the next attempt.
            _cacheService.SaveCheckTime();

            await _cacheService.UpdateCacheFromAvailableFeeds(token);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            ex.Trace("ExecuteUpdate");
        }
    }

    public void Dispose()
    {
        Cancel();
    }
}
