/*
 * Shorthand overloads that build an OperationOptions from the calling member's name, which the
 * compiler fills in through CallerMemberName, and a scope that defaults to Nested. Each then hands
 * that OperationOptions and the work to the provider's own overload that takes OperationOptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UiPath.Platform.Telemetry.Abstractions.Extensions
{
    public static class TelemetryProviderExtensions
    {
        /// <summary>
        /// Called from a method named Save with no caller argument, the operation is named Save;
        /// passing caller explicitly replaces that name.
        /// </summary>
        public static void TrackOperation(this ITelemetryProvider telemetryProvider, Action operation, TelemetryOperationScope telemetryScope = TelemetryOperationScope.Nested, [CallerMemberName] string caller = null)
        {
            telemetryProvider.TrackOperation(new OperationOptions
            {
                OperationName = caller,
                TelemetryScope = telemetryScope
            }, operation);
        }

        public static Task TrackOperationAsync(this ITelemetryProvider telemetryProvider, Func<Task> operation, TelemetryOperationScope telemetryScope = TelemetryOperationScope.Nested, [CallerMemberName] string caller = null)
        {
            return telemetryProvider.TrackOperationAsync(new OperationOptions
            {
                OperationName = caller,
                TelemetryScope = telemetryScope
            }, operation);
        }

        /// <summary>
        /// Returns whatever task the provider's OperationOptions overload produces, without
        /// awaiting it here.
        /// </summary>
        public static Task<T> TrackOperationAsync<T>(this ITelemetryProvider telemetryProvider, Func<Task<T>> operation, TelemetryOperationScope telemetryScope = TelemetryOperationScope.Nested, [CallerMemberName] string caller = null)
        {
            return telemetryProvider.TrackOperationAsync(new OperationOptions
            {
                OperationName = caller,
                TelemetryScope = telemetryScope
            }, operation);
        }

        public static void TrackEvent(this ITelemetryProvider telemetryProvider, [CallerMemberName] string caller = null)
        {
            // Records an event named after the calling member, passing null for both the property
            // and metric collections.
            telemetryProvider.TrackEvent(caller, null, null);
        }
    }
}
