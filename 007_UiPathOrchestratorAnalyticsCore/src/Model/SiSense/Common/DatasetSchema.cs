using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    /// <summary>
    /// Holds the dataset's tables as the base `Table` type. Fields that exist only on
    /// `DatasetTable` are not bound here.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DatasetSchema
    {
        /// <summary>
        /// Gets or sets the tables.
        /// </summary>
        /// <value>
        /// The tables.
        /// </value>
        [Newtonsoft.Json.JsonProperty("tables")]
        public List<Table> Tables { get; set; }
    }
}
