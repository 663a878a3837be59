/*
 * Starts sending an exception to telemetry and passes the task to DoNotAwait, so the caller does
 * not wait for the send.
 */
using System;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class ITelemetryServiceExtensions
    {
        public static void SendException(this ITelemetryService service, Exception ex) =>
            service.SendExceptionAsync(ex).DoNotAwait();
    }
}
