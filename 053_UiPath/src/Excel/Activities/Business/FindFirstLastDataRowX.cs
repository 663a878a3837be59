/*
 * Finds the first and last data rows of one column within a range and returns them as output row
 * indexes. ExecuteAsync reads Range and ColumnName and checks them with CheckParams. It then runs
 * FindFirstLastDataRowInternal on a worker task, stores the pair in locals, and writes them to
 * FirstRowIndex and LastRowIndex in the completion delegate. The internal method turns the column
 * into an absolute data address according to whether the range is a table, a pivot table or a
 * plain range. The workbook's range operations then scan that address using the offsets, the
 * blank-row limit, the visibility option and the last-row setting.
 */
using UiPath.Excel.Activities.Properties;
using System.Threading.Tasks;
using UiPath.Excel.Activities.QuickHandle;
using System.Activities;
using System.ComponentModel;
using System;
using System.Threading;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// HasHeaders is consulted only for plain ranges. Table and pivot table ranges look up the
    /// column through their own address methods, which do not take it.
    /// </summary>
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class FindFirstLastDataRowX : ExcelBusinessActivity
    {
        #region Constructors

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the excel range to search in.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.FindFirstLastDataRowX_SourceRangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadRangeRef> Range { get; set; }

        /// <summary>
        /// Gets or sets the column name.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.FindFirstLastDataRowX_ColumnNameDisplayName))]
        [RequiredArgument]
        public InArgument<string> ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the offset for the first row.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.FindFirstLastDataRowX_FirstRowOffsetDisplayName))]
        public int FirstRowOffset { get; set; }

        /// <summary>
        /// Gets or sets the offset for the last row.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.FindFirstLastDataRowX_LastRowOffsetDisplayName))]
        public int LastRowOffset { get; set; }

        /// <summary>
        /// Gets or sets the number of blank rows to skip. 1 blank row means stop at the first blank row found.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.FindFirstLastDataRowX_BlankRowsToSkipDisplayName))]
        public int BlankRowsToSkip { get; set; } = 1;

        /// <summary>
        /// Gets or sets if the first row contains column names or data.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.FindFirstLastDataRowX_HasHeadersDisplayName))]
        public bool HasHeaders { get; set; } = true;

        /// <summary>
        /// Gets or sets how the last row is determined.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.Activity_FindFirstLastDataRow_Property_ConfigureLastRowAs_Name))]
        public LastRowConfiguration ConfigureLastRowAs { get; set; }

        /// <summary>
        /// Gets or sets if only visible rows are taken into account.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.FindFirstLastDataRowX_VisibleRowsOnlyDisplayName))]
        public bool VisibleRowsOnly { get; set; } = false;

        /// <summary>
        /// Gets or sets the first row index.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.FindFirstLastDataRowX_FirstRowIndexDisplayName))]
        public OutArgument<int> FirstRowIndex { get; set; }

        /// <summary>
        /// Gets or sets the last row index.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.FindFirstLastDataRowX_LastRowIndexDisplayName))]
        [RequiredArgument]
        public OutArgument<int> LastRowIndex { get; set; }
        #endregion


        #region Protected Methods

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var range = Range.Get(context);
            var columnName = ColumnName.Get(context);
            // Validation runs before any workbook work is started, so an invalid range or an empty
            // column name fails without queuing the worker task.
            CheckParams(range, columnName);
            // These locals carry the results from the worker task to the completion delegate,
            // because the outputs are set only there, on the completion context.
            var firstRow = -1;
            var lastRow = -1;
            await Task.Run(() => {
                var result = FindFirstLastDataRowInternal(range, columnName, HasHeaders, VisibleRowsOnly, FirstRowOffset, LastRowOffset, BlankRowsToSkip, ConfigureLastRowAs);
                firstRow = result.Item1;
                lastRow = result.Item2;
            }, cancellationToken);

            // Both output indexes are set together from the tuple returned by the internal method,
            // in the order first row, then last row.
            return (ctx) => {
                FirstRowIndex.Set(ctx, firstRow);
                LastRowIndex.Set(ctx, lastRow);
            };
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Shared by ExecuteAsync and any direct caller of the internal method. An empty or null
        /// column name is reported with the ColumnDoesNotExist message.
        /// </summary>
        internal static void CheckParams(IReadRangeRef range, string columnName)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(range))
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }

            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException(Resources.ColumnDoesNotExist);
            }
        }

        /// <summary>
        /// Returns the pair exactly as GetFirstLastRowIndex computes it. The only adjustment made
        /// here is clamping a negative blankRowsToSkip.
        /// </summary>
        internal static (int firstRow, int lastRow) FindFirstLastDataRowInternal(IReadRangeRef range, string columnName, bool hasHeaders, bool visibleRowsOnly, int firstRowOffset, int lastRowOffset, int blankRowsToSkip,
                                                                LastRowConfiguration configureLastRowAs)
        {
            var internalRange = range.AsInternal();
            var workbook = internalRange.Parent.GetWorkbook();
            // Makes the range's worksheet current before the address lookups below, which all
            // receive the workbook.
            workbook.SetSheet(range.Worksheet, false);
            string address;
            // The range type picks how the column name is resolved. Table and PivotTable cast the
            // range to their specific interfaces; every other type uses the generic column lookup,
            // which honors hasHeaders.
            switch (internalRange.RangeType)
            {
                case ExcelRangeType.Table:
                    {
                        address = (range as ITableRef).GetAbsoluteDataAddressForTableColumn(columnName, workbook);
                    }
                    break;
                case ExcelRangeType.PivotTable:
                    {
                        address = (range as IPivotTableRef).GetAbsoluteDataAddressForPivotTableColumn(columnName, workbook);
                    }
                    break;
                default:
                    {
                        address = range.GetAbsoluteDataAddressForRangeColumn(columnName, hasHeaders, workbook);
                    }
                    break;
            }
            // A negative skip count is clamped to zero, so for example -3 is passed on as 0.
            // Positive values pass through unchanged.
            if (blankRowsToSkip < 0)
            {
                blankRowsToSkip = 0;
            }
            // The offsets are handed to the workbook as they are. How they shift the first and
            // last indexes is decided by GetFirstLastRowIndex, not here.
            return workbook.RangeOperations.GetFirstLastRowIndex(range.Worksheet, address, blankRowsToSkip, firstRowOffset, lastRowOffset, visibleRowsOnly, configureLastRowAs);
        }
        #endregion
    }
}
