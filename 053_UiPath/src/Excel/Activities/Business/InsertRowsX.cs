/*
 * Inserts a given number of rows into a worksheet range or table at its start, its end, or a
 * chosen position. CacheMetadata reports a design-time error when Specific has no index
 * expression. ExecuteAsync rejects invalid ranges and non-positive counts, then runs
 * InsertRowsInteral inside Task.Run. InsertRowsInteral turns the position into a nullable row
 * index and checks it against the range's row count. It then sends table references to table row
 * insertion and everything else to range row insertion.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business;

[ToolboxItemFilter("Modern")]
[ToolboxItemFilter("Business")]
public class InsertRowsX : ExcelBusinessActivity
{
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertRowsX_SourceRange))]
    [RequiredArgument]
    public InArgument<IReadWriteRangeRef> Range { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertRowsX_NbOfRows))]
    [RequiredArgument]
    public InArgument<int> NbOfRows { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertRowsX_InsertPosition))]
    public InsertRowPosition InsertPosition { get; set; } = InsertRowPosition.End;

    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.InsertRowsX_SpecificIndex))]
    public InArgument<int> SpecificIndex { get; set; }

    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.InsertRowsX_HasHeaders))]
    public bool HasHeaders { get; set; } = true;

    protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
        AsyncCodeActivityContext context,
        CancellationToken cancellationToken)
    {
        var range = Range.Get(context);
        var nbOfRows = NbOfRows.Get(context);

        CheckParameters(range, nbOfRows);

        var specificIndex = SpecificIndex.Get(context);

        await Task.Run(() => InsertRowsInteral(range, nbOfRows, InsertPosition, specificIndex, HasHeaders),
                                    cancellationToken);

        return _ => { };
    }

    internal static void CheckParameters(IReadWriteRangeRef range, int nbOfRows)
    {
        if (!ExcelActivityArgumentHelper.IsValidRange(range))
        {
            throw new ArgumentNullException(Resources.InvalidRangeException);
        }

        // Zero and negative counts both throw, so at least one row is always requested.
        if (nbOfRows <= 0)
        {
            throw new ArgumentException(
                Resources.InsertRowsX_NbOfRows_ValidationError,
                Resources.InsertRowsX_NbOfRows);
        }
    }

    internal static void InsertRowsInteral(IReadWriteRangeRef range, int nbOfRows, InsertRowPosition insertPosition, int index, bool hasHeaders)
    {
        var position = GetInsertPosition(insertPosition, index);
        var workbook = range.AsInternal().Parent.GetWorkbook();
        workbook.SetSheet(range.Worksheet);
        // Only a whole-sheet reference inserted at the end reads metadata with the extra true
        // argument. Every other case uses the two-argument lookup.
        ExcelMetadata metadata = range is ISheetRef && insertPosition == InsertRowPosition.End
            ? workbook.MetadataOperations.GetExcelMetadataForRange(range.Address, range.Worksheet, true)
            : workbook.MetadataOperations.GetExcelMetadataForRange(range.Address, range.Worksheet);
        // End yields null and skips this check. Otherwise the index must lie between 1 and
        // NumberOfRows; for example, with 10 rows index 10 passes, while 0 or 11 throws
        // IndexOutOfRangeException.
        if (position != null)
        {
            if ((position < 1) || (position > metadata.NumberOfRows))
            {
                throw new IndexOutOfRangeException(Resources.InsertRowsX_IndexOutOfRangeException);
            }
        }

        // A table insert needs both an ITableRef and a non-null TableName. The position is passed
        // unchanged, with null standing for the end, and HasHeaders is not applied.
        if (range is ITableRef tableRef && tableRef.TableName != null)
        {
            workbook.RowOperations.InsertTableRows(tableRef.TableName, nbOfRows, position);
        }
        else
        {
            // With headers the index shifts by one, so Start's 1 becomes 2 and the header row is
            // skipped. Adding to a null int? still gives null, so End keeps meaning the end.
            workbook.RowOperations.InsertRangeRows(metadata.Address, nbOfRows, position + (hasHeaders ? 1 : 0));
        }
    }

    protected override void CacheMetadata(CodeActivityMetadata metadata)
    {
        base.CacheMetadata(metadata);

        // A Specific position with no SpecificIndex argument, or one without an expression, is
        // reported during metadata caching, before any run.
        if (InsertPosition == InsertRowPosition.Specific && (SpecificIndex == null || SpecificIndex.Expression == null))
        {
            metadata.AddValidationError(Resources.InsertRowsX_SpecficIndex_ValidationError);
        }
    }

    /// <summary>
    /// Start maps to row 1, End maps to null, and Specific maps to the caller's index. Any other
    /// enum value throws ArgumentException.
    /// </summary>
    private static int? GetInsertPosition(InsertRowPosition rowPosition, int specificIndex)
    {
        switch (rowPosition)
        {
            case InsertRowPosition.Start:
                return 1;
            case InsertRowPosition.End:
                return null;
            case InsertRowPosition.Specific:
                return specificIndex;
            default:
                throw new ArgumentException(Resources.InsertRowsX_InsertPosition);
        }
    }
}
