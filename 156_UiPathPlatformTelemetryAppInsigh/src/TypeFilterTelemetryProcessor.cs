/*
 * Removes whole categories of Application Insights telemetry, chosen by name in a
 * semicolon-separated setting, before they reach the next processor. The constructor parses the
 * names once, and Process checks each item's runtime type against them.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using System;
using System.Collections.Generic;

namespace UiPath.Platform.Telemetry.AppInsights
{
    // ref: https://docs.microsoft.com/en-us/azure/azure-monitor/app/api-filtering-sampling#filtering-in-the-sdk
     public class TypeFilterTelemetryProcessor : ITelemetryProcessor
    {
        private ITelemetryProcessor _next;
        private HashSet<string> _filteredTypes;

        // next will point to the next TelemetryProcessor in the chain.
        public TypeFilterTelemetryProcessor(ITelemetryProcessor next, string filteredTypes)
        {
            // Names are lowercased and split on ';' without trimming, so "Request;Trace" gives
            // {"request", "trace"}. However, "Request; Trace" gives " trace", which matches
            // nothing. A null argument throws here.
            _filteredTypes=new HashSet<string>(filteredTypes.ToLower().Split(";"));
            _next = next;
        }

        public void Process(ITelemetry item)
        {
            // Each check tests the item's runtime type against a fixed lowercase key. An item
            // whose type is listed is dropped at once.
            if (item is RequestTelemetry && _filteredTypes.Contains("request"))
                return;
            if (item is EventTelemetry && _filteredTypes.Contains("event"))
                return;
            if (item is MetricTelemetry && _filteredTypes.Contains("metric"))
                return;
            if (item is DependencyTelemetry && _filteredTypes.Contains("dependency"))
                return;
            if (item is ExceptionTelemetry && _filteredTypes.Contains("exception"))
                return;
            if (item is PageViewTelemetry && _filteredTypes.Contains("pageview"))
                return;
            if (item is PageViewPerformanceTelemetry && _filteredTypes.Contains("pageviewperformance"))
                return;
            if (item is PerformanceCounterTelemetry && _filteredTypes.Contains("performancecounter"))
                return;
            if (item is TraceTelemetry && _filteredTypes.Contains("trace"))
                return;

            // Types not listed, and types with no check above, pass through unchanged.
            _next?.Process(item);
        }
    }
}
