using System.Collections.Generic;

namespace UiPath.TestManagementHub.WebApiCommon.Telemetry;

/// <summary>
/// A named business event handed to <see cref="ITmhBusinessTelemetry"/>.
/// </summary>
public class BusinessEvent
{
    public BusinessEvent(string eventName)
    {
        EventName = eventName;
    }

    public string EventName { get; }

    public Dictionary<string, string> Properties { get; } = new();

    public Dictionary<string, double> Metrics { get; } = new();

    public void AddProperties(IDictionary<string, string> properties)
    {
        foreach (var property in properties)
        {
            Properties[property.Key] = property.Value;
        }
    }

    public void AddMetrics(IDictionary<string, double> metrics)
    {
        foreach (var metric in metrics)
        {
            Metrics[metric.Key] = metric.Value;
        }
    }
}
