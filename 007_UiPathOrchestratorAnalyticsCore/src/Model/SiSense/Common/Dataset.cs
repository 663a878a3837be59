using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    /// <summary>
    /// Represents a dataset of an elasticube
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Dataset
    {
        /// <summary>
        /// Gets or sets the dataset id
        /// </summary>
        /// <value>
        /// The dataset id
        /// </value>
        [Newtonsoft.Json.JsonProperty("_id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the dataset name
        /// </summary>
        /// <value>
        /// The dataset name
        /// </value>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the dataset OID
        /// </summary>
        /// <value>
        /// The dataset oid
        /// </value>
        [Newtonsoft.Json.JsonProperty("oid")]
        public string Oid { get; set; }

        /// <summary>
        /// Gets or sets the dataset type
        /// </summary>
        /// <value>
        /// The dataset type
        /// </value>
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the dataset schema
        /// </summary>
        /// <value>
        /// The dataset schema
        /// </value>
        [Newtonsoft.Json.JsonProperty("schema")]
        public DatasetSchema Schema { get; set; }

        /// <summary>
        /// Gets or sets the full name
        /// </summary>
        /// <value>
        /// The full name
        /// </value>
        [Newtonsoft.Json.JsonProperty("fullname")]
        public string Fullname { get; set; }

        /// <summary>
        /// Gets or sets the dataset connection
        /// </summary>
        /// <value>
        /// The dataset connection
        /// </value>
        [Newtonsoft.Json.JsonProperty("connection")]
        public DatasetConnection Connection { get; set; }
    }
}
