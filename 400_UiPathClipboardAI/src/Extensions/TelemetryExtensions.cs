/*
 * Gives the telemetry service one method per application event, fixing each event's source and
 * type so callers pass only timings and, where needed, a schema. Every public method goes through
 * one of two private helpers. One helper builds a plain ApplicationEvent; the other builds an
 * ApplicationSchemaEvent tagged with a schema identifier. Both pass the result to the service's
 * own one-argument AddApplicationEvent.
 */
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Extensions;

namespace UiPath.ClipboardAI.Extensions;

internal static class TelemetryExtensions
{
    /// <summary>
    /// isSource chooses between the Source and Destination event sources. The event type is
    /// UseIntegratedClipboardAI for both sides.
    /// </summary>
    public static void SendIndicateElementEvent(this ITelemetryService telemetryService, bool isSource, DateTime startTime, DateTime? endTime)
    {
        telemetryService.AddApplicationEvent(
            isSource ? EventSource.Source : EventSource.Destination,
            startTime,
            endTime,
            ApplicationEventType.UseIntegratedClipboardAI);
    }

    public static void SendClassificationEvent(this ITelemetryService telemetryService, DateTime startTime, DateTime? endTime)
    {
        telemetryService.AddApplicationEvent(
            EventSource.Source,
            startTime,
            endTime,
            ApplicationEventType.RequestScreenClassification);
    }

    /// <summary>
    /// The timings come from the schema itself, DetectionStartTime to DetectionEndTime, not from
    /// the caller.
    /// </summary>
    public static void SendDetectionFromUserClassificationEvent(this ITelemetryService telemetryService, Schema schema)
    {
        telemetryService.AddApplicationEvent(
            EventSource.Source,
            schema.DetectionStartTime,
            schema.DetectionEndTime,
            ApplicationEventType.DifferentialSnapshotting);
    }

    /// <summary>
    /// Here the caller supplies the timings, and the event carries the schema's identifier from
    /// GetTelemetrySchemaIdentifier.
    /// </summary>
    public static void SendDetectionFromLazySchemaEvent(this ITelemetryService telemetryService, Schema schema, DateTime startTime, DateTime? endTime)
    {
        telemetryService.AddApplicationSchemaEvent(
            schema.GetTelemetrySchemaIdentifier(),
            EventSource.Source,
            startTime,
            endTime,
            ApplicationEventType.DifferentialRefreshSnapshotting);
    }

    /// <summary>
    /// Source and destination waits share the WaitForScreenAnalysis type, but only the source side
    /// records a schema identifier. Both require an end time.
    /// </summary>
    public static void SendWaitedForDetectionsEventFromSource(this ITelemetryService telemetryService, string sourceSchemaIdentifier, DateTime startTime, DateTime endTime)
    {
        telemetryService.AddApplicationSchemaEvent(
            sourceSchemaIdentifier,
            EventSource.Source,
            startTime,
            endTime,
            ApplicationEventType.WaitForScreenAnalysis);
    }

    public static void SendWaitedForDetectionsEventFromDestination(this ITelemetryService telemetryService, DateTime startTime, DateTime endTime)
    {
        telemetryService.AddApplicationEvent(
            EventSource.Destination,
            startTime,
            endTime,
            ApplicationEventType.WaitForScreenAnalysis);
    }

    /// <summary>
    /// This is chosen over the service's instance method only because its argument list differs.
    /// The one-argument call inside binds to ITelemetryService's own AddApplicationEvent.
    /// </summary>
    private static void AddApplicationEvent(
        this ITelemetryService telemetryService,
        EventSource source,
        DateTime startTime,
        DateTime? endTime,
        ApplicationEventType eventType)
    {
        var appEvent = new ApplicationEvent(source, startTime, endTime, eventType);
        telemetryService.AddApplicationEvent(appEvent);
    }

    /// <summary>
    /// Same pattern as the helper above, with the schema identifier placed first in the event.
    /// </summary>
    private static void AddApplicationSchemaEvent(
        this ITelemetryService telemetryService,
        string schemaIdentifier,
        EventSource source,
        DateTime startTime,
        DateTime? endTime,
        ApplicationEventType eventType)
    {
        var appEvent = new ApplicationSchemaEvent(schemaIdentifier, source, startTime, endTime, eventType);
        telemetryService.AddApplicationEvent(appEvent);
    }
}
