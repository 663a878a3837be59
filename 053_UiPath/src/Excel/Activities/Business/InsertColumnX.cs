/*
 * Inserts one column next to a named column, either in a plain worksheet range or in an Excel
 * table, and can also write a header and apply a cell format. ExecuteAsync reads the arguments,
 * rejects bad ones through CheckParams, then runs InsertColumnInternal inside Task.Run.
 * InsertColumnInternal selects the range's sheet first, then branches. A range that converts to a
 * table reference goes through the table column operations with a table-relative index. Every
 * other range gets a whole sheet column inserted at an absolute index. Both paths build their
 * format text with the workbook's own separators.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business;

[ToolboxItemFilter("Modern")]
[ToolboxItemFilter("Business")]
public class InsertColumnX : ExcelBusinessActivity
{
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertColumnX_Range))]
    [RequiredArgument]
    public InArgument<IReadWriteRangeRef> Range { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertColumnX_RelativeColumnName))]
    [RequiredArgument]
    public InArgument<string> RelativeColumnName { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertColumnX_WhereToInsert))]
    [RequiredArgument]
    public ColumnRelativePosition RelativePosition { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertColumnX_NewColumnName))]
    public InArgument<string> NewColumnName { get; set; }

    /// <summary>
    /// Hidden from the property grid; when it is null, neither insert path applies a format.
    /// </summary>
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertColumnX_FormatDisplayName))]
    [Browsable(false)]
    public ICellFormat ColumnFormat { get; set; }

    /// <summary>
    /// Passed only to the column-name lookup for plain ranges; table inserts do not use it.
    /// </summary>
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.InsertColumnX_HasHeadersDisplayName))]
    public bool HasHeaders { get; set; } = true;

    protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
        AsyncCodeActivityContext context,
        CancellationToken cancellationToken)
    {
        var range = Range.Get(context);
        var columnName = RelativeColumnName.Get(context);
        var newColumnHeader = NewColumnName.Get(context);

        CheckParams(range, columnName);

        await Task.Run(
            () => InsertColumnInternal(
                range,
                columnName,
                RelativePosition,
                HasHeaders,
                newColumnHeader,
                ColumnFormat),
            cancellationToken);

        // There are no output arguments, so the resume callback does nothing.
        return _ => { };
    }

    /// <summary>
    /// An empty column name is rejected the same way as null; whether the range is acceptable is
    /// left to IsValidRange.
    /// </summary>
    internal static void CheckParams(IReadWriteRangeRef range, string columnName)
    {
        if (!ExcelActivityArgumentHelper.IsValidRange(range))
        {
            throw new ArgumentNullException(Resources.InvalidRangeException);
        }

        if (columnName.IsNullOrEmpty())
        {
            throw new ArgumentNullException(Resources.ColumnDoesNotExist);
        }
    }

    internal static void InsertColumnInternal(
        IReadWriteRangeRef range,
        string columnName,
        ColumnRelativePosition position,
        bool hasHeaders,
        string newColumnHeader,
        ICellFormat columnFormat)
    {
        var workbook = range.AsInternal().Parent.GetWorkbook();
        // AddRemoveColumns and WriteCell take no sheet argument, so the range's worksheet is
        // selected before either of them runs.
        workbook.SetSheet(range.Worksheet);

        if (range.TryConvertToTableRef(out var tableRef))
        {
            // Tables use an index relative to the table, while the else branch uses an absolute
            // sheet index, which is why the position adjustments in the two helpers differ.
            var columnIndex = tableRef.GetRelativeColumnIndexFromColumnName(columnName);
            InsertColumnInTable(newColumnHeader,
                workbook,
                columnIndex,
                tableRef.TableName,
                position,
                columnFormat);
        }
        else
        {
            // The metadata supplies RowStart, the row where InsertColumnInRange writes the new
            // header.
            var metadata = workbook.MetadataOperations.GetExcelMetadataForRange(range.Address, range.Worksheet);
            var columnIndex = range.GetAbsoluteColumnIndexFromColumnName(hasHeaders, columnName, workbook);
            InsertColumnInRange(range, newColumnHeader, workbook, columnIndex, metadata, position, columnFormat);
        }
    }

    private static void InsertColumnInRange(
        IReadWriteRangeRef range,
        string newColumnHeader,
        IExtendedWorkbook workbook,
        int columnIndex,
        ExcelMetadata metadata,
        ColumnRelativePosition position,
        ICellFormat columnFormat)
    {
        // Example: if the named column is found at index 3, After inserts at 4, right beside it,
        // while Before keeps 3 and inserts at the named column's own index.
        if (position == ColumnRelativePosition.After) columnIndex = columnIndex + 1;
        workbook.AddRemoveColumns(columnIndex, 1, true);
        var columnIndexName = ExcelUtilities.ConvertColumnIndexToColumnLetter(columnIndex);

        // A null, empty or whitespace-only header is skipped, which leaves the new column without
        // a header.
        if (!string.IsNullOrWhiteSpace(newColumnHeader))
        {
            workbook.WriteCell($"{columnIndexName}{metadata.RowStart}", newColumnHeader);
        }

        if (columnFormat != null)
        {
            // The format covers the entire sheet column, for example "D:D", not just the rows of
            // the range, and it carries the UseLocal flag of the format.
            workbook.SetFormat(
                range.Worksheet,
                columnIndexName + ":" + columnIndexName,
                columnFormat.ToExcelString(new ExcelFormatParameters(
                            workbook.DecimalSeparator,
                            workbook.ThousandsSeparator)),
                        columnFormat.UseLocal);
        }
    }

    private static void InsertColumnInTable(
        string newColumnHeader,
        IExtendedWorkbook workbook,
        int columnIndex,
        string tableName,
        ColumnRelativePosition position,
        ICellFormat columnFormat)
    {
        // For tables the adjustment runs the other way: After keeps the found index, and Before
        // subtracts one, so a relative index of 2 becomes 1.
        if (position == ColumnRelativePosition.Before) columnIndex = columnIndex - 1;
        workbook.ColumnOperations.InsertColumn(
            tableName,
            newColumnHeader,
            columnIndex);

        if (columnFormat != null)
        {
            // The table column is addressed by newColumnHeader, so the format goes to the column
            // carrying that header. UseLocal is not passed on this path.
            workbook.ColumnOperations.SetTableColumnFormat(
                            tableName,
                            newColumnHeader,
                            columnFormat.ToExcelString(new ExcelFormatParameters(
                                workbook.DecimalSeparator,
                                workbook.ThousandsSeparator)));
        }
    }
}
