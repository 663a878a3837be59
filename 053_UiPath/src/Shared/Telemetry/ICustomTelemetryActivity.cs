/*
 * Lets an activity supply its own execution operation data from the handler and the context.
 */
using System.Activities;
using UiPath.Shared.Telemetry.Contracts;

namespace UiPath.Shared.Telemetry
{
    internal interface ICustomTelemetryActivity
    {
        ExecutionOperation GetExecutionOperationData(IActivityTelemetryHandler handler, ActivityContext context);
    }
}
