/*
 * Declares one synchronous method that accepts a TelemetryEvent and returns nothing.
 */
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ITelemetryService
{
    void TrackEvent(TelemetryEvent telemetryEvent);
}
