using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    /// <summary>
    /// A cube as returned by the `elasticubeByOid` query.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Elasticube
    {
        /// <summary>
        /// Gets or sets the OID of the elasticube.
        /// </summary>
        /// <value>
        /// The OID of the elasticube.
        /// </value>
        [Newtonsoft.Json.JsonProperty("oid")]
        public string Oid { get; set; }

        /// <summary>
        /// Gets or sets the title of the elasticube.
        /// </summary>
        /// <value>
        /// The title of the elasticube.
        /// </value>
        [Newtonsoft.Json.JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the elasticube type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the relations.
        /// </summary>
        /// <value>
        /// The relations.
        /// </value>
        [Newtonsoft.Json.JsonProperty("relations")]
        public JArray Relations { get; set; }

        /// <summary>
        /// Gets or sets the datasets.
        /// </summary>
        /// <value>
        /// The datasets.
        /// </value>
        [Newtonsoft.Json.JsonProperty("datasets")]
        public Dataset[] Datasets { get; set; }

        /// <summary>
        /// Gets or sets the type of the relation.
        /// </summary>
        /// <value>
        /// The type of the relation.
        /// </value>
        [Newtonsoft.Json.JsonProperty("relationType")]
        public string RelationType { get; set; }

        /// <summary>
        /// Gets or sets the last build time.
        /// </summary>
        /// <value>
        /// The last build time.
        /// </value>
        [Newtonsoft.Json.JsonProperty("lastBuildTime")]
        public string LastBuildTime { get; set; }

        /// <summary>
        /// Gets or sets the last publish time.
        /// </summary>
        /// <value>
        /// The last publish time.
        /// </value>
        [Newtonsoft.Json.JsonProperty("lastPublishTime")]
        public string LastPublishTime { get; set; }
    }
}
