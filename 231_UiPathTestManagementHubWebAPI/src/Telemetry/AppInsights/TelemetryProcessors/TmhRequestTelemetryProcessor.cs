/*
 * Filters request telemetry. A successful request is dropped if its name ends with a markup
 * extension, if it has no response code, or if its name matches an excluded type. Requests that
 * are kept get a Severity property when they lack one. Other telemetry passes through untouched.
 */
using System;
using System.Linq;

using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.TelemetryProcessors
{
    public class TmhRequestTelemetryConfiguration
    {
        /// <summary>
        /// These defaults apply only when the caller leaves a property unset.
        /// </summary>
        public bool BlockRequestsWithoutResponseCode { get; set; } = true;
        public string[] ExcludedRequestTypes { get; set; }
        public bool BlockMarkupFileRequests { get; set; } = true;
        public string[] MarkupFileExtensions { get; set; }
        public bool AddRequestSeverityIfMissing { get; set; } = true;
        public Severity DefaultRequestSeverity { get; set; } = Severity.Info;
    }

    public class TmhRequestTelemetryProcessor : ITelemetryProcessor
    {
        private readonly ITelemetryProcessor _next;
        private readonly TmhRequestTelemetryConfiguration _telemetryConfiguration;

        public TmhRequestTelemetryProcessor(ITelemetryProcessor next, TmhRequestTelemetryConfiguration telemetryConfiguration)
        {
            _next = next;
            _telemetryConfiguration = telemetryConfiguration;
        }

        public void Process(ITelemetry item)
        {
            if (item is RequestTelemetry requestTelemetry)
            {
                if (SkipReporting(requestTelemetry))
                    return;

                AddRequestSeverityIfMissing(requestTelemetry);
            }

            _next?.Process(item);
        }

        private bool SkipReporting(RequestTelemetry requestTelemetry)
        {
            // A null Success counts as success, and failed requests are never dropped. The markup
            // check runs first and short-circuits the others.
            return requestTelemetry.Success.GetValueOrDefault(true)
                   && (SkipReportingMarkupFileRequest(requestTelemetry) || SkipReportingInternal(requestTelemetry));
        }

        private bool SkipReportingInternal(RequestTelemetry requestTelemetry)
        {
            // An empty or whitespace-only response code counts as missing.
            if (_telemetryConfiguration.BlockRequestsWithoutResponseCode && string.IsNullOrWhiteSpace(requestTelemetry.ResponseCode))
                return true;

            // The whole request name must equal an entry, ignoring case. Partial matches do not
            // count.
            return _telemetryConfiguration.ExcludedRequestTypes?.Any(excludedType => 0 == string.Compare(requestTelemetry.Name.ToLower(), excludedType, StringComparison.OrdinalIgnoreCase)) ?? false;
        }

        private bool SkipReportingMarkupFileRequest(RequestTelemetry requestTelemetry)
        {
            // The name is lowercased and then compared against each extension exactly as
            // configured. A configured ".html" matches "GET /index.HTML", but ".HTML" never
            // matches anything.
            if (_telemetryConfiguration.BlockMarkupFileRequests &&
                _telemetryConfiguration.MarkupFileExtensions?.Any(ext => requestTelemetry.Name.ToLower().EndsWith(ext)) == true)
            {
                return true;
            }

            return false;
        }

        private void AddRequestSeverityIfMissing(RequestTelemetry requestTelemetry)
        {
            // An existing Severity property is left as it is.
            if (_telemetryConfiguration.AddRequestSeverityIfMissing && !requestTelemetry.Properties.ContainsKey("Severity"))
            {
                requestTelemetry.Properties["Severity"] = GetSeverity(requestTelemetry).ToString();
            }
        }

        private Severity GetSeverity(RequestTelemetry requestTelemetry)
        {
            // A name that contains "api/health" anywhere, in any case, such as "GET
            // /API/Health/ready", gets Debug. All other names get the configured default.
            if (requestTelemetry.Name?.Contains("api/health", StringComparison.InvariantCultureIgnoreCase) ?? false)
            {
                return Severity.Debug;
            }

            return _telemetryConfiguration.DefaultRequestSeverity;
        }
    }
}
