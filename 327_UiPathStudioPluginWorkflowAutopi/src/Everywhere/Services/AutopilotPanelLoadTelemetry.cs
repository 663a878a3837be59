/*
 * Reports one telemetry event per load of the Autopilot panel, following each attempt from the
 * navigation request through navigation start and navigation completion to a ready signal. The
 * calls are expected in the order OnNavigationRequested, OnNavigationStarting,
 * OnNavigationCompleted, OnReady. A successful completion arms a 60-second timer, and whichever
 * comes first, OnReady or the timer, completes the attempt. All attempt state lives in one
 * LoadAttempt guarded by _gate, and events are fired only after the lock is released. A new
 * request drops any unfinished attempt without reporting it.
 */
using UiPath.Studio.Analytics.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Everywhere.Services;

// One event per load attempt of the panel. Only a classified endpoint and page host are reported, never the full URL.
internal sealed class AutopilotPanelLoadTelemetry : IDisposable
{
    internal const string EventName = "AutopilotPanel.LoadCompleted";
    internal const string ResultProperty = "Result";
    internal const string FailureReasonProperty = "FailureReason";
    internal const string WebErrorStatusProperty = "WebErrorStatus";
    internal const string EndpointProperty = "Endpoint";
    internal const string PageHostProperty = "PageHost";
    internal const string DurationMsProperty = "DurationMs";

    internal static readonly TimeSpan ReadyTimeout = TimeSpan.FromSeconds(60);

    // Shared cloud hosts; any other host is reported as "Other".
    private static readonly HashSet<string> SharedCloudHosts = new(StringComparer.OrdinalIgnoreCase)
    {
        "cloud.vendor.example",
        "staging.vendor.example",
        "alpha.vendor.example",
    };

    private const string None = "None";

    private readonly ITelemetryProvider _telemetryProvider;
    private readonly TimeProvider _timeProvider;
    private readonly object _gate = new();
    /// <summary>
    /// The current attempt, or null when none is in progress. It is replaced on each request and
    /// cleared on completion, on an unavailable endpoint and on Dispose.
    /// </summary>
    private LoadAttempt _attempt;

    public AutopilotPanelLoadTelemetry(ITelemetryProvider telemetryProvider, TimeProvider timeProvider)
    {
        _telemetryProvider = telemetryProvider;
        _timeProvider = timeProvider;
    }

    public void OnNavigationRequested(Uri endpoint)
    {
        lock (_gate)
        {
            _attempt?.Dispose();
            _attempt = new LoadAttempt(DescribeEndpoint(endpoint), DescribePageHost(endpoint), _timeProvider.GetTimestamp());
        }
    }

    public void OnNavigationStarting(ulong navigationId)
    {
        lock (_gate)
        {
            // Only the first navigation started after a request is tracked, and later starts keep
            // that first id.
            if (_attempt is { NavigationId: null })
            {
                _attempt.NavigationId = navigationId;
            }
        }
    }

    // Arms the ready timer on success (OnReady completes the attempt), reports a navigation failure otherwise.
    public void OnNavigationCompleted(ulong navigationId, bool isSuccess, string webErrorStatus)
    {
        LoadAttempt attempt;
        List<(string Name, object Value)> report = null;

        lock (_gate)
        {
            attempt = _attempt;
            // Returns with no change when there is no attempt, when its navigation has not
            // started, when the timer is already armed (a repeated completion), or when the id is
            // for another navigation. For example, an armed id of 5 with a completion for id 6
            // returns at once.
            if (attempt is not { NavigationId: { } armed, ReadyTimer: null } || armed != navigationId)
            {
                return;
            }

            if (isSuccess)
            {
                // The lambda captures this attempt, so a timer that fires after a newer request
                // finds _attempt changed and reports nothing.
                attempt.ReadyTimer = _timeProvider.CreateTimer(_ => OnReadyTimedOut(attempt), null, ReadyTimeout, Timeout.InfiniteTimeSpan);
            }
            else
            {
                report = Complete(attempt, (FailureReasonProperty, "NavigationFailed"), (WebErrorStatusProperty, webErrorStatus));
            }
        }

        // The telemetry provider is called outside the lock. On the success path report stays
        // null, so nothing is sent until ready or timeout.
        Fire(report);
    }

    public void OnReady()
    {
        List<(string Name, object Value)> report = null;
        lock (_gate)
        {
            if (_attempt is { } attempt)
            {
                report = Complete(attempt);
            }
        }

        Fire(report);
    }

    // No endpoint is available, so the endpoint fields are reported as "None".
    public void OnEndpointUnavailable()
    {
        lock (_gate)
        {
            _attempt?.Dispose();
            _attempt = null;
        }

        // Fired even when no attempt existed. An unfinished attempt is dropped without an event of
        // its own.
        Fire([(ResultProperty, "Failed"), (EndpointProperty, None), (PageHostProperty, None), (FailureReasonProperty, "EndpointUnavailable")]);
    }

    public void Dispose()
    {
        lock (_gate)
        {
            _attempt?.Dispose();
            _attempt = null;
        }
    }

    private void OnReadyTimedOut(LoadAttempt attempt)
    {
        List<(string Name, object Value)> report = null;
        lock (_gate)
        {
            // The reference check drops a timeout for an attempt that OnReady already completed or
            // that a new request replaced.
            if (ReferenceEquals(_attempt, attempt))
            {
                report = Complete(attempt, (FailureReasonProperty, "ReadyTimeout"));
            }
        }

        Fire(report);
    }

    /// <summary>
    /// Must be called while holding _gate, because it clears _attempt. Result is "Success" only
    /// when no failure pairs are given. For example, passing (FailureReasonProperty,
    /// "ReadyTimeout") gives Result "Failed", Endpoint, PageHost, DurationMs, then FailureReason
    /// "ReadyTimeout".
    /// </summary>
    private List<(string Name, object Value)> Complete(LoadAttempt attempt, params (string, object)[] failure)
    {
        // Disposing stops the ready timer, so it cannot fire for an attempt that was already
        // reported.
        attempt.Dispose();
        _attempt = null;

        // Duration runs from the request timestamp, so it includes navigation and, on success, the
        // wait for ready. The long cast drops fractions, so 1234.9 ms is reported as 1234.
        List<(string Name, object Value)> report =
        [
            (ResultProperty, failure.Length == 0 ? "Success" : "Failed"),
            (EndpointProperty, attempt.Endpoint),
            (PageHostProperty, attempt.PageHost),
            (DurationMsProperty, (long)_timeProvider.GetElapsedTime(attempt.StartTimestamp).TotalMilliseconds),
        ];
        report.AddRange(failure);
        return report;
    }

    private void Fire(IReadOnlyCollection<(string Name, object Value)> report)
    {
        if (report != null)
        {
            _telemetryProvider.FireEvent(EventName, report);
        }
    }

    /// <summary>
    /// A dynamic agent path takes precedence over a static one. Relative URIs and all other paths
    /// are "Custom"; for example, /x/agent/static/page gives "Static".
    /// </summary>
    private static string DescribeEndpoint(Uri endpoint)
    {
        if (!endpoint.IsAbsoluteUri)
        {
            return "Custom";
        }

        var path = endpoint.AbsolutePath;
        if (path.Contains("/agent/dynamic/", StringComparison.OrdinalIgnoreCase))
        {
            return "Dynamic";
        }

        return path.Contains("/agent/static/", StringComparison.OrdinalIgnoreCase) ? "Static" : "Custom";
    }

    /// <summary>
    /// Only the listed shared hosts are reported by name, compared case-insensitively. Other hosts
    /// become "Other", and relative URIs become "None".
    /// </summary>
    private static string DescribePageHost(Uri endpoint)
    {
        if (!endpoint.IsAbsoluteUri)
        {
            return None;
        }

        return SharedCloudHosts.Contains(endpoint.Host) ? endpoint.Host : "Other";
    }

    // Per-attempt state. NavigationId is null until the navigation starts; ReadyTimer is null until it completes successfully.
    private sealed class LoadAttempt : IDisposable
    {
        public LoadAttempt(string endpoint, string pageHost, long startTimestamp)
        {
            Endpoint = endpoint;
            PageHost = pageHost;
            StartTimestamp = startTimestamp;
        }

        public string Endpoint { get; }
        public string PageHost { get; }
        public long StartTimestamp { get; }
        public ulong? NavigationId { get; set; }
        public ITimer ReadyTimer { get; set; }

        /// <summary>
        /// Only the timer holds anything to release.
        /// </summary>
        public void Dispose() => ReadyTimer?.Dispose();
    }
}
