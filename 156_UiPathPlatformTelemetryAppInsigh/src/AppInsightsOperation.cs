/*
 * Wraps Application Insights operations behind ITelemetryOperation. AppInsightsOperation forwards
 * name, success, metrics and properties to the operation's telemetry item. On Dispose it ends that
 * operation and then disposes the scope object the provider passed in, which restores the previous
 * current operation. NestedOperation instead times a step inside an existing operation and adds
 * the elapsed milliseconds to the parent's metrics, so a nested call produces no telemetry item of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;

namespace UiPath.Platform.Telemetry.AppInsights
{
    internal sealed class AppInsightsOperation<T> : ITelemetryOperation
        where T : OperationTelemetry
    {
        private readonly IOperationHolder<T> _operation;
        private readonly IDisposable _scope;

        public AppInsightsOperation(IOperationHolder<T> operation, IDisposable scope)
        {
            _operation = operation;
            _scope = scope;
        }

        public string Name
        {
            get => _operation.Telemetry.Name;
            set => _operation.Telemetry.Name = value;
        }

        public bool? Success
        {
            get => _operation.Telemetry.Success;
            set => _operation.Telemetry.Success = value;
        }

        public IDictionary<string, double> Metrics => _operation.Telemetry.Metrics;
        public IDictionary<string, string> Properties => _operation.Telemetry.Properties;

        /// <summary>
        /// The finally disposes the scope even when ending the operation throws, so the provider's
        /// current-operation slot is still restored.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _operation.Dispose();
            }
            finally
            {
                _scope.Dispose();
            }
        }

        internal class NestedOperation : ITelemetryOperation
        {
            private readonly ITelemetryOperation _parent;
            private readonly string _name;
            private readonly Stopwatch _stopwatch;

            public NestedOperation(string name, ITelemetryOperation parent)
            {
                _parent = parent;
                _name = name;
                _stopwatch = Stopwatch.StartNew();
            }

            public string Name { get => _parent.Name; set { } }

            public bool? Success { get => _parent.Success; set => _parent.Success = value; }

            public IDictionary<string, double> Metrics => _parent.Metrics;
            public IDictionary<string, string> Properties => _parent.Properties;

            /// <summary>
            /// The time is added rather than overwritten. Two nested calls named "Load" that take
            /// 30 and 45 ms leave Load.ElapsedMs = 75 on the parent.
            /// </summary>
            public void Dispose()
            {
                _stopwatch.Stop();
                _parent.Increment(_name + ".ElapsedMs", _stopwatch.ElapsedMilliseconds);
            }
        }
    }
}
