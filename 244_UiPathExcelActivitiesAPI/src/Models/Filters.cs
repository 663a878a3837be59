using System.Collections.Generic;

namespace UiPath.Excel.Activities.API.Models;

/// <summary>
/// Represents the options for applying or clearing a filter on a column.
/// </summary>
public class FilterOptions
{
    /// <summary>
    /// The column name to apply the filter on.
    /// </summary>
    public string ColumnName { get; set; }

    /// <summary>
    /// Specifies whether to clear the filter.
    /// </summary>
    public bool ClearFilter { get; set; }

    /// <summary>
    /// The filter configuration.
    /// </summary>
    public IFilter Filter { get; set; }
}

/// <summary>
/// Represents a basic filter.
/// </summary>
public class BasicFilter : IFilter
{
    /// <summary>
    /// The filter values.
    /// </summary>
    public List<string> Values { get; set; } = new List<string>();
}

/// <summary>
/// Represents an advanced filter configuration.
/// </summary>
public class AdvancedFilter : IFilter
{
    /// <summary>
    /// The filter operator to combine the results of criteria1 and criteria2 expression filters.
    /// </summary>
    public LogicalOperator Operator { get; set; }

    /// <summary>
    /// The first criterion relation.
    /// </summary>
    public ExcelFilterOperator Condition1 { get; set; }

    /// <summary>
    /// The value to filter by in the first criterion.
    /// </summary>
    public string Value1 { get; set; }

    /// <summary>
    /// The second criterion relation.
    /// </summary>
    public ExcelFilterOperator Condition2 { get; set; }

    /// <summary>
    /// The value to filter by in the second criterion.
    /// </summary>
    public string Value2 { get; set; }
}
