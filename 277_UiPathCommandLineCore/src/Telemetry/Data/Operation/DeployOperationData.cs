/*
 * Payload for a deploy operation: flags for how the process and environments were set up, plus a
 * folder hash string, on top of the inherited Orchestrator fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;

namespace UiPath.CommandLine.Core.Telemetry.Data.Operation
{
    internal class DeployOperationData : OrchestratorData
    {
        public bool AutoCreateOrUpdateProcess { get; set; }
        public bool EnvironmentsIsSet { get; set; }
        public bool IsDefaultEntryPoint { get; set; }
        public string OrchestratorFolderHash { get; set; }

        public DeployOperationData(string key) : base(key)
        {
        }
    }
}
