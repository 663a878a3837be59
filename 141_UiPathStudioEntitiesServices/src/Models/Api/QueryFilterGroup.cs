using System.Collections.Generic;

namespace UiPath.Studio.Entities.Models.Api
{
    /// <summary>
    /// How the filters of a group are joined.
    /// </summary>
    public enum LogicalOperator
    {
        And,
        Or
    }

    /// <summary>
    /// One condition of an entity query: a field compared with a value.
    /// </summary>
    public class QueryFilter
    {
        public string FieldName { get; set; }

        public string Operator { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Filters and groups of filters joined by one logical operator.
    /// </summary>
    public class QueryFilterGroup
    {
        public LogicalOperator LogicalOperator { get; set; }

        public List<QueryFilter> QueryFilters { get; set; }

        public List<QueryFilterGroup> FilterGroups { get; set; }
    }
}
