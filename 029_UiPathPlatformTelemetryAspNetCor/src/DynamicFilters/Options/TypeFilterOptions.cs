namespace UiPath.Platform.Telemetry.AspNetCore.DynamicFilters.Options;

/// <summary>
/// Settings of <see cref="Processors.TypeFilterProcessor"/>: the telemetry types to drop, ';'
/// separated (request, event, metric, dependency, exception, pageview, trace, ...).
/// </summary>
public sealed class TypeFilterOptions
{
    public bool Enabled { get; set; }

    public string FilteredTypes { get; set; }
}
