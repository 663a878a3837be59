/*
 * Carries the connection settings of a table-schema details request, together with an import query
 * and the target table name.
 */
namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests
{
    public class TableSchemaDetailsConnection
    {
        public const int ApiVersion = 2;

        public string Server { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Unlike DatasetConnectionParameters, Password here is left out of the JSON when null,
        /// while SisenseUserName has no attribute and is written either way.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Password { get; set; }

        public string SisenseUserName { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SisensePassword { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string CubeId { get; set; }

        public string Database { get; set; }

        /// <summary>
        /// The import query goes under importQuery in lower camel case, while the other attributed
        /// keys keep their Pascal-case names.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("importQuery")]
        public string ImportQuery { get; set; }

        [Newtonsoft.Json.JsonProperty("JsonColumns", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string JsonColumns { get; set; }

        [Newtonsoft.Json.JsonProperty("JsonPath", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string JsonPath { get; set; }

        /// <summary>
        /// TableName is written under the key Table and has no null handling, so it follows the
        /// serializer's default.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Table")]
        public string TableName { get; set; }

        [Newtonsoft.Json.JsonProperty("Encrypt", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Encrypt { get; set; }

        [Newtonsoft.Json.JsonProperty("TrustServerCertificate", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string TrustServerCertificate { get; set; }
    }
}
