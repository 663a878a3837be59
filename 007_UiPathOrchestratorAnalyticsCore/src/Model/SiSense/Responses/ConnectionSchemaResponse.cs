using System.Collections.Generic;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses
{
    /// <summary>
    /// The columns that a connector reads for a table.
    /// </summary>
    public class ConnectionSchemaResponse
    {
        [Newtonsoft.Json.JsonProperty("columns")]
        public List<ConnectorSchemaResponseTableColumn> Columns { get; set; }
    }
}
