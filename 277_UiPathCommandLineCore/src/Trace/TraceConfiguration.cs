/*
 * Holds three trace thresholds as TraceEventType values, all starting at Information, and lets
 * callers replace each one from a TracingLevel. The listeners read these properties in their
 * constructors, so a Configure call only affects listeners created after it.
 */
using System.Diagnostics;

namespace UiPath.CommandLine.Core.Trace
{
    public class TraceConfiguration : ITraceConfiguration
    {
        public TraceEventType DependenciesTraceLevel { get; private set; }
        public TraceEventType BusinessTraceCollectorLevel { get; private set; }
        public TraceEventType BusinessTraceLevel { get; private set; }

        public TraceConfiguration()
        {
            DependenciesTraceLevel = TraceEventType.Information;
            BusinessTraceCollectorLevel = TraceEventType.Information;
            BusinessTraceLevel = TraceEventType.Information;
        }

        public void ConfigureDependenciesTrace(TracingLevel tracingLevel)
        {
            DependenciesTraceLevel = ToTraceEventType(tracingLevel);
        }

        public void ConfigureBusinessTraceCollector(TracingLevel tracingLevel)
        {
            BusinessTraceCollectorLevel = ToTraceEventType(tracingLevel);
        }

        public void ConfigureBusinessTrace(TracingLevel tracingLevel)
        {
            BusinessTraceLevel = ToTraceEventType(tracingLevel);
        }

        /// <summary>
        /// Critical, Error, Warning and Information map one-to-one. Every other TracingLevel value
        /// falls to Verbose, the most permissive threshold.
        /// </summary>
        private static TraceEventType ToTraceEventType(TracingLevel tracingLevel)
        {
            return tracingLevel switch
            {
                TracingLevel.Critical => TraceEventType.Critical,
                TracingLevel.Error => TraceEventType.Error,
                TracingLevel.Warning => TraceEventType.Warning,
                TracingLevel.Information => TraceEventType.Information,
                _ => TraceEventType.Verbose
            };
        }
    }
}
