using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    /// <summary>
    /// Represents the tables inside a dataset
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DatasetTable : Table
    {
        /// <summary>
        /// Gets or sets the build behavior
        /// </summary>
        /// <value>
        /// The build behavior
        /// </value>
        [Newtonsoft.Json.JsonProperty("buildBehavior")]
        public TableBuildBehavior BuildBehavior { get; set; }

        /// <summary>
        /// Gets or sets the config options.
        /// </summary>
        /// <value>
        /// The config options.
        /// </value>
        [Newtonsoft.Json.JsonProperty("configOptions")]
        public DatasetTableConfigOptions ConfigOptions { get; set; }

        /// <summary>
        /// Gets or sets the tuple transformations.
        /// </summary>
        /// <value>
        /// The tuple transformations.
        /// </value>
        [Newtonsoft.Json.JsonProperty("tupleTransformations")]
        public List<string> TupleTransformations { get; set; }
    }
}
