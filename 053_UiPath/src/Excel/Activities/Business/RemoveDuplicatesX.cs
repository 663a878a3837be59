/*
 * Removes duplicate rows from a worksheet range, comparing either a chosen set of columns or every
 * column of the range. CacheMetadata checks the column list when the workflow is built, unless all
 * columns are compared. At run time, ExecuteAsync reads the range and, in IndividualColumns mode
 * only, the column names. CheckParameters rejects a bad range or an empty column list.
 * RemoveDuplicatesInternal then runs on a worker thread: it turns the columns into absolute
 * indexes and hands them to the workbook's row operations, which delete the duplicate rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities;
using System.Threading.Tasks;


using UiPath.Excel.Activities.QuickHandle;
using System.Activities.Validation;
using System.ComponentModel;
using static System.SystemExtensions;
using System.Threading;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class RemoveDuplicatesX : ExcelBusinessActivity
    {
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.RemoveDuplicatesX_HasHeadersDisplayName))]
        [DefaultValue(true)]
        public bool HasHeaders { get; set; } = true;

        [BrowsableAttribute(false)]
        public List<InArgument<string>> Columns { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.RemoveDuplicatesX_RangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> Range { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.RemoveDuplicatesX_ColumnsToCompareDisplayName))]
        [DefaultValue(ColumnsCompare.IndividualColumns)]
        public ColumnsCompare ColumnsCompareMode { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // In AllColumns mode the Columns arguments are neither registered nor checked, so none
            // of the checks below apply.
            if (ColumnsCompareMode == ColumnsCompare.AllColumns)
                return;

            ExcelActivityArgumentHelper.RegisterArguments(Columns, metadata);

            // Only literal string expressions can be compared at design time; expressions
            // evaluated at run time are skipped. For example, literals "A", "B", "A" form a group
            // "A" of count 2, which raises the duplicate error.
            if (Columns
                .Select(c => (c?.Expression as System.Activities.Expressions.Literal<string>))
                .Where(c => c != null)
                .Where(n => n?.Value != null)
                .Select(n => n?.Value)
                .GroupBy(c => c)
                .Any(c => c.Count() > 1)
            )
            {
                metadata.AddValidationError(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.DuplicateColumnsError);
            }

            // Null entries are ignored, so a list holding only nulls counts as having no column.
            var inputColumns = Columns.Where(c => c != null);

            if (!inputColumns.Any())
                metadata.AddValidationError(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.RemoveDuplicatesX_NoColumnSpecified);
            
            // An entry with no expression, or whose literal is the empty string, raises the empty
            // column error.
            if (inputColumns.Select(c => c.Expression).Any(expr => expr is null || (expr is System.Activities.Expressions.Literal<string> a && a.Value == string.Empty)))
                metadata.AddValidationError(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.RemoveDuplicatesX_EmptyColumn);
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var range = Range.Get(context);

            // Despite its name, this variable holds the evaluated column names, and it is null in
            // AllColumns mode.
            var columnsCompareMode = this.ColumnsCompareMode == ColumnsCompare.IndividualColumns ? ExcelActivityArgumentHelper.GetColumns(this.Columns, context) : null;

            // The checks run before any workbook work is queued on the worker thread.
            CheckParameters(range, this.ColumnsCompareMode, columnsCompareMode);

            // The completion callback does nothing because the activity has no output to set.
            await Task.Run(() => RemoveDuplicatesInternal(range, this.HasHeaders, ColumnsCompareMode, columnsCompareMode), cancellationToken);
            return _ => { };
        }

        internal static void CheckParameters(IReadWriteRangeRef range, ColumnsCompare columnsCompareMode, IEnumerable<string> columns)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(range))
                throw new ArgumentNullException(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.InvalidRangeException);

            if (columnsCompareMode == ColumnsCompare.IndividualColumns)
            {
                // A null or empty name list fails only in IndividualColumns mode; AllColumns mode
                // accepts null.
                bool allColumnSpecified = columns != null && columns.Any();
                if (!allColumnSpecified)
                    throw new ArgumentException(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.RemoveDuplicatesX_NoColumnSpecified);
            }
        }

        internal static void RemoveDuplicatesInternal(IReadWriteRangeRef range, bool hasHeaders, ColumnsCompare columnsCompareMode, IEnumerable<string> columns)
        {
            var deleteByColumns = columnsCompareMode == ColumnsCompare.IndividualColumns;

            // The workbook is set to the range's worksheet before column names are resolved and
            // rows are deleted.
            var workbook = range.AsInternal().Parent.GetWorkbook();
            ((Workbook)workbook).SetSheet(range.Worksheet, false);

            var indexColumns = new List<int>();

            if (deleteByColumns)
            {
                // Each name becomes an absolute worksheet column index, in list order; hasHeaders
                // is passed to the lookup.
                indexColumns = columns.Select(columnName => range.GetAbsoluteColumnIndexFromColumnName(hasHeaders, columnName, workbook)).ToList();
            }
            else
            {
                // In AllColumns mode the indexes cover the range's own columns, so a ColumnStart
                // of 3 with NumberOfColumns 4 gives 3, 4, 5, 6. If no metadata is found, the list
                // stays empty and is passed on as is.
                var metadata = workbook.MetadataOperations.GetExcelMetadataForRange(range.Address, range.Worksheet, true);
                if (metadata != null)
                {
                    for (int i = 0; i < metadata.NumberOfColumns; i++)
                    {
                        indexColumns.Add(i + metadata.ColumnStart);
                    }
                }
            }

            // A range of type EntireColumn is treated as containing headers even when HasHeaders
            // is false.
            var rangeHasHeaders = range.AsInternal().RangeType == ExcelRangeType.EntireColumn;
            var rangeContainsHeaders = hasHeaders || rangeHasHeaders;
            workbook.RowOperations.DeleteDuplicateRowsByColumns(range.Address, range.Worksheet, indexColumns, rangeContainsHeaders);
        }
    }
}
