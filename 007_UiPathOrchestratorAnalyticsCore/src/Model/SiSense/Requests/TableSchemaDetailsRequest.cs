/*
 * Holds the provider and connection data of a table-schema details request, and one column of the
 * connector's schema reply.
 */
namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests
{
    public class TableSchemaDetailsRequest
    {
        [Newtonsoft.Json.JsonProperty("provider")]
        public string Provider { get; set; }

        [Newtonsoft.Json.JsonProperty("connectionData")]
        public TableSchemaDetailsConnectionData ConnectionData { get; set; }
    }

    /// <summary>
    /// Size, Precision and Scale are plain ints, so the null-handling setting can never drop them,
    /// and a reply that omits them leaves 0; columnOrder and dbType come back as numbers.
    /// </summary>
    public class ConnectorSchemaResponseTableColumn
    {
        [Newtonsoft.Json.JsonProperty("columnName")]
        public string ColumnName { get; set; }

        [Newtonsoft.Json.JsonProperty("columnOrder")]
        public int ColumnOrder { get; set; }

        [Newtonsoft.Json.JsonProperty("dbType")]
        public int DbType { get; set; }

        [Newtonsoft.Json.JsonProperty("size", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Size { get; set; }

        [Newtonsoft.Json.JsonProperty("precision", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Precision { get; set; }

        [Newtonsoft.Json.JsonProperty("scale", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Scale { get; set; }
    }
}
