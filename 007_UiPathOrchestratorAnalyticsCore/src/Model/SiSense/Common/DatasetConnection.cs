using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    /// <summary>
    /// A dataset's connection as exchanged with the cube server. `Parameters` is kept as raw JSON
    /// so that different providers can carry different keys.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DatasetConnection
    {
        public DatasetConnection()
        {
        }

        /// <summary>
        /// `JObject.FromObject` applies the `JsonProperty` settings of
        /// `DatasetConnectionParameters`. Null-ignored values such as `CubeId` or `Table` therefore
        /// do not appear as keys in `Parameters`.
        /// </summary>
        public DatasetConnection(DatasetConnectionParameters parameters)
        {
            Parameters = JObject.FromObject(parameters);
        }

        /// <summary>
        /// Gets or sets the connection ID
        /// </summary>
        /// <value>
        /// The connection ID
        /// </value>
        [Newtonsoft.Json.JsonProperty("id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the connection provider
        /// </summary>
        /// <value>
        /// The connection provider
        /// </value>
        [Newtonsoft.Json.JsonProperty("provider")]
        public string Provider { get; set; }

        /// <summary>
        /// Gets or sets the dataset database schema name
        /// </summary>
        /// <value>
        /// The database schema name
        /// </value>
        [Newtonsoft.Json.JsonProperty("schema")]
        public string Schema { get; set; }

        /// <summary>
        /// Gets or sets the connection timeout
        /// </summary>
        /// <value>
        /// The timeout
        /// </value>
        [JsonProperty("timeout",  DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Timeout { get; set; }

        /// <summary>
        /// Gets or sets the name of the file
        /// </summary>
        /// <value>
        /// The name of the file
        /// </value>
        [Newtonsoft.Json.JsonProperty("fileName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the auto refresh
        /// </summary>
        /// <value>
        /// The auto refresh
        /// </value>
        [Newtonsoft.Json.JsonProperty("autoRefresh", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AutoRefresh { get; set; }

        /// <summary>
        /// Gets or sets the refresh rate
        /// </summary>
        /// <value>
        /// The refresh rate
        /// </value>
        [Newtonsoft.Json.JsonProperty("refreshRate", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string RefreshRate { get; set; }

        /// <summary>
        /// Gets or sets the result limit
        /// </summary>
        /// <value>
        /// The result limit
        /// </value>
        [Newtonsoft.Json.JsonProperty("resultLimit", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ResultLimit { get; set; }

        /// <summary>
        /// Gets the parameters
        /// </summary>
        /// <value>
        /// The parameters
        /// </value>
        [Newtonsoft.Json.JsonProperty("parameters")]
        public JObject Parameters { get; set; }

        /// <summary>
        /// Gets the UI parameters
        /// </summary>
        /// <value>
        /// The UI parameters
        /// </value>
        [Newtonsoft.Json.JsonProperty("uiParams", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public JObject UiParams { get; set; }

        /// <summary>
        /// Kept as raw JSON so that options the model does not define still survive a read followed
        /// by a write.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("globalTableConfigOptions", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public JObject GlobalTableConfigOptions { get; set; }
    }
}
