/*
 * Payload for an asset-management operation. AssetAction is written to JSON by enum name through
 * StringEnumConverter, and the constructor passes the key to its base.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;

namespace UiPath.CommandLine.Core.Telemetry.Data.Operation
{
    internal class ManageAssetsOperationData : OrchestratorData
    {
        public string OrchestratorFolderHash { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public AssetAction AssetAction { get; set; }
        public string CsvFile { get; set; }

        public ManageAssetsOperationData(string key, TelemetryOrigin origin)
            : base(key)
        {
        }
    }
}
