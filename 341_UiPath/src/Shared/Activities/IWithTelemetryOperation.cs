/*
 * Implemented by types that can hand out a telemetry operation wrapper.
 */
namespace UiPath.Shared.Activities;

internal interface IWithTelemetryOperation
{
    ITelemetryOperationWrapper GetTelemetryOperation();
}
