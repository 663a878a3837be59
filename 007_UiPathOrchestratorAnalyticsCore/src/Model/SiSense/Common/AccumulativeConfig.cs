/*
 * Holds a table's accumulative build settings, written under the JSON keys type and column.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    [ExcludeFromCodeCoverage]
    public class AccumulativeConfig
    {
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("column")]
        public string Column { get; set; }
    }
}
