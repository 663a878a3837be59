/*
 * Replaces every regex match with asterisks in trace messages, request URLs, exception messages
 * and the properties of those three item types, then passes the item on. Masking keeps the text
 * length. Other telemetry types pass through unchanged.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.TelemetryProcessors
{
    public class MaskPiiTelemetryConfiguration
    {
        public string MaskTextRegularExpression { get; set; }
    }

    public class MaskPiiTelemetryProcessor : ITelemetryProcessor
    {
        private readonly ITelemetryProcessor _next;
        private readonly MaskPiiTelemetryConfiguration _configuration;

        public MaskPiiTelemetryProcessor(ITelemetryProcessor next, MaskPiiTelemetryConfiguration configuration)
        {
            _next = next;
            _configuration = configuration;
        }

        public void Process(ITelemetry item)
        {
            IDictionary<string, string> telemetryProperties = null;

            switch (item)
            {
                case TraceTelemetry trace:
                    trace.Message = MaskText(trace.Message);
                    telemetryProperties = trace.Properties;
                    break;
                case RequestTelemetry request:
                    // The URL is masked as a string and then parsed back into a Uri.
                    request.Url = new System.Uri(MaskText(request.Url.ToString()));
                    telemetryProperties = request.Properties;
                    break;
                case ExceptionTelemetry exception:
                    exception.Message = MaskText(exception.Message);
                    telemetryProperties = exception.Properties;
                    break;
            }

            // Each property value is overwritten with its masked form. For other item types,
            // telemetryProperties stays null and this step is skipped.
            telemetryProperties?.ForEach(kvp => telemetryProperties[kvp.Key] = MaskText(kvp.Value));

            _next?.Process(item);
        }

        /// <summary>
        /// A null input becomes an empty string. With the pattern \d+, "id 1234" becomes "id ****".
        /// </summary>
        private string MaskText(string traceMessage) => Regex.Replace(traceMessage ?? string.Empty, _configuration.MaskTextRegularExpression, match => new string('*', match.Length));
    }
}
