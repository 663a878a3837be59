namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Defines List of tables for given service instance
    /// </summary>
    public partial class OptionalServiceTablesDto
    {
        /// <summary>
        /// Initializes a new instance of the OptionalServiceTablesDto class.
        /// </summary>
        public OptionalServiceTablesDto()
        {
          // Both table lists start null, so callers must check before iterating.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the OptionalServiceTablesDto class.
        /// </summary>
        public OptionalServiceTablesDto(IList<TableDto> tables = default(IList<TableDto>), IList<TableDto> logicalReferencedCoreTables = default(IList<TableDto>))
        {
            // The lists are kept by reference as given.
            Tables = tables;
            LogicalReferencedCoreTables = logicalReferencedCoreTables;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Holds the service's own tables; logicalReferencedCoreTables is a separate list under its
        /// own key.
        /// </summary>
        [JsonProperty(PropertyName = "tables")]
        public IList<TableDto> Tables { get; set; }

        [JsonProperty(PropertyName = "logicalReferencedCoreTables")]
        public IList<TableDto> LogicalReferencedCoreTables { get; set; }

    }
}
