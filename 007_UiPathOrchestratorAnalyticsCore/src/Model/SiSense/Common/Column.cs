using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    /// <summary>
    /// Represents a dataset column
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Column
    {
        /// <summary>
        /// Gets or sets the column id
        /// </summary>
        /// <value>
        /// The column id
        /// </value>
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the column name
        /// </summary>
        /// <value>
        /// The column name
        /// </value>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the column type
        /// </summary>
        /// <value>
        /// The column type
        /// </value>
        [Newtonsoft.Json.JsonProperty("type")]
        public int Type { get; set; }

        /// <summary>
        /// Gets or sets the size
        /// </summary>
        /// <value>
        /// The size
        /// </value>
        [Newtonsoft.Json.JsonProperty("size")]
        public int? Size { get; set; }

        /// <summary>
        /// Gets or sets the scale
        /// </summary>
        /// <value>
        /// The scale
        /// </value>
        [Newtonsoft.Json.JsonProperty("scale")]
        public int? Scale { get; set; }

        /// <summary>
        /// Gets or sets the precision
        /// </summary>
        /// <value>
        /// The precision
        /// </value>
        [Newtonsoft.Json.JsonProperty("precision")]
        public int? Precision { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Column"/> is hidden.
        /// </summary>
        /// <value>
        ///   <c>true</c> if hidden; otherwise, <c>false</c>.
        /// </value>
        [Newtonsoft.Json.JsonProperty("hidden")]
        public bool Hidden { get; set; }

        /// <summary>
        /// Gets or sets the column OID
        /// </summary>
        /// <value>
        /// The column oid
        /// </value>
        [Newtonsoft.Json.JsonProperty("oid", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Oid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Column"/> is indexed
        /// </summary>
        /// <value>
        ///   <c>true</c> if indexed; otherwise, <c>false</c>.
        /// </value>
        [Newtonsoft.Json.JsonProperty("indexed", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool Indexed { get; set; }

        /// <summary>
        /// Gets or sets the column description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [Newtonsoft.Json.JsonProperty("description", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Description { get; set; }
    }
}
