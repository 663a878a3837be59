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
}
