/*
 * Lets an activity build its own execution operation data from a telemetry handler and an activity
 * context.
 */
using System.Activities;

using UiPath.Shared.Telemetry.Contracts;

namespace UiPath.Shared.Telemetry;

internal interface ICustomTelemetryActivity
{
    ExecutionOperation GetExecutionOperationData(IActivityTelemetryHandler handler, ActivityContext context);
}
