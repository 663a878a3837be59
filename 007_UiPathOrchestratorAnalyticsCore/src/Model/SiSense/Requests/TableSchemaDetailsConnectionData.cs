/*
 * Groups a schema request's connection settings with the provider, database schema and table name,
 * written under lower-case keys.
 */
namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests
{
    public class TableSchemaDetailsConnectionData
    {
        [Newtonsoft.Json.JsonProperty("connection")]
        public TableSchemaDetailsConnection Connection { get; set; }

        [Newtonsoft.Json.JsonProperty("provider")]
        public string Provider { get; set; }

        [Newtonsoft.Json.JsonProperty("schema")]
        public string Schema { get; set; }

        [Newtonsoft.Json.JsonProperty("table")]
        public string Table { get; set; }
    }
}
