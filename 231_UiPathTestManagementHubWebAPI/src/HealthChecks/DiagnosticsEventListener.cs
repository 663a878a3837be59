/*
 * Gathers runtime performance counters for a health check. Events are enabled only for
 * System.Runtime. Each counter payload becomes a "source - display name" key in CollectedData,
 * holding its value and unit as one string. A shared completion source is set once any key is
 * written a second time. Callers create the listener, await WaitForDataAsync, then read
 * CollectedData.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.WebAPI.HealthChecks;

/// <summary>
///  Performance events <see href="https://docs.microsoft.com/en-us/dotnet/core/diagnostics/available-counters#systemruntime"/>
/// </summary>
public class DiagnosticsEventListener : EventListener
{
    private readonly List<string> ALLOWED_SOURCES = new() { "System.Runtime" };
    private readonly int EVENTCOUNTERINTERVALSEC = 1;
    private TaskCompletionSource<bool> _haveData = new();

    public DiagnosticsEventListener(int eventCounterIntervalSec = 1)
    {
        EVENTCOUNTERINTERVALSEC = eventCounterIntervalSec;
    }

    public IDictionary<string, string> CollectedData { get; } = new ConcurrentDictionary<string, string>();

    /// <summary>
    /// With the default interval of 1, the fallback delay is 1*1000 + 30000 = 31000 ms; the caller
    /// is not told whether data or the delay finished first.
    /// </summary>
    public Task WaitForDataAsync(CancellationToken cancellationToken = default)
    {
        // We need to wait for some time to be sure we received both needed events (not always at the same time)
        // But also to have timeout in case there is a problem in Diagnostics
        return Task.WhenAny(_haveData.Task, Task.Delay(EVENTCOUNTERINTERVALSEC * 1000 + 30000, cancellationToken));
    }

    protected override void OnEventSourceCreated(EventSource eventSource)
    {
        if (!ALLOWED_SOURCES.Contains(eventSource.Name))
        {
            return;
        }

        // EventCounterIntervalSec asks the runtime to publish counter snapshots as EventCounters
        // events every that many seconds.
        EnableEvents(eventSource, EventLevel.Verbose, EventKeywords.All,
            new Dictionary<string, string>
            {
                ["EventCounterIntervalSec"] = EVENTCOUNTERINTERVALSEC.ToString()
            });
    }

    protected override void OnEventWritten(EventWrittenEventArgs eventData)
    {
        if (!eventData.EventName.Equals("EventCounters"))
        {
            return;
        }

        for (int i = 0; i < eventData.Payload.Count; ++i)
        {
            if (eventData.Payload[i] is IDictionary<string, object> eventPayload)
            {
                var (metric, measure) = GetRelevantMetric(eventPayload);
                // For example, DisplayName "Working Set", Mean 52 and DisplayUnits "MB" are stored
                // as "System.Runtime - Working Set" = "52MB".
                var key = eventData.EventSource.Name + " - " + metric;

                // A repeated key means the counters have cycled once, so the stored set counts as
                // complete; TrySetResult ignores any later calls.
                if (CollectedData.ContainsKey(key))
                {
                    _haveData.TrySetResult(true);
                }

                CollectedData[key] = measure;
            }
        }
    }

    private static (string, string) GetRelevantMetric(IDictionary<string, object> eventPayload)
    {
        var metric = "";
        var measure = "";

        if (eventPayload.TryGetValue("DisplayName", out var displayName))
        {
            metric = displayName.ToString();
        }

        // Mean is tried first and Increment only when Mean is absent; with neither, measure stays
        // empty and no unit is appended.
        if (eventPayload.TryGetValue("Mean", out var value) || eventPayload.TryGetValue("Increment", out value))
        {
            measure = value.ToString();

            if (eventPayload.TryGetValue("DisplayUnits", out var unit))
            {
                measure += unit.ToString();
            }
        }

        return (metric, measure);
    }
}
