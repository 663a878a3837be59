namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// What the telemetry of an operation keeps about an indicated element: source or destination, and whether it was
/// detected in the background.
/// </summary>
internal class IndicatedElementTelemetryInfo
{
    public bool IsSource { get; init; }

    public bool IsBackground { get; init; }
}
