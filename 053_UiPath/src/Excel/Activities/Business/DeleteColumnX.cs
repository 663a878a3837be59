/*
 * Deletes columns from a worksheet range, chosen by table column, by header name, or by column
 * addresses parsed from the name text. ExecuteAsync checks for a valid range and a non-empty
 * column name, then runs DeleteColumnInternal on a worker thread. That method makes the range's
 * worksheet current and takes one of three paths. A table-backed range deletes through the table.
 * A range with headers resolves the name to a single column index. A range without headers turns
 * the text into column spans and removes every column they cover.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern"), ToolboxItemFilter("Business")]
    public class DeleteColumnX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DeleteColumnX_SourceRangeDescription")]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> Range { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("DeleteColumnX_HasHeadersDisplayName")]
        public bool HasHeaders { get; set; } = true;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DeleteColumnX_ColumnNameDisplayName")]
        [RequiredArgument]
        public InArgument<string> ColumnName { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var range = Range.Get(context);
            var columnName = ColumnName.Get(context);
            CheckParams(range, columnName);

            await Task.Run(() =>
            {
                DeleteColumnInternal(range, columnName, HasHeaders);
            }, cancellationToken);

            return _ => { };
        }

        internal static void CheckParams(IReadWriteRangeRef range, string columnName)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(range))
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.InvalidRangeException);
            }

            if (columnName.IsNullOrEmpty())
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.ColumnDoesNotExist);
            }
        }

        /// <summary>
        /// SetSheet is called before any path, so the index-based removals below act on the range's
        /// worksheet.
        /// </summary>
        internal static void DeleteColumnInternal(IReadWriteRangeRef range, string columnName, bool hasHeaders)
        {
            var excelProcess = range.AsInternal().Parent.GetWorkbook();
            ((Workbook)excelProcess).SetSheet(range.Worksheet);
            // A table-backed range returns here, so HasHeaders has no effect for tables.
            if (range.TryConvertToTableRef(out var tableRef))
            {
                excelProcess.ColumnOperations.DeleteColumn(tableRef.TableName, columnName);
                return;
            }

            if (hasHeaders)
            {
                // Exactly one column is removed, at the index resolved from the header name.
                var columnIndex = range.GetAbsoluteColumnIndexFromColumnName(hasHeaders, columnName, excelProcess);
                ((Workbook)excelProcess).AddRemoveColumns(columnIndex, 1, false);
            }
            else
            {
                List<int> allIndexesToDelete = new List<int>();
                var columnOnlyRanges = ExcelUtilities.GetColumnOnlyAddresses(columnName);

                foreach (var column in columnOnlyRanges)
                {
                    var startColumnIndex = range.GetAbsoluteColumnIndexFromColumnName(hasHeaders, column.Start, excelProcess);
                    var endColumnIndex = range.GetAbsoluteColumnIndexFromColumnName(hasHeaders, column.End, excelProcess);

                    // Spans are normalised with Min and Abs, so a span of 3 to 1 adds 1, 2, 3.
                    // Overlapping spans can add the same index twice; it is deleted once below.
                    allIndexesToDelete.AddRange(Enumerable.Range(Math.Min(startColumnIndex, endColumnIndex), Math.Abs(endColumnIndex - startColumnIndex) + 1));
                }

                // Distinct drops repeated indexes, and descending order deletes from right to
                // left, so a removal never shifts an index still waiting. Example: spans yielding
                // 2, 3, 5 and 3 delete columns 5, 3 and 2, in that order.
                foreach (var columnIndexToDelete in allIndexesToDelete.Distinct().OrderByDescending(s => s))
                {
                    ((Workbook)excelProcess).AddRemoveColumns(columnIndexToDelete, 1, false);
                }
            }
        }
    }
}
