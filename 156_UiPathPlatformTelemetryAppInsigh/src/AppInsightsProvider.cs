/*
 * Implements ITelemetryProvider on top of a TelemetryClient. Events, exceptions and flushes go
 * straight to the client. TrackOperation and TrackOperationAsync run a delegate inside a
 * dependency operation and mark the operation failed if the delegate throws. An AsyncLocal holds
 * the current operation for the logical call flow. The first tracked call, or a call asking for
 * the New scope, starts a real operation that becomes current; later calls in the same flow are
 * timed as nested steps of it. Disposing a real operation puts back whatever operation was current
 * before it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using UiPath.Platform.Telemetry.Abstractions;

namespace UiPath.Platform.Telemetry.AppInsights
{
    public class AppInsightsProvider : ITelemetryProvider
    {
        /// <summary>
        /// The field is static, so all provider instances share one slot per async flow. A value
        /// set inside an awaited async method does not flow back to its caller.
        /// </summary>
        private static readonly AsyncLocal<ITelemetryOperation> CurrentOperation = new AsyncLocal<ITelemetryOperation>();
        private readonly TelemetryClient _telemetryClient;

        public AppInsightsProvider(TelemetryClient telemetryClient)
        {
            _telemetryClient = telemetryClient;
        }

        public void TrackOperation(OperationOptions operationOptions, Action operation)
            => StartOperation<DependencyTelemetry>(operationOptions, operation);

        public Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation)
            => StartOperationAsync<DependencyTelemetry>(operationOptions, operation);

        public Task<T> TrackOperationAsync<T>(OperationOptions operationOptions, Func<Task<T>> operation)
            => StartOperationAsync<DependencyTelemetry, T>(operationOptions, operation);

        public void TrackEvent(string eventName, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
            _telemetryClient.TrackEvent(eventName, properties, metrics);
        }

        public void TrackMetric(string name, double value, IDictionary<string, string> properties = null)
        {
            // GetMetric aggregates values under this name locally instead of sending one item per
            // call.
            _telemetryClient.GetMetric(name).TrackValue(value);
        }

        public void TrackException(Exception exception, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
            _telemetryClient.TrackException(exception, properties, metrics);
        }

        public void Flush()
        {
            _telemetryClient.Flush();
        }

        /// <summary>
        /// A new operation starts when there is none in the flow or the New scope is asked for;
        /// otherwise the call is timed inside the current one.
        /// </summary>
        internal ITelemetryOperation GetTelemetryOperation<T>(OperationOptions operationOptions)
            where T : OperationTelemetry, new()
        {
            // With no current operation, even a Nested request starts a new operation, because
            // there is no parent to time against.
            if (CurrentOperation.Value == null || operationOptions.TelemetryScope == TelemetryOperationScope.New)
            {
                return StartNewOperation<T>(operationOptions);
            }
            else
            {
                return StartNestedOperation<T>(operationOptions);
            }
        }

        private void StartOperation<T>(OperationOptions operationOptions, Action operation)
            where T : OperationTelemetry, new()
        {
            // The catch sets Success to false before using disposes the operation, so the failure
            // is recorded before the operation ends.
            using (var op = GetTelemetryOperation<T>(operationOptions))
            {
                try
                {
                    operation();
                }
                catch (Exception)
                {
                    op.Success = false;
                    throw;
                }
            }
        }

        private async Task<T2> StartOperationAsync<T, T2>(OperationOptions operationOptions, Func<Task<T2>> operation)
            where T : OperationTelemetry, new()
        {
            // Awaiting inside using keeps the operation open until the task completes, not just
            // until the task is returned.
            using (var op = GetTelemetryOperation<T>(operationOptions))
            {
                try
                {
                    return await operation();
                }
                catch (Exception)
                {
                    op.Success = false;
                    throw;
                }
            }
        }

        private async Task StartOperationAsync<T>(OperationOptions operationOptions, Func<Task> operation)
            where T : OperationTelemetry, new()
        {
            using (var op = GetTelemetryOperation<T>(operationOptions))
            {
                try
                {
                    await operation();
                }
                catch (Exception)
                {
                    op.Success = false;
                    throw;
                }
            }
        }

        /// <summary>
        /// The parent stays current. The nested object only adds its timing to the parent when it
        /// is disposed.
        /// </summary>
        private ITelemetryOperation StartNestedOperation<T>(OperationOptions operationOptions)
            where T : OperationTelemetry, new()
        {
            var parent = CurrentOperation.Value;
            return new AppInsightsOperation<T>.NestedOperation(operationOptions.OperationName, parent);
        }

        private ITelemetryOperation StartNewOperation<T>(OperationOptions operationOptions)
            where T : OperationTelemetry, new()
        {
            // The previous current operation is captured in the scope before this one replaces it,
            // so disposing the new operation can restore it.
            var operation = _telemetryClient.StartOperation<T>(operationOptions.OperationName);
            var parent = CurrentOperation.Value;
            var scope = new ChildOperationScope(parent);
            var telemetryOperation = new AppInsightsOperation<T>(operation, scope);
            CurrentOperation.Value = telemetryOperation;
            return telemetryOperation;
        }

        /// <summary>
        /// On dispose the scope restores the saved parent. The parent is null when this was the
        /// outermost operation.
        /// </summary>
        private sealed class ChildOperationScope : IDisposable
        {
            private readonly ITelemetryOperation _parent;

            public ChildOperationScope(ITelemetryOperation parent)
            {
                _parent = parent;
            }

            public void Dispose()
            {
                CurrentOperation.Value = _parent;
            }
        }
    }
}
