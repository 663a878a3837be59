using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared;
using UiPath.Studio.App.PackageExplorer;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.PackageExplorer.Core.Services;

/// <summary>
/// Monitors configured NuGet feeds and computes search capabilities.
/// </summary>
public sealed class FeedSearchCapabilityService : IFeedSearchCapabilityService
{
    private readonly IFeedService _feedService;
    private readonly bool _isLocalPaginationEnabled;
    private readonly ConcurrentDictionary<string, FeedSearchCapabilities> _cache = new();
    private readonly object _detectionLock = new();
    private Task _currentDetectionTask = Task.CompletedTask;

    /// <summary>
    /// Occurs when capabilities are detected or changed.
    /// </summary>
    public event EventHandler CapabilitiesChanged;

    public FeedSearchCapabilityService(IFeedService feedService, IProfile profile)
    {
        _feedService = feedService;

        // The flag is read once; when it is off, no subscription is made and every lookup returns
        // defaults.
        _isLocalPaginationEnabled = profile.GetFlag("EnableLocalPagination");
        if (_isLocalPaginationEnabled)
        {
            _feedService.FeedsUpdated += OnFeedsUpdated;
        }
    }

    /// <summary>
    /// Gets the cached search capabilities for the specified feed synchronously.
    /// </summary>
    /// <param name="feed">The feed for which to retrieve capabilities.</param>
    /// <param name="capabilities">When this method returns, contains the cached capabilities if the feed was found; otherwise, default capabilities.</param>
    /// <returns><c>true</c> if the capabilities were found in the cache or local pagination is disabled; otherwise, <c>false</c>.</returns>
    public bool TryGetCapabilities(IFeed feed, out FeedSearchCapabilities capabilities)
    {
        if (!_isLocalPaginationEnabled)
        {
            capabilities = FeedSearchCapabilities.Default;
            return true;
        }

        // Keyed by the formatted source, so sources that format alike share one entry; a null feed
        // falls through to defaults.
        if (feed != null && _cache.TryGetValue(FeedHelper.FormatSource(feed.Source), out var cachedCapabilities))
        {
            capabilities = cachedCapabilities;
            return true;
        }

        capabilities = FeedSearchCapabilities.Default;
        return false;
    }

    /// <summary>
    /// Gets the search capabilities for the specified feed asynchronously.
    /// </summary>
    /// <param name="feed">The feed for which to retrieve capabilities.</param>
    /// <param name="ct">A cancellation token.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the feed search capabilities.</returns>
    public async Task<FeedSearchCapabilities> GetCapabilitiesAsync(IFeed feed, CancellationToken ct = default)
    {
        // Waits for the detection in progress at call time before reading the cache; a feed still
        // missing afterwards gets default capabilities.
        await WaitForDetectionAsync();

        ct.ThrowIfCancellationRequested();

        if (TryGetCapabilities(feed, out var capabilities))
        {
            return capabilities;
        }

        return FeedSearchCapabilities.Default;
    }

    public Task WaitForDetectionAsync()
    {
        if (!_isLocalPaginationEnabled)
        {
            return Task.CompletedTask;
        }

        lock (_detectionLock)
        {
            return _currentDetectionTask;
        }
    }

    private void OnFeedsUpdated(object sender, EventArgs e)
    {
        StartDetection();
    }

    private void StartDetection()
    {
        lock (_detectionLock)
        {
            // Replaces the tracked task without awaiting the previous run, so waiters see only the
            // latest detection and runs may overlap.
            _currentDetectionTask = DetectAsync();
        }
    }

    private async Task DetectAsync()
    {
        // Only feeds without a cache entry are probed, so a feed's capabilities are worked out
        // once and not refreshed on later feed updates.
        var feeds = _feedService.GetAllEnabled()
            .Where(f => !_cache.ContainsKey(FeedHelper.FormatSource(f.Source)))
            .ToList();

        if (feeds.Count == 0)
        {
            // Nothing new to probe, so no change event is raised.
            return;
        }

        var anyChanged = false;

        await Task.WhenAll(feeds.Select(async feed =>
        {
            try
            {
                // Only http sources can be static; any other source, such as a local folder, is
                // cached as not static without a network check.
                var isStatic = feed.Source.StartsWith("http", StringComparison.OrdinalIgnoreCase);
                if (isStatic)
                {
                    isStatic = await FeedHelper.IsStaticFeedAsync(feed.Source, feed.Credential);
                }

                var capabilities = new FeedSearchCapabilities(isStatic);
                var formattedSource = FeedHelper.FormatSource(feed.Source);

                var hadPrevious = _cache.TryGetValue(formattedSource, out var previous);
                _cache[formattedSource] = capabilities;

                if (!hadPrevious || previous != capabilities)
                {
                    anyChanged = true;
                }
            }
            catch (Exception ex)
            {
                // A failing probe is traced and leaves that feed uncached, so the next feed update
                // retries it; the other feeds still finish.
                ex.Trace();
            }
        }));

        // Listeners are signalled once, after every probe in this run has finished, not per feed.
        if (anyChanged)
        {
            CapabilitiesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
