using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    /// <summary>
    /// Base table shape. Every property is given `Order = -100`, so these keys are written before
    /// the fields of derived types such as `DatasetTable`.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Table
    {
        /// <summary>
        /// Gets or sets the OID.
        /// </summary>
        /// <value>
        /// The OID.
        /// </value>
        [Newtonsoft.Json.JsonProperty("oid", Order = -100)]
        public string Oid { get; set; }

        /// <summary>
        /// Gets or sets the ID of the table
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        [Newtonsoft.Json.JsonProperty("id", Order = -100)]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the table name
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Newtonsoft.Json.JsonProperty("name", Order = -100)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the table
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [Newtonsoft.Json.JsonProperty("type", Order = -100, DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the table columns
        /// </summary>
        /// <value>
        /// The columns.
        /// </value>
        [Newtonsoft.Json.JsonProperty("columns", Order = -100)]
        public List<Column> Columns { get; set; }

        /// <summary>
        /// Gets or sets a hidden flag of the table
        /// </summary>
        /// <value>
        ///   <c>true</c> if hidden; otherwise, <c>false</c>.
        /// </value>
        [Newtonsoft.Json.JsonProperty("hidden", Order = -100)]
        public bool Hidden { get; set; }
    }
}
