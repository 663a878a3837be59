/*
 * Drops dependency telemetry for successful calls that are fast or of an excluded type, and passes
 * everything else on. A threshold set for a specific type replaces both the global threshold and
 * the excluded-type list for that type.
 */
using System;
using System.Linq;

using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.TelemetryProcessors
{
    public class DependencyTelemetryConfiguration
    {
        private System.Collections.Generic.Dictionary<string, uint> _dependencyDurationByTypesMSecs;

        public TimeSpan ThresholdDuration { get; set; }
        public string[] ExcludedTypes { get; set; }
        public System.Collections.Generic.Dictionary<string, uint> DependencyDurationByTypesMSecs
        {
            get { return _dependencyDurationByTypesMSecs; }
            set
            {
                // The setter copies the map into a case-insensitive dictionary, so keys match in
                // any case. A null value stays null.
                _dependencyDurationByTypesMSecs = value != null ?
                    new System.Collections.Generic.Dictionary<string, uint>(value, System.StringComparer.InvariantCultureIgnoreCase) :
                    null;
            }
        }
        public bool IsEnabled { get; set; }
    }

    public class DependencyTelemetryProcessor : ITelemetryProcessor
    {
        private readonly ITelemetryProcessor _next;
        private readonly DependencyTelemetryConfiguration _telemetryConfiguration;

        public DependencyTelemetryProcessor(ITelemetryProcessor next, DependencyTelemetryConfiguration telemetryConfiguration)
        {
            _next = next;
            _telemetryConfiguration = telemetryConfiguration;
        }

        public void Process(ITelemetry item)
        {
            // When IsEnabled is false, or the item is not a dependency, it always passes on
            // unfiltered.
            if (_telemetryConfiguration.IsEnabled && item is DependencyTelemetry dependencyTelemetry)
            {
                if (SkipReporting(dependencyTelemetry))
                    return;
            }

            _next?.Process(item);
        }

        private bool SkipReporting(DependencyTelemetry telemetryItem)
        {
            // A null Success counts as success, so calls with an unknown outcome can be dropped. A
            // call with Success false is always kept.
            return telemetryItem.Success.GetValueOrDefault(true)
                && SkipReportingInternal(telemetryItem);
        }

        private bool SkipReportingInternal(DependencyTelemetry telemetryItem)
        {
            bool excludeTelemetry = false;
            string telemetryType = telemetryItem.Type.ToLower();

            // With a per-type map of {"SQL": 200}, a SQL call of 150 ms is dropped and one of 250
            // ms is kept. ExcludedTypes is not checked for that type.
            if (_telemetryConfiguration.DependencyDurationByTypesMSecs?.ContainsKey(telemetryType) ?? false)
            {
                excludeTelemetry = telemetryItem.Duration <= TimeSpan.FromMilliseconds(System.Convert.ToDouble(_telemetryConfiguration.DependencyDurationByTypesMSecs[telemetryType], System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                // Without a per-type entry, an item is dropped if its type is listed in
                // ExcludedTypes, whatever its duration. Otherwise it is dropped if its duration is
                // at or below the global threshold: with a 100 ms threshold, 100 ms is dropped and
                // 101 ms is kept.
                excludeTelemetry = (_telemetryConfiguration.ExcludedTypes?.Any(excludedType => 0 == string.Compare(telemetryType, excludedType, StringComparison.OrdinalIgnoreCase)) ?? false)
                    || telemetryItem.Duration <= _telemetryConfiguration.ThresholdDuration;
            }

            return excludeTelemetry;
        }
    }
}
