/*
 * Payload for a restore operation, holding project identifiers, the destination folder and the
 * NuGet config file path over the inherited Orchestrator fields.
 */
using System.Collections.Generic;

namespace UiPath.CommandLine.Core.Telemetry.Data.Operation
{
    public class RestoreOperationData : OrchestratorData
    {
        public IEnumerable<string> ProjectNamesHashes { get; set; }
        public IEnumerable<string> ProjectIds { get; set; }
        public string DestinationFolder { get; set; }
        public string NugetConfigFilePath { get; set; }

        public RestoreOperationData(string key) : base(key)
        {
        }
    }
}
