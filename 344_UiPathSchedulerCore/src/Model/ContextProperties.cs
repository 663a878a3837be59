/*
 * String dictionary with accessors for the TraceId and SpanId entries. Reading a missing key
 * yields null instead of throwing, and setting stores or overwrites the entry.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UiPath.Scheduler.Core.Model;

#region Package UiPath.Scheduler.Core.Schedulers.Cron

#pragma warning disable CA1710 // Identifiers should have correct suffix
public class ContextProperties : Dictionary<string, string>
#pragma warning restore CA1710 // Identifiers should have correct suffix
{
    [JsonIgnore]
    public string TraceId
    {
        get => this.TryGetValue("TraceId", out var v) ? v : null;
        set => this["TraceId"] = value;
    }

    [JsonIgnore]
    public string SpanId
    {
        get => this.TryGetValue("SpanId", out var v) ? v : null;
        set => this["SpanId"] = value;
    }

}

#endregion
