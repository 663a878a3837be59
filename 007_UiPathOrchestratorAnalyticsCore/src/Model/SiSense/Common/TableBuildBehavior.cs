/*
 * Describes how a table is built, as sent in the setTableBuildBehavior variables; the accumulative
 * settings are left out of the JSON when null.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    [ExcludeFromCodeCoverage]
    public class TableBuildBehavior
    {
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("accumulativeConfig", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public AccumulativeConfig AccumulativeConfig { get; set; }
    }
}
