/*
 * Payload for a pack operation, recording the versioning method, output type and project
 * identifiers on top of the inherited Orchestrator fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;

namespace UiPath.CommandLine.Core.Telemetry.Data.Operation
{
    internal class PackOperationData : OrchestratorData
    {
        /// <summary>
        /// Both enums below are written as names through StringEnumConverter.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public VersioningMethod VersioningMethod { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public OutputType OutputType { get; set; }
        public IEnumerable<string> ProjectNamesHashes { get; set; }
        public IEnumerable<string> ProjectIds { get; set; }

        public PackOperationData(string key) : base(key)
        {
        }
    }
}
