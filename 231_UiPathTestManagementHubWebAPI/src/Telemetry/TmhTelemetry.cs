/*
 * Wraps an injected telemetry provider so that every event, exception, metric and operation is
 * reported against the one context given at construction. Before an operation reaches the provider
 * it goes through two steps when that context is an IAppInsightsContext. First, an Inherit scope
 * is rewritten to a new named scope. Second, inside the operation's delegate, the current Activity
 * is tagged with the context before the caller's code runs. For other context types the options
 * pass through unchanged.
 */
using System;
using Microsoft.ApplicationInsights;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.Interfaces;
using UiPath.Platform.Telemetry;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebAPI.Telemetry
{
    internal sealed class TmhTelemetry : ITmhTelemetry
    {
        private readonly ITelemetryProvider _telemetryProvider;

        public ITelemetryContext CurrentContext { get; private set; }

        /// <summary>
        /// TMH Telemetry
        /// </summary>
        /// <param name="telemetryProvider">The telemetry provider</param>
        /// <param name="telemetryContext">The telemetry context</param>
        public TmhTelemetry(ITelemetryProvider telemetryProvider, ITelemetryContext telemetryContext)
        {
            // Both arguments are required, and the context is checked first, so a null context
            // throws even when the provider is also null.
            CurrentContext = telemetryContext ?? throw new ArgumentNullException(nameof(telemetryContext));
            _telemetryProvider = telemetryProvider ?? throw new ArgumentNullException(nameof(telemetryProvider));
        }

        #region Events

        public void TrackEvent(string eventName)
        {
            _telemetryProvider.TrackEvent(eventName, CurrentContext);
        }

        public void TrackException(Exception exception)
        {
            _telemetryProvider.TrackException(exception, CurrentContext);
        }

        public void TrackMetric(string name, double value)
        {
            _telemetryProvider.TrackMetric(name, value, CurrentContext);
        }

        #endregion

        #region TelemetryOperations

        public void TrackOperation(OperationOptions operationOptions, Action operation)
        {
            // Options are rewritten before the provider opens the operation, but the tag is set
            // inside the delegate, so it lands on whichever Activity is current while the
            // operation runs.
            _telemetryProvider.TrackOperation(ForceAppInsightsOperationIfNeeded(operationOptions), () =>
            {
                AssureAppInsightsHookingIfNeeded();
                operation();
            });
        }

        public Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation)
        {
            return _telemetryProvider.TrackOperationAsync(ForceAppInsightsOperationIfNeeded(operationOptions), async () =>
            {
                AssureAppInsightsHookingIfNeeded();
                await operation();
            });
        }

        public Task<TResult> TrackOperationAsync<TResult>(OperationOptions operationOptions, Func<Task<TResult>> operation)
        {
            return _telemetryProvider.TrackOperationAsync<TResult>(ForceAppInsightsOperationIfNeeded(operationOptions), async () =>
            {
                AssureAppInsightsHookingIfNeeded();
                return await operation();
            });
        }

        #endregion

        /// <summary>
        /// Example: with an IAppInsightsContext and an Inherit scope with no name, the result is a
        /// New scope named after the current Activity's operation name plus " - sub". With no
        /// current Activity, the name is just " - sub". Any other scope or context type returns the
        /// same instance.
        /// </summary>
        private OperationOptions ForceAppInsightsOperationIfNeeded(OperationOptions operationOptions)
        {
            if (CurrentContext is IAppInsightsContext && operationOptions.TelemetryScope == OperationScope.Inherit)
            {
                return new OperationOptions
                {
                    OperationName = operationOptions.OperationName ?? $"{Activity.Current?.OperationName} - sub",
                    TelemetryScope = OperationScope.New
                };
            }

            return operationOptions;
        }

        private void AssureAppInsightsHookingIfNeeded()
        {
            // Does nothing when no Activity is current. Otherwise it stores the context object
            // itself as the tag value under the key "IAppInsightsContext".
            if (CurrentContext is IAppInsightsContext appInsightsContext && Activity.Current is { } activity)
            {
                activity.SetTag("IAppInsightsContext", appInsightsContext);
            }
        }
    }
}
