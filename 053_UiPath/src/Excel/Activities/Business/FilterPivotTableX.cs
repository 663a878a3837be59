/*
 * Applies or clears a value filter on one field of an existing pivot table. At design time,
 * CacheMetadata requires a column name expression and a FilterArgument, and lets the
 * FilterArgument validate and register its own arguments. At run time, ExecuteAsync evaluates each
 * basic filter into a list of strings. It then checks the table reference, the column name and,
 * unless the filter is being cleared, that values exist. On a thread-pool task it confirms the
 * table exists by name on its worksheet, activates that sheet and applies the filter.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Business.Filter;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business;

[ToolboxItemFilter("Modern")]
[ToolboxItemFilter("Business")]
public class FilterPivotTableX : ExcelBusinessActivity
{
    /// <summary>
    /// Gets or sets the input pivot table to apply the filter on
    /// </summary>
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.FilterPivotTableDisplayName))]
    [RequiredArgument]
    public InArgument<IPivotTableRef> Table { get; set; }

    /// <summary>
    /// Gets or sets the column name on which the filter is applied
    /// </summary>
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.FilterX_ColumnName))]
    public InArgument<string> ColumnName { get; set; }

    /// <summary>
    /// Gets or sets the argument that contains the filters argument
    /// </summary>
    [Browsable(false)]
    public FilterArgument FilterArgument { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the existing filter should be cleared
    /// </summary>
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.FilteX_ClearFilterDisplayName))]
    public bool ClearFilter { get; set; }

    protected override void CacheMetadata(CodeActivityMetadata metadata)
    {
        base.CacheMetadata(metadata);
        ValidateFilterArguments(metadata);
    }

    protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
    {
        var pivotTable = Table.Get(context);
        var columnName = ColumnName.Get(context);
        // Each basic filter is an argument evaluated in this context. If FilterArgument or its
        // BasicFilters list is null, values is null.
        var values = FilterArgument?.BasicFiltersArgument.BasicFilters?.Select(x => x.Get(context)).ToList();

        FilterPivotTableX.CheckParameters(pivotTable, columnName, values, ClearFilter);

        await Task.Run(() =>
        {
            FilterPivotTableInternal(pivotTable, columnName, values, ClearFilter);
        }, cancellationToken);

        return _ => { };
    }

    internal static void CheckParameters(IPivotTableRef pivotTable, string columnName, System.Collections.Generic.IEnumerable<string> values, bool clearFilter)
    {
        // The table needs an address, a worksheet and a parent workbook. The null-conditionals
        // send a null pivotTable into this same error.
        if (pivotTable?.Address == null || pivotTable?.Worksheet == null || pivotTable.AsInternal().Parent == null)
        {
            throw new ArgumentNullException(Resources.InvalidPivotTable);
        }

        if (columnName.IsNullOrEmpty())
        {
            throw new ArgumentNullException(Resources.FilterX_ColumnNameRequired);
        }

        // Clearing alone needs no values; otherwise at least one filter value is required.
        if (!clearFilter && !values.Any())
        {
            throw new ArgumentNullException(Resources.ProvideAtLeastOneFilter);
        }
    }

    internal static void FilterPivotTableInternal(IPivotTableRef pivotTable, string columnName, System.Collections.Generic.IEnumerable<string> values, bool clearFilter)
    {
        var workbook = pivotTable.AsInternal().Parent.GetWorkbook();
        // Existence is checked by table name on the referenced worksheet first. A reference to a
        // missing table therefore fails with the name and sheet in the message rather than inside
        // the filter call.
        if (!workbook.PivotTableOperations.PivotTableExists(pivotTable.TableName, pivotTable?.Worksheet))
        {
            throw new ArgumentException(string.Format(Resources.PivotTableNotFound, pivotTable.TableName, pivotTable?.Worksheet));
        }

        ((Workbook)workbook).SetSheet(pivotTable?.Worksheet, false);
        ((Workbook)workbook).FilterPivotTable(pivotTable.TableName, columnName, values, clearFilter);
    }

    private void ValidateFilterArguments(CodeActivityMetadata metadata)
    {
        // The column name is checked by its Expression because its value is only known at run
        // time. When FilterArgument is missing an error is added, and the null-conditional calls
        // below are skipped.
        if (ColumnName?.Expression == null)
        {
            metadata.AddValidationError(Resources.FilterX_ColumnNameRequired);
        }

        if (FilterArgument == null)
        {
            metadata.AddValidationError(Resources.ProvideAtLeastOneFilter);
        }

        FilterArgument?.Validate(metadata);
        // The filter's own arguments must be registered in the metadata so the Get calls in
        // ExecuteAsync can evaluate them.
        FilterArgument?.RegisterArguments(metadata);
    }
}
