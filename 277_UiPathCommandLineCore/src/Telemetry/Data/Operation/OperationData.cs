/*
 * Fields shared by CLI operation payloads, between TelemetryData and OrchestratorData in the
 * hierarchy; TelemetryExtensions.PopulateOperationData fills them from the command options.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;
using UiPath.CommandLine.Core.Trace;

namespace UiPath.CommandLine.Core.Telemetry.Data.Operation
{
    public class OperationData : TelemetryData
    {
        public string ExtensionClientOrganizationId { get; set; }
        public string ExtensionClientProjectId { get; set; }
        /// <summary>
        /// Serialized by enum name rather than numeric value; TraceLevel below is handled the same
        /// way.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public TelemetryOrigin Origin { get; set; }
        public string OriginVersion { get; set; }
        public string PipelineCorrelationId { get; set; }
        public string CliGetFlow { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public TracingLevel TraceLevel { get; set; }
        
        public OperationData(string key) : base(key)
        {
        }
    }
}
