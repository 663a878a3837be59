using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Text;
using System.Runtime.InteropServices;
using System.Activities;
using UiPath.Excel.Contract;
using UiPath.Excel.Activities;
using UiPath.Excel.Activities.API.Activities.Business;
using UiPath.Excel.Activities.API.Models;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Windows.Business;
using UiPath.Shared.Activities;
using Activity = System.Activities.Activity;

namespace UiPath.Excel.Activities.API
{
    public static partial class ExcelOperations
    {
        /// <summary>
        /// Reads a range of cell from the specified worksheet and returns it as a DataTable.
        /// </summary>
        /// <param name="range">The reference to the range to read.</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. Otherwise, Column1, Column2, etc. will be assigned as headers.</param>
        /// <param name="readFormattingOptions">Defines what precisions should be applied to the values read and which formats to use. Defaults to the provided options.</param>
        public static DataTable ReadRange(this IReadRangeRef range, bool hasHeaders, ReadFormattingOptions? readFormattingOptions = null, bool visibleRowsOnly = false)
        {
            // Validation runs before any cell access, so an invalid range reference fails before
            // the workbook is touched.
            ReadRangeX.CheckParams(range);
            return ReadRangeX.ReadRangeInternal(range, hasHeaders, visibleRowsOnly, readFormattingOptions);
        }

        /// <summary>
        /// Reads a range of cell from the specified worksheet and returns it as a DataTable, without specific formatting options.
        /// </summary>
        /// <param name="range">The reference to the range to read.</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. Otherwise, Column1, Column2, etc. will be assigned as headers.</param>
        /// <param name="visibleRowsOnly">If set to true only the visible rows of the range are read.</param>
        public static DataTable ReadRange(this IReadRangeRef range, bool hasHeaders, bool visibleRowsOnly)
        {
            // Passes null formatting options, which makes the reader fall back to its own
            // defaults.
            return ReadRange(range, hasHeaders, null, visibleRowsOnly);
        }

        /// <summary>
        /// Appends a range from a data table or another worksheet at the end of another one.
        /// </summary>
        /// <param name="destination">A reference to the range to which the <paramref name="source"/> will be appended.</param>
        /// <param name="source">A reference to the range to append. Can come from a different worksheet or be a data table.</param>
        /// <param name="columnName">If the header cells of the destination and source match and a name is provided, only data from that named column of the source will be added. If the column is NOT found, the operation fails.</param>
        /// <param name="pasteOptions">Allows to customize additional options for pasting range.</param>
        /// <param name="excludeSourceHeaders">Set to true to exclude the header row of the source range and not append it to the destination.</param>
        public static void AppendRange(this IReadWriteRangeRef destination, IReadRangeRef source, string columnName = null, bool transpose = false, CopyPasteRangeOptions pasteOptions = CopyPasteRangeOptions.SkipBlanks, bool destinationHasHeaders = false, bool excludeSourceHeaders = false)
        {
            // Both ranges are validated together before anything is pasted, so a bad source never
            // leaves the destination partly written.
            AppendRangeX.CheckParams(destination, source);
            AppendRangeX.AppendRangeInternal(destination, source, columnName, transpose, pasteOptions, destinationHasHeaders, excludeSourceHeaders);
        }

        /// <summary>
        /// Copies and inserts the information from a source range of a worksheet into another one.
        /// The information from the cell being pasted into will be overwritten.
        /// </summary>
        /// <param name="destination">A reference to the range to which the <param name="source" /> will be appended.</param>
        /// <param name="source">A reference to the range to append. Can come from a different worksheet or be a data table.</param>
        /// <param name="excludeSourceHeaders">Set to true to exclude the header row of the source range and not append it to the destination.</param>
        public static void AppendRange(this IReadWriteRangeRef destination, IReadRangeRef source, bool transpose, CopyPasteRangeOptions pasteOptions, bool excludeSourceHeaders)
        {
            // Forwards with destinationHasHeaders fixed to false. columnName is left null, so the
            // whole source is appended rather than one named column.
            AppendRange(destination, source, transpose: transpose, pasteOptions: pasteOptions,
                destinationHasHeaders: false, excludeSourceHeaders: excludeSourceHeaders);
        }

        /// <summary>
        /// Copies and inserts the information from a source range of a worksheet into another one.
        /// The information from the cell being pasted into will be overwritten.
        /// </summary>
        /// <param name="destination">A reference to the range to which the <param name="source" /> will be appended.</param>
        /// <param name="source">A reference to the range to append. Can come from a different worksheet or be a data table.</param>
        public static void AppendRange(this IReadWriteRangeRef destination, IReadRangeRef source)
        {
            // The defaults are SkipBlanks paste, no transpose and headers kept on both sides.
            AppendRange(destination, source, transpose: false, pasteOptions: CopyPasteRangeOptions.SkipBlanks,
                destinationHasHeaders: false, excludeSourceHeaders: false);
        }

        /// <summary>
        /// The range is cast to IReadRangeRef for validation and back to the well-defined type for
        /// the fill. Autofill therefore needs a range with fixed bounds.
        /// </summary>
        public static void Autofill(this IWellDefinedReadRangeRef startRange)
        {
            AutoFillX.CheckParams((IReadRangeRef) startRange);
            AutoFillX.AutoFillInternal((IWellDefinedReadRangeRef) startRange);
        }

        /// <summary>
        /// Resizes the columns and rows of a sheet.
        /// </summary>
        /// <param name="range">The selected range on the worksheet to auto fit.</param>
        /// <param name="columns">If true autofits the width of the columns contained in the selected range.</param>
        /// <param name="rows">If true autofits the height rows contained in the selected range.</param>
        public static void Autofit(this IReadRangeRef range, bool columns, bool rows)
        {
            AutoFitX.CheckParams(range);
            AutoFitX.AutoFitInternal(range, columns, rows);
        }

        /// <summary>
        /// Resizes both the columns and rows of a sheet.
        /// </summary>
        /// <param name="range">The selected range on the worksheet to auto fit.</param>
        public static void Autofit(this IReadRangeRef range)
        {
            // Fits both columns and rows.
            range.Autofit(true, true);
        }

        /// <summary>
        /// Changes the source range of a pivot table.
        /// </summary>
        /// <param name="newSourceRange">A reference to a new and valid source range for the pivot table.</param>
        /// <param name="pivotTable">A reference to the target pivot table.</param>
        public static void ChangePivotTableDataSource(this IWellDefinedReadRangeRef newSourceRange,
            IPivotTableRef pivotTable)
        {
            // Both the new source and the pivot table are validated before the pivot is rebound.
            ChangePivotTableDataSourceX.CheckParameters(newSourceRange, pivotTable);
            ChangePivotTableDataSourceX.ChangePivotTableDataSource(newSourceRange, pivotTable);
        }

        /// <summary>
        /// Clears the contents and formats for a range.
        /// </summary>
        /// <param name="targetRange">The range to be cleared</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. This affects operation only for the Column range type. In this case, headers are excluded from clearing. Otherwise, the entire column will be cleared of contents including cells corresponding to the header's row. </param>
        public static void ClearRange(this IReadWriteRangeRef targetRange, bool hasHeaders)
        {
            ClearRangeX.CheckParams(targetRange);
            ClearRangeX.ClearRangeInternal(targetRange, hasHeaders);
        }

        /// <summary>
        /// Clears the contents and formats for a range.
        /// </summary>
        /// <param name="targetRange">The range to be cleared</param>
        public static void ClearRange(this IReadWriteRangeRef targetRange)
        {
            // hasHeaders defaults to false, so for a column range the header row is cleared too.
            ClearRange(targetRange, false);
        }

        /// <summary>
        /// Copies a chart from a worksheet to the clipboard or saves it to a file.
        /// </summary>
        /// <param name="chart">A reference to the chart.</param>
        /// <param name="action">Action to perform: save to a file or Copy/Paste.</param>
        /// <param name="fileName">If the action is set to SaveAsFile, specify the file name with the entire path where the chart will be saved at.</param>
        /// <param name="replaceFile">If the action is set to SaveAsFile, whether to replace a file with the same name at the path if it exists.</param>
        public static void GetChart(this IChartRef chart, ExcelChartAction action, string fileName, bool replaceFile)
        {
            // CheckParams resolves the output file name. The resolved name is used rather than the
            // raw fileName argument.
            CopyChartToClipboardX.CheckParams(action, fileName, out var name);
            CopyChartToClipboardX.GetChartInternal(chart, action, name, replaceFile);
        }

        /// <summary>
        /// Copies a chart from a worksheet to the clipboard or saves it to a file.
        /// </summary>
        /// <param name="chart">A reference to the chart.</param>
        public static void GetChart(this IChartRef chart)
        {
            // Copies the chart to the clipboard, so no file name is needed. replaceFile has no
            // effect for this action.
            chart.GetChart(ExcelChartAction.CopyToClipboard, null, replaceFile: true);
        }

        /// <summary>
        /// Copies a range of cells from a worksheet to another.
        /// </summary>
        /// <param name="destinationRange">A reference to the range to paste the source.</param>
        /// <param name="sourceRange">A reference to the range to copy.</param>
        public static void CopyPasteRange(this IReadWriteRangeRef destinationRange, IReadRangeRef sourceRange, bool excludeSourceHeaders, bool excludeDestinationHeaders, bool transpose, CopyPasteRangeOptions options)
        {
            // Note the argument order: CheckParameters takes the source first, the opposite of the
            // call that follows.
            CopyPasteRangeX.CheckParameters(sourceRange, destinationRange);
            CopyPasteRangeX.CopyPasteRangeInternal(destinationRange, sourceRange, excludeSourceHeaders, excludeDestinationHeaders, transpose, options);
        }

        /// <summary>
        /// Creates a new pivot table from the specified cell range.
        /// </summary>
        /// <param name="source">The source data of the pivot table to be created.</param>
        /// <param name="destinationTableName">The name of the pivot table.</param>
        /// <param name="destination">The location in the worksheet where the pivot table will be inserted.</param>
        public static void CreatePivotTable(this IReadRangeRef source, string destinationTableName, IReadWriteRangeRef destination, PivotTableDescriptor descriptor)
        {
            // No separate parameter check is made here. Validation, if any, happens inside
            // InternalExecuteDoWork.
            CreatePivotTableXv2.InternalExecuteDoWork(descriptor, destinationTableName, source, destination);
        }

        /// <summary>
        /// Creates a new table for the specified range of cells.
        /// </summary>
        /// <param name="rangeValue">The range of cells to create the table for.</param>
        /// <param name="replaceExisting">If there's an overlapping table, choose whether it is overwritten.</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. The range will be updated to exclude these newly created headers.</param>
        /// <param name="tableName">Table name.</param>
        /// <returns>Current range mapped to the table created.</returns>
        public static string CreateTable(this IReadWriteRangeRef rangeValue, bool hasHeaders, bool replaceExisting, string tableName)
        {
            // Only the table name is checked up front. The range is passed on as given.
            CreateTableX.CheckParameters(tableName);
            return CreateTableX.CreateTableInternal(rangeValue, hasHeaders, replaceExisting, tableName);
        }

        /// <summary>
        /// Creates a new table for the specified range of cells.
        /// </summary>
        /// <param name="rangeValue">The range of cells to create the table for.</param>
        /// <param name="replaceExisting">If there's an overlapping table, choose whether it is overwritten.</param>
        public static string CreateTable(this IReadWriteRangeRef rangeValue, bool replaceExisting, string tableName)
        {
            // Assumes headers are present; the first row of the range becomes the table header.
            return rangeValue.CreateTable(true, replaceExisting, tableName);
        }

        /// <summary>
        /// Deletes a column from a cell range.
        /// </summary>
        /// <param name="range">The cell range to remove the column from.</param>
        /// <param name="columnName">The name of the column that should be removed from the range.</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. Otherwise, the first line will not be considered a header. Default value is true.</param>
        public static void DeleteColumn(this IReadWriteRangeRef range, string columnName, bool hasHeaders)
        {
            // Both the range and the column name must pass validation before anything is deleted.
            DeleteColumnX.CheckParams(range, columnName);

            DeleteColumnX.DeleteColumnInternal(range, columnName, hasHeaders);
        }

        /// <summary>
        /// Deletes the specified rows from the provided range.
        /// </summary>
        /// <param name="range">The range to delete the rows from</param>
        /// <param name="deleteOption">The type of rows to be deleted</param>
        /// <param name="rowPositions">Comma-separated indecies of the rows to be deleted.
        /// Specify a range of rows with '^'. For example: 2,4,10,30^40. 
        /// If not set, all rows will be processed.</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. Otherwise, the first line will not be considered a header. Default value is true.</param>
        public static void DeleteColumn(this IReadWriteRangeRef range, DeleteRowsOption deleteOption, string rowPositions, bool hasHeaders)
        {
            // Despite the name DeleteColumn, this overload deletes rows. rowPositions is parsed
            // here, for example "2,4,30^40" gives rows 2, 4 and 30 through 40, and only the parsed
            // form reaches the deletion.
            DeleteRowsX.CheckParameters(range, deleteOption, rowPositions, out var parsedRowPositions);
            DeleteRowsX.DeleteRowsInternal(range, deleteOption, hasHeaders, parsedRowPositions);
        }

        /// <summary>
        /// Deletes a worksheet from a workbook.
        /// </summary>
        /// <param name="worksheet">A reference to the worksheet to be deleted.</param>
        public static void DeleteSheet(this ISheetRef worksheet)
        {
            DeleteSheetX.CheckParams(worksheet);
            DeleteSheetX.DeleteSheetInternal(worksheet);
        }

        /// <summary>
        /// Creates a copy of the specified workbook sheet.
        /// </summary>
        /// <param name="worksheet">A reference to the worksheet to be duplicated.</param>
        /// <param name="name">The name of the new copied sheet.</param>
        public static void DuplicateSheet(this ISheetRef worksheet, string name)
        {
            // The new name is validated before the copy is made, so an invalid name never leaves a
            // half-created sheet.
            DuplicateSheetX.CheckParams(worksheet, name);
            DuplicateSheetX.DuplicateSheetInternal(worksheet, name);
        }

        /// <summary>
        /// Executes a VBA macro from the current Excel file.
        /// </summary>
        /// <param name="handle">Reference to the work book that contains the macro.</param>
        /// <param name="macroName">Name of the method to execute, including its qualifiers. For example: "Module1.MyAdditionMethod"</param>
        /// <param name="macroArguments">The arguments to be passed to the macro method.</param>
        /// <returns>The return value of the macro. Void if the method returns nothing. Numbers are unboxed for certain known types.</returns>
        public static object ExecuteMacro(this IWorkbookQuickHandle handle, string macroName, IList<object> macroArguments)
        {
            // The macro name is checked against the workbook before the macro is invoked.
            ExecuteMacroX.CheckParams(handle, macroName);
            return ExecuteMacroX.ExecuteMacroInternal(handle, macroName, macroArguments);
        }

        /// <summary>
        /// Exports a range of cells from a worksheet into a CSV file.
        /// </summary>
        /// <param name="range">The range to export.</param>
        /// <param name="fileName">The name of the CSV file where the contents of the range will be exported.</param>
        public static void ExportExcelToSCV(this IReadRangeRef range, string fileName)
        {
            // The file name is resolved into an output path, and the export writes to that
            // resolved path.
            ExportExcelToCsvX.CheckParams(range, fileName, out string output);
            ExportExcelToCsvX.ExportExcelToCSVInternal(range, output);
        }

        /// <summary>
        /// Fills a range of cells of a worksheet with the given value.
        /// </summary>
        /// <param name="destinationRange">The range to be filled.</param>
        /// <param name="value">The value to set to the designed range.</param>
        public static void FillRange(this IWellDefinedReadWriteRangeRef destinationRange, object value)
        {
            FillRangeX.CheckParams(destinationRange);
            // The cancellation callback always returns false, so a fill started here cannot be
            // cancelled midway.
            FillRangeX.FillRangeInternal(destinationRange, value, () => false);
        }

        /// <summary>
        /// Sub-select certain values to be shown in a pivot table and ignore others. Cherry-pick values by using the FilterPivotTable activity. The remainder of the unselected values will be hidden.
        /// </summary>
        /// <param name="pivotTable">A reference to the target pivot table.</param>
        /// <param name="columnName">The column name to apply the filter on.</param>
        /// <param name="values">The values to be shown when filtering, separated by "^" character.</param>
        /// <param name="clearFilter">Select to clear all the applied filters.</param>
        public static void FilterPivotTable(this IPivotTableRef pivotTable,
            string columnName, IEnumerable<string> values, bool clearFilter)
        {
            //Validation of arguments
            FilterPivotTableX.CheckParameters(pivotTable, columnName, values, clearFilter);
            // With clearFilter set, the filter is cleared; whether values are still applied is
            // decided inside FilterPivotTableInternal.
            FilterPivotTableX.FilterPivotTableInternal(pivotTable, columnName, values, clearFilter);
        }

        /// <summary>
        /// Applies different types of filters to a range of cells.
        /// </summary>
        /// <param name="range">The cell range on which to apply the filter.</param>
        /// <param name="options">Defines the type of filtering to apply and other additional parameters, such as values to filter on, or filter conditions.</param>
        public static void Filter(this IReadWriteRangeRef range, FilterOptions options)
        {
            // At most one of these casts succeeds. The other yields null, so its fields reach
            // CheckParams as nulls.
            var basicFilter = options.Filter as BasicFilter;
            var advancedFilter = options.Filter as AdvancedFilter;

            // The type test tells CheckParams whether a basic or an advanced filter is being
            // built. CheckParams returns the single filter object that FilterInternal actually
            // applies.
            FilterX.CheckParams(range, options.ClearFilter, options.ColumnName,
                options.Filter is BasicFilter, basicFilter?.Values, advancedFilter?.Operator, advancedFilter?.Value1,
                advancedFilter?.Condition1, advancedFilter?.Value2, advancedFilter?.Condition2, out var filter);

            FilterX.FilterInternal(range, options.ClearFilter, options.ColumnName, filter);
        }

        /// <summary>Returns the row numbers corresponding to the limits of the block of data in a specified range.</summary>
        /// <param name="range">The range of cells to analize.</param>
        /// <param name="columnName">The name of the column to perform analysis in.</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. Otherwise, the first line will not be considered a header. Default value is true.</param>
        /// <param name="firstRowOffset">The difference between the row of the cell that has the value of FirstRow output property and the top row of the range.</param>
        /// <param name="lastRowOffset">The difference between the row of the cell that has the value of LastRow output property and the bottom row of the range.</param>
        /// <param name="blankRowsToSkip">The number of blank rows to skip when finding the limits of the block of data in the specified range</param>
        /// <param name="configureLastRowAs">Whether the LastRow output property is returned as an Absolute Index or an Offset value.</param>
        public static (int FirstRow, int LastRow) FindFirstLastDataRow(this IReadRangeRef range,
            string columnName, bool hasHeaders, bool visibleRowsOnly, int firstRowOffset, int lastRowOffset,
            int blankRowsToSkip, LastRowConfiguration configureLastRowAs)
        {
            // Only the range and the column name are validated. The offsets and the blank-row
            // count are passed through unchecked.
            FindFirstLastDataRowX.CheckParams(range, columnName);

            return FindFirstLastDataRowX.FindFirstLastDataRowInternal(range, columnName, hasHeaders, visibleRowsOnly,
                firstRowOffset, lastRowOffset, blankRowsToSkip, configureLastRowAs);
        }

        /// <summary>Returns the row numbers corresponding to the limits of the block of data in a specified range.</summary>
        /// <param name="range">The range of cells to analize.</param>
        /// <param name="columnName">The name of the column to perform analysis in.</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. Otherwise, the first line will not be considered a header. Default value is true.</param>
        /// <param name="configureLastRowAs">Whether the LastRow output property is returned as an Absolute Index or an Offset value.</param>
        public static (int FirstRow, int LastRow) FindFirstLastDataRow(this IReadRangeRef range,
            string columnName, bool hasHeaders, bool visibleRowsOnly, LastRowConfiguration configureLastRowAs)
        {
            // Defaults are zero offsets on both ends and one blank row skipped when looking for
            // the end of the data block.
            return range.FindFirstLastDataRow(columnName, hasHeaders, visibleRowsOnly, 0, 0, 1, configureLastRowAs);
        }

        /// <summary>Returns the row numbers corresponding to the limits of the block of data in a specified range.</summary>
        /// <param name="range">The range of cells to analize.</param>
        /// <param name="columnName">The name of the column to perform analysis in.</param>
        public static (int FirstRow, int LastRow) FindFirstLastDataRow(this IReadRangeRef range, string columnName)
        {
            // Uses headers on, all rows including hidden ones, and the enum's zero value for how
            // the last row is reported.
            return range.FindFirstLastDataRow(columnName, true, false, 0, 0, 1, default(LastRowConfiguration));
        }

        /// <summary>
        /// Searches for a value in a given range and replaces it with another specified value.
        /// </summary>
        /// <param name="whereToFindRange">A reference to the range where to look for.</param>
        /// <param name="valueToFind">A reference to the value we are looking for.</param>
        /// <param name="operation">Defines if the value should be replaces with another value or if only to be verified if found.</param>
        /// <param name="replaceWith">If the operation is set to FindAndReplace then this property represents the value which will replace the valueToFind.</param>
        /// <param name="lookIn">Specifies if the activity should search in all cells or just in the visible ones.</param>
        /// <param name="matchCase">If enabled, the values found must match the same letter case.</param>
        /// <param name="matchEntireCellContents">Whether the activity should search only for cells that fully match the argument.</param>
        public static string FindReplaceValue(this IReadRangeRef whereToFindRange, object valueToFind, FindReplaceOptions operation, object replaceWith, LookInOptions lookIn, bool matchCase, bool matchEntireCellContents)
        {
            // Checks that the operation and lookIn values are acceptable before the search runs.
            FindReplaceValueX.CheckParameters(whereToFindRange, operation, lookIn);
            return FindReplaceValueX.FindReplaceValueInternal(whereToFindRange, valueToFind, operation, replaceWith, lookIn, matchCase, matchEntireCellContents);
        }

        /// <summary>
        /// Executes a custom function for each available worksheet in the current Excel file.
        /// </summary>
        /// <param name="handle">A reference to the current workbook.</param>
        /// <param name="func">Will execute for each sheet. If it returns false the work flow will finish.</param>
        public static void ForEachSheet(this IWorkbookQuickHandle handle, Func<ISheetRef, bool> func)
        {
            // The handle must wrap the concrete Workbook type; the cast throws for any other
            // implementation.
            var w = (Workbook)handle.AsInternal().GetWorkbook();
            // Only visible sheets are iterated, so hidden sheets never reach the callback.
            var list = w.GetVisibleSheets();
            foreach (string sheetName in list)
            {
                // Each sheet is made current before the callback runs, so operations that act on
                // the current sheet see the sheet being visited. The last sheet visited stays
                // current after the loop ends.
                w.SetSheet(sheetName, false);
                // A null callback counts as true, so the loop still activates every visible sheet.
                bool @continue = func?.Invoke(handle.Sheet[sheetName]) ?? true;
                if(!@continue)
                    break;
            }
        }

        /// <summary>
        /// Executes a custom function for each available worksheet in the current Excel file.
        /// </summary>
        /// <param name="handle">A reference to the current workbook.</param>
        /// <param name="act">Action that will execute for each sheet.</param>
        public static void ForEachSheet(this IWorkbookQuickHandle handle, Action<ISheetRef> act)
        {
            // Adapts the Action overload by always continuing, so every visible sheet is visited.
            handle.ForEachSheet(sheet =>
            {
                act?.Invoke(sheet);
                return true;
            });
        }

        /// <summary>
        /// Executes any activity inside for each row from the provided range.
        /// </summary>
        /// <param name="range">The range for iterating over.</param>
        /// <param name="emptyRowBehavior">Behavior to take when an empty range is encountered.</param>
        /// <param name="forceFirstRowAsHeaders">When computed the result of CurrentRow.IsFirst.</param>
        /// <param name="saveAfterEachRow">If enabled, the file will be saved after each iteration in the loop, ensuring data persistence.</param>
        /// <param name="func">Will execute for each row. If it returns false the work flow will continue from the following For Each Row activity.</param>
        public static void ForEachRow(this IReadRangeRef range, EmptyRowBehavior emptyRowBehavior,
            bool forceFirstRowAsHeaders, bool saveAfterEachRow, Func<ICurrentRowQuickHandle, bool> func)
        {
            // The row handle is disposed on every exit path, including the break out of the loop
            // and exceptions thrown by the callback.
            using var row = new CurrentRowQuickHandle(range, emptyRowBehavior, forceFirstRowAsHeaders);
            // Auto-save is controlled on the workbook that owns the range, not on the range
            // itself.
            var parent = range.AsInternal().Parent.GetWorkbook();
            // Always disable automatic saving
            parent.SetAutoSaveEnabledState(false);

            // The explicit cast is needed because MoveNext comes from the IEnumerator
            // implementation of the handle.
            while (((IEnumerator)row).MoveNext())
            {
	            try
	            {
		            // A null callback counts as true, so rows are still stepped through to the
		            // end.
		            bool @continue = func?.Invoke(row) ?? true;
		            // Returning false stops only this loop. The finally block below still runs for
		            // the current row.
		            if (!@continue)
			            break;
	            }
	            finally
	            {
		            // Re-enable automatic saving after each iteration
		            if (saveAfterEachRow)
			            parent.SetAutoSaveEnabledState(true);
	            }
            }
            
            // Restore default auto-save behavior
            if (!saveAfterEachRow)
	            parent.SetAutoSaveEnabledState(true);
        }

        /// <summary>
        /// Executes any activity inside for each row from the provided range.
        /// </summary>
        /// <param name="range">The range for iterating over.</param>
        /// <param name="emptyRowBehavior">By default an empty range will cause the loop to stop. Provide a different value for this argument on how this activity should behave. </param>
        /// <param name="forceFirstRowAsHeaders">When computed the result of CurrentRow.IsFirst.</param>
        /// <param name="saveAfterEachRow">If enabled, the file will be saved after each iteration in the loop, ensuring data persistence.</param>
        /// <param name="act">Action to execute for each row.</param>
        public static void ForEachRow(this IReadRangeRef range, EmptyRowBehavior emptyRowBehavior,
            bool forceFirstRowAsHeaders, bool saveAfterEachRow, Action<ICurrentRowQuickHandle> act)
        {
            // The lambda parameter is a row handle even though it is named sheet. The loop always
            // continues.
            range.ForEachRow(emptyRowBehavior, forceFirstRowAsHeaders, saveAfterEachRow, sheet =>
            {
                act?.Invoke(sheet);
                return true;
            });
        }

        /// <summary>
        /// Executes any activity inside for each row from the provided range.
        /// </summary>
        /// <param name="range">The range for iterating over.</param>
        /// <param name="func">Will execute for each row. If it returns false the work flow will continue from the following For Each Row activity.</param>
        public static void ForEachRow(this IReadRangeRef range, Func<ICurrentRowQuickHandle, bool> func)
        {
            // Defaults skip empty rows and do not force headers. Auto-save is restored only after
            // the loop ends.
            range.ForEachRow(EmptyRowBehavior.Skip, forceFirstRowAsHeaders: false, saveAfterEachRow: false, func);
        }

        /// <summary>
        /// Executes any activity inside for each row from the provided range.
        /// </summary>
        /// <param name="range">The range for iterating over.</param>
        /// <param name="act">Action to execute for each row.</param>
        public static void ForEachRow(this IReadRangeRef range, Action<ICurrentRowQuickHandle> act)
        {
            // The parameter named sheet is a row handle. Returning true means every row is
            // visited.
            range.ForEachRow(sheet =>
            {
                act?.Invoke(sheet);
                return true;
            });
        }

        /// <summary>
        /// Formats cells in a worksheet.
        /// </summary>
        /// <param name="range">Range to apply formatting.</param>
        /// <param name="format">Format to apply to the range.</param>
        /// <param name="alignment">Set alignment for the range</param>
        public static void FormatRange(this IReadRangeRef range, ICellFormat format, AlignmentOptions alignment, FontOptions font)
        {
            // Validation covers the range and the format. Alignment and font options are passed on
            // without checks.
            FormatRangeX.CheckParams(range, format);
            FormatRangeX.FormatRangeInternal(range, format, alignment, font);
        }
        
	   
	   /// <summary>
        /// Returns the .NET Color of the cell's fill.
        /// </summary>
        /// <param name="cell">The cell</param>
        public static System.Drawing.Color GetCellColorInternal(this IReadCellRef cell)
        {
            // Returns a System.Drawing.Color, so callers compare against .NET colors rather than
            // Excel color indices.
            GetCellColorX.CheckParams(cell);
            return GetCellColorX.GetCellColorInternal(cell);
        }

        /// <summary>
        /// Inserts a column into the provided range.
        /// </summary>
        /// <remarks>Inserting a column will move the autofilter (if enabled) and pivot tables on the worksheet.</remarks>
        /// <param name="range">Range of cells to insert the column into.</param>
        /// <param name="columnName">The name of the column prior to which the new column will be inserted.</param>
        /// <param name="position">Whether the new column should be inserted before or after the specified column.</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. If true, column name is mandatory. Otherwise, the column name is optional. Default value is true</param>
        /// <param name="newColumnHeader">String value to be inserted as header for the newly inserted column. If left empty, it will remain empty</param>
        /// <param name="columnFormat">Type to describe the format of the new column added to the worksheet.</param>
        public static void InsertColumn(this IReadWriteRangeRef range, string columnName, ColumnRelativePosition position, bool hasHeaders, string newColumnHeader, ICellFormat columnFormat)
        {
            // Only the range and the column name are validated. newColumnHeader and columnFormat
            // are passed through unchecked.
            InsertColumnX.CheckParams(range, columnName);
            InsertColumnX.InsertColumnInternal(range, columnName, position, hasHeaders, newColumnHeader, columnFormat);
        }

        /// <summary>
        /// Inserts a column into the provided range.
        /// </summary>
        /// <param name="range">Range of cells to insert the column into.</param>
        /// <param name="columnName">The name of the column prior to which the new column will be inserted.</param>
        public static void InsertColumn(this IReadWriteRangeRef range, string columnName)
        {
            // Inserts before the named column with headers on, an empty header text and general
            // format.
            InsertColumn(range, columnName, ColumnRelativePosition.Before, true, string.Empty, new GeneralFormat());
        }

        /// <summary>
        /// Inserts a chart on a worksheet based on the selected cells.
        /// </summary>
        /// <param name="range">The referenced cell range</param>
        /// <param name="sheet">The worksheet where the chart is inserted</param>
        /// <param name="chartCategory">Category in which the chartType is grouped. This will specify some additional arguments based on category.</param>
        /// <param name="chartType">The chart's type</param>
        /// <param name="left">Distance from the left side of the first cell to the left side of the chart. If specified, negative offsets are not permitted.</param>
        /// <param name="top">Distance from the top side of the first cell to the top side of the chart. If specified, negative offsets are not permitted.</param>
        /// <param name="width">Gets or sets the width of the chart. If specified, values lower than 150 points for height or with are not permitted.</param>
        /// <param name="height">Gets or sets the height of the chart. If specified, values lower than 150 points for height or with are not permitted.</param>
        public static IChartRef InsertExcelChart(this IReadRangeRef range, ISheetRef sheet, ExcelChartCategory chartCategory, ExcelChartType chartType, int left, int top, int width, int height)
        {
            // The range and the target sheet are validated. The position and size bounds described
            // in the documentation are not checked here.
            InsertExcelChartX.CheckParams(range, sheet);
            return InsertExcelChartX.InsertExcelChartInternal(range, sheet, chartCategory, chartType, left, top, width, height);
        }

        /// <summary>
        /// Inserts a new row or a set of new rows into the provided Range.
        /// </summary>
        /// <param name="range">The reference to the range to insert the rows into.</param>
        /// <param name="nbOfRows">The number of rows to insert.</param>
        /// <param name="insertPosition">Choose from the Insert Position options - AtStart, AtEnd, SpecificIndex. Select SpecificIndex to place the rows at a custom position. If this option is selected, the index is taken from the Index property. </param>
        /// <param name="specificIndex">If the SpecificIndex option is selected from Insert Position, input the index of the row after which the new rows should be inserted.</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. Otherwise, the first line will not be considered a header. Default value is true.</param>
        public static void InsertRows(this IReadWriteRangeRef range, int nbOfRows, InsertRowPosition insertPosition, int specificIndex, bool hasHeaders)
        {
            // The row count is validated before any insertion.
            InsertRowsX.CheckParameters(range, nbOfRows);
            InsertRowsX.InsertRowsInteral(range, nbOfRows, insertPosition, specificIndex, hasHeaders);
        }

        /// <summary>
        /// Inserts a new row or a set of new rows into the provided Range.
        /// </summary>
        /// <param name="range">The reference to the range to insert the rows into.</param>
        /// <param name="nbOfRows">The number of rows to insert.</param>
        public static void InsertRows(this IReadWriteRangeRef range, int nbOfRows)
        {
            // Appends the rows after the last row with headers assumed. specificIndex is 0 because
            // no index is used for this position.
            range.InsertRows(nbOfRows, InsertRowPosition.End, 0, true);
        }
        
        /// <summary>
        /// Inserts a new sheet to an existing Excel document.
        /// </summary>
        /// <param name="handle">A reference to the current Excel file.</param>
        /// <param name="sheetName">The name of the sheet to be added.</param>
        public static ISheetRef InsertSheet(this IWorkbookQuickHandle handle, string sheetName)
        {
            // The name is validated against the workbook, so a duplicate or invalid name fails
            // before a sheet is created.
            InsertSheetX.CheckParams(handle, sheetName);
            return InsertSheetX.InsertSheetInternal(handle, sheetName);
        }

        /// <summary>
        /// Executes a VBA script from a .vb file.
        /// </summary>
        /// <param name="handle">Reference to the work book that contains the macro.</param>
        /// <param name="codeFilePath">The path to the target VBA file. Ex: "C:\MyFiles\Module1.vb"</param>
        /// <returns>The return value of the macro. Void if the method returns nothing. Numbers are unboxed for certain known types.</returns>
        public static object InvokeVBA(this IWorkbookQuickHandle handle, string codeFilePath, string entryMethodname, IList<object> arguments)
        {
            // The file path and the entry method are checked before the VBA code is loaded.
            InvokeVBAX.CheckParams(handle, codeFilePath, entryMethodname);
            return InvokeVBAX.InvokeVBAInternal(handle, codeFilePath, entryMethodname, arguments);
        }

        /// <summary>
        /// Returns a value based on a lookup to the range.
        /// </summary>
        /// <param name="range">The range to lookup in</param>
        /// <param name="label">Value to look up by. This can be a string, number, bool, or DateTime type of values.</param>
        /// <param name="resultRange">The range to find the value at. Must have the same height or width as <paramref name="range"/>.</param>
        public static object LookupRange(this IReadRangeRef range, object label, IReadRangeRef resultRange)
        {
            LookupX.CheckParams(range, label, resultRange);
            return LookupX.LookupRangeInternal(range, label, resultRange);
        }

        /// <summary>
        /// Returns a value based on a lookup from the range.
        /// </summary>
        /// <param name="range">The range to lookup in</param>
        /// <param name="label">Value to look up by. This can be a string, number, bool, or DateTime type of values.</param>
        public static object LookupRange(this IReadRangeRef range, object label)
        {
            // Passing a null result range makes the lookup return a value from the searched range
            // itself.
            return range.LookupRange(label, null);
        }

        /// <summary>
        /// Returns the position of a specific item in a defined range.
        /// </summary>
        /// <param name="range">The reference to the Range used by the MATCH function.</param>
        /// <param name="valueToMatch">The value to match.</param>
        /// <param name="matchFunctionType">Lookup Value or Return Index.</param>
        /// <returns>The position or value of the searched item.</returns>
        public static int MatchFunction(this IWellDefinedReadRangeRef range, object valueToMatch, MatchType matchFunctionType)
        {
            // CheckParams converts valueToMatch into an Excel-compatible value, and only the
            // converted value is matched.
            MatchFunctionX.CheckParams(range, valueToMatch, out var excelValueToMatch);
            return MatchFunctionX.MatchFunctionInternal(range, matchFunctionType, excelValueToMatch);
        }

        /// <summary>
        /// Returns the position of a specific item in a defined range.
        /// </summary>
        /// <param name="range">The reference to the Range used by the MATCH function.</param>
        /// <param name="valueToMatch">The value to match.</param>
        /// <returns>The position or value of the searched item.</returns>
        public static int MatchFunction(this IWellDefinedReadRangeRef range, object valueToMatch)
        {
            // Uses the largest value less than or equal to the input, which assumes the range is
            // sorted ascending.
            return range.MatchFunction(valueToMatch, MatchType.LargestValueLessOrEqual);
        }

        /// <summary>
        /// This string overload is the one the SecureString and default-permission overloads end
        /// in. It protects the sheet with the given password and extra permissions.
        /// </summary>
        public static void ProtectSheet(this ISheetRef sheet, string password,
            ProtectSheetAdditionalPermissions additionalPermissions)
        {
            ProtectSheetX.CheckParams(sheet, password);
            ProtectSheetX.ProtectSheetInteral(sheet, password, additionalPermissions);
        }

        /// <summary>
        /// Protects a worksheet.
        /// </summary>
        /// <param name="sheet">The target worksheet to be protected.</param>
        /// <param name="securedPassword">Provide a password so that others can't deprotect the worksheet without the password.</param>
        public static void ProtectSheet(this ISheetRef sheet, SecureString securedPassword,
            ProtectSheetAdditionalPermissions additionalPermissions)
        {
            // The SecureString is converted to a plain string before protecting the sheet. A null
            // SecureString becomes a null password.
            sheet.ProtectSheet(securedPassword?.GetString(false), additionalPermissions);
        }

        /// <summary>
        /// Protects a worksheet.
        /// </summary>
        /// <param name="sheet">The target worksheet to be protected.</param>
        /// <param name="password">Provide a password so that others can't deprotect the worksheet without the password.</param>
        public static void ProtectSheet(this ISheetRef sheet, string password)
        {
            sheet.ProtectSheet(password, ProtectSheetAdditionalPermissions.None);
        }

        /// <summary>
        /// Protects a worksheet.
        /// </summary>
        /// <param name="sheet">The target worksheet to be protected.</param>
        /// <param name="securedPassword">Provide a password so that others can't deprotect the worksheet without the password.</param>
        public static void ProtectSheet(this ISheetRef sheet, SecureString securedPassword)
        {
            sheet.ProtectSheet(securedPassword, ProtectSheetAdditionalPermissions.None);
        }

        /// <summary>
        /// Internal API. Use the extension <see cref="ReadCellExtensions.GetCellFormula" /> instead.
        /// </summary>
        /// <remarks>
        /// This should not use <see cref="IReadCellRef{EIWorkbook}" /> because it will load all the cells into the memory since it requires an <see cref="IExtendedWorkbook" /> instance.
        /// </remarks>
        /// <param name="cell">The cell to read the formula of.</param>
        /// <returns>The formula.</returns>
        internal static string ReadCellFormula(this IReadCellRef cell)
        {
            // Works directly on the cell reference, so reading a formula does not load the
            // workbook's cells into memory.
            ReadCellFormulaX.CheckParams(cell);
            return ReadCellFormulaX.ReadCellFormulaInternal(cell);
        }

        /// <summary>
        /// Reads the value from an Excel cell.
        /// </summary>
        /// <param name="getFormattedText">Whether the value retrieved should be read formatted text from the range. For example if there is a date in a cell, when this setting is false, it will read something like this: 3/12/2020 8:53:57 PM. When this option is true, the text returned from the cell will be, in this example, 03/12/2020 (formatted as Date instead of default), or anything that is of custom format based on the user input in the sheet.</param>
        /// <returns>The value read from the cell provided.</returns>
        /// <remarks>Use the <see cref="GetText"/> method to read an Excel cell text instead.</remarks>
        public static object ReadCellValue(this IReadCellRef cell, bool getFormattedText)
        {
            ReadCellValueX.CheckParams(cell);
            return ReadCellValueX.ReadCellValueInternal(cell, getFormattedText);
        }

        /// <summary>
        /// Reads the value from an Excel cell.
        /// </summary>
        /// <remarks>Use the <see cref="GetText"/> method to read an Excel cell text instead.</remarks>
        public static object ReadCellValue(this IReadCellRef cell)
        {
            // Defaults to formatted text, so a date comes back as the text shown in the cell
            // rather than a DateTime.
            return cell.ReadCellValue(true);
        }

        /// <summary>
        /// Refreshes the selected external data connection, updating the result set from the original data source. Note that refreshing Pivot Tables is not supported by this activity.
        /// </summary>
        /// <param name="workbookHandle">Reference to an existing workbook.</param>
        public static void RefreshDataConnections(this IWorkbookQuickHandle workbookHandle)
        {
            // Only the handle is validated. Every connection of the workbook is refreshed.
            RefreshDataConnectionsX.CheckParams(workbookHandle);
            RefreshDataConnectionsX.RefreshDataConnectionsInternal(workbookHandle);
        }

        /// <summary>
        /// Updates the data in a pivot table by getting the most recent data from the source file.
        /// </summary>
        /// <param name="pivotTable">The PivotTable instance to refresh</param>
        /// <param name="layoutRowType">Gets or sets the option of PivotTable layout where field headers are placed in rows
        /// <c>null</c> - Skips the layout update and just refreshes the data</param>
        public static void RefreshPivotTable(this IPivotTableRef pivotTable, PivotTableLayoutRowType? layoutRowType)
        {
            //Validation of arguments
            RefreshPivotTableX.CheckParams(pivotTable);
            // A null layoutRowType leaves the pivot layout unchanged and only refreshes the data.
            RefreshPivotTableX.RefreshPivotTableInternal(pivotTable, layoutRowType);
        }

        /// <summary>
        /// Removes any duplicates found in the given range.
        /// </summary>
        /// <param name="range">The reference to the Excel range to remove duplicates from.</param>
        /// <param name="hasHeaders">If set to true the first line of the provided range will be taken as headers. Otherwise, the first line will not be considered a header. Default value is true.</param>
        /// <param name="columnsMode">The columns that determine when a record is duplicated.</param>
        /// <param name="columns">The columns to use for the duplicate definition.</param>
        public static void RemoveDuplicates(this IReadWriteRangeRef range, bool hasHeaders, ColumnsCompare columnsMode, IEnumerable<string> columns)
        {
            // The columns are validated against columnsMode before any rows are removed.
            RemoveDuplicatesX.CheckParameters(range, columnsMode, columns);
            RemoveDuplicatesX.RemoveDuplicatesInternal(range, hasHeaders, columnsMode, columns);
        }

        /// <summary>
        /// Renames the specified worksheet in a workbook.
        /// </summary>
        /// <param name="sheet">The worksheet to be renamed.</param>
        /// <remarks>
        /// Excel doesn't allow more than 31 characters or for new sheet names to contain any of the following characters:
        /// </remarks>
        /// <param name="name">The worksheet's new name. Runtime error if the sheet name exceeds 31 characters in length. Invalid characters will be replaced with permitted equivalents. </param>
        public static void RenameSheet(this ISheetRef sheet, string name)
        {
            // Validation enforces the 31-character limit before the rename.
            RenameSheetX.CheckParams(sheet, name);
            RenameSheetX.RenameSheetInternal(sheet, name);
        }

        /// <summary>
        /// Save the Excel worksheet's data as a PDF document.
        /// </summary>
        /// <param name="workbook">The reference to the workbook that should be saved as PDF</param>
        /// <param name="filePath">Full (including the path) file path where the PDF document will be saved. <para>Example: "C:\Documents\PdfFile.pdf". If left empty, file will be saved at Environment.SpecialFolder.Personal.</para></param>
        /// <param name="replaceExisting">If a file with the same name and path is found, should it be replaced.</param>
        /// <param name="startPage">Only the prints pages from this index onward.  If this option is used then StartPageReference property is ignored only if it has numeric value.</param>
        /// <param name="endPage">Only print the page up to this index.  If this option is used then EndPageReference property is ignored only if it has numeric value.</param>
        /// <param name="saveQuality">Specify the output quality to use for ISO 32000-1 compliance, the larger the quality the larger the file size</param>
        public static void SaveAsPdf(this IWorkbookQuickHandle workbook, string filePath, bool replaceExisting,
            int? startPage, int? endPage, PdfSaveQuality saveQuality)
        {
            // CheckParams resolves the full output path and validates the page bounds. Only the
            // resolved path is used for the export.
            SaveAsPdfX.CheckParams(filePath, replaceExisting, out var full, startPage, endPage);
            SaveAsPdfX.SaveAsPdfInternal(workbook, full, startPage, endPage, saveQuality);
        }

        /// <summary>
        /// Save the Excel worksheet's data as a PDF document.
        /// </summary>
        /// <param name="workbook">The reference to the workbook that should be saved as PDF</param>
        /// <param name="filePath">Full (including the path) file path where the PDF document will be saved. <para>Example: "C:\Documents\PdfFile.pdf". If left empty, file will be saved at Environment.SpecialFolder.Personal.</para></param>
        /// <param name="replaceExisting">If a file with the same name and path is found, should it be replaced.</param>
        public static void SaveAsPdf(this IWorkbookQuickHandle workbook, string filePath, bool replaceExisting)
        {
            // Exports every page, because no start or end page is set, at Standard quality.
            workbook.SaveAsPdf(filePath, replaceExisting, null, null, PdfSaveQuality.StandardQuality);
        }

        /// <summary>
        /// Save the Excel worksheet's data as a PDF document.
        /// </summary>
        /// <param name="workbook">The reference to the workbook that should be saved as PDF</param>
        /// <param name="filePath">Full (including the path) file path where the PDF document will be saved. <para>Example: "C:\Documents\PdfFile.pdf". If left empty, file will be saved at Environment.SpecialFolder.Personal.</para></param>
        public static void SaveAsPdf(this IWorkbookQuickHandle workbook, string filePath)
        {
            // Overwrites any existing file at the path.
            workbook.SaveAsPdf(filePath, true);
        }

        /// <summary>
        /// Saves the current excel file at a specified path.
        /// </summary>
        /// <param name="workbook">The reference to the workbook that should be saved.</param>
        /// <param name="filePath">Full file path where the workbook will be saved. <para>Example: "C:\Documents\NewFileToSave.xlsx"</para></param>
        /// <param name="replaceExisting">If a file with the same name and path is found, should it be replaced.</param>
        /// <param name="saveAsType">The new type of the file</param>
        public static void SaveExcelFileAs(this IWorkbookQuickHandle workbook, string filePath, bool replaceExisting, ExcelSaveAsType saveAsType)
        {
            // The target path is resolved together with the save type, and the workbook is saved
            // to the resolved path.
            SaveExcelFileAsX.CheckParams(filePath, replaceExisting, saveAsType, out var full);
            SaveExcelFileAsX.SaveExcelFileAsInternal(workbook, full, saveAsType);
        }

        /// <summary>
        /// Saves the current excel file at a specified path.
        /// </summary>
        /// <param name="workbook">>The reference to the workbook that should be saved.</param>
        /// <param name="filePath">Full file path where the workbook will be saved. <para>Example: "C:\Documents\NewFileToSave.xlsx"</para></param>
        /// <param name="saveAsType">The new type of the file</param>
        public static void SaveExcelFileAs(this IWorkbookQuickHandle workbook, string filePath, ExcelSaveAsType saveAsType)
        {
            // Overwrites any existing file.
            workbook.SaveExcelFileAs(filePath, true, saveAsType);
        }

        /// <summary>
        /// Saves the changes made to the workbook used at its opened path. If the file was newly created, it will be saved in the folder from which the WorkFlow was launched.
        /// </summary>
        /// <param name="workbook">The reference to the workbook that should be saved.</param>
        public static void SaveExcelFile(this IWorkbookQuickHandle workbook)
        {
            SaveExcelFileX.SaveExcelFileInternal(workbook);
        }

        /// <summary>
        /// Selects the given cell and scrolls if necessary.
        /// </summary>
        /// <param name="range">The worksheet range that should be selected.</param>
        public static void SelectRange(this IReadRangeRef range)
        {
            SelectRangeX.CheckParams(range);
            SelectRangeX.SelectRangeInternal(range);
        }

        /// <summary>
        /// Sort a range of data in the Excel sheet.
        /// </summary>
        /// <param name="sRange">The range to sort. Based on usefull properties it decide what mode to use data, column or range mode.</param>
        /// <param name="hasHeaders">Specifies whether the data range has headers.</param>
        public static void Sort(this IReadWriteRangeRef sRange, SortXDescriptor descriptor, bool hasHeaders)
        {
            // No separate check is made here. The descriptor and the range are passed on as given.
            SortX.SortXInternal(sRange, descriptor, hasHeaders);
        }

        /// <summary>
        /// Splits a column into adjacent ones based on given separators or fixed length.
        /// </summary>
        /// <param name="sourceRange">Range where the information to be split is contained.</param>
        /// <param name="destRange">White space or valid reference to the range where the information will be written.</param>
        public static void TextToColumns(this IWellDefinedReadRangeRef sourceRange, IReadWriteRangeRef destRange, TextToColumnsOptions options)
        {
            // Both ranges get their generic reference checks first. The text-to-columns rules are
            // checked after that.
            sourceRange.As<IReadRangeRef>().CheckParams();
            destRange.As<IReadWriteRangeRef>().CheckParams();

            // CheckParameters turns the delimiter flags and OtherSeparator into one delimiter set
            // and an optional extra character, and TextToColumnsInternal uses only that resolved
            // pair.
            TextToColumnsX.CheckParameters(sourceRange, destRange, options.ParsingType, options.ColumnsDelimiters,
                options.OtherSeparator, options.SplitByLineBreak, out (TextToColumnsDelimiters Delimiters, char? Character) split);

            TextToColumnsX.TextToColumnsInternal(sourceRange, destRange, options.ParsingType, options.NumberOfCharactersPerColumn,
                split.Delimiters, split.Character, options.TextQualifier, options.ConsecutiveOperatorsAsOne);
        }
        
        /// <summary>
        /// Splits a column into adjacent ones based on given separators or fixed length.
        /// </summary>
        /// <param name="sourceRange">Range where the information to be split is contained.</param>
        /// <param name="destRange">White space or valid reference to the range where the information will be written.</param>
        public static void TextToColumns(this IWellDefinedReadRangeRef sourceRange, IReadWriteRangeRef destRange)
        {
            // Runs with a default-constructed options object.
            sourceRange.TextToColumns(destRange, new TextToColumnsOptions());
        }

        /// <summary>
        /// Removes protection from a worksheet.
        /// </summary>
        /// <param name="sheet">The target worksheet to have protection removed.</param>
        /// <param name="password">Since the target worksheet is protected, it can be unprotected only if the correct password is provided</param>
        public static void UnprotectSheet(this ISheetRef sheet, string password)
        {
            UnprotectSheetX.CheckParams(sheet, password);
            UnprotectSheetX.UnprotectSheetInteral(sheet, password);
        }

        /// <summary>
        /// Removes protection from a worksheet.
        /// </summary>
        /// <param name="sheet">The target worksheet.</param>
        /// <param name="securedPassword">The secured password.</param>
        public static void UnprotectSheet(this ISheetRef sheet, SecureString securedPassword)
        {
            // A null SecureString is passed on as a null password.
            sheet.UnprotectSheet(securedPassword?.GetString(false));
        }

        /// <summary>
        /// Searches the specified range for a specified value and ends the search when the first match is found.
        /// </summary>
        /// <param name="sourceRange">The reference to the range to be searched in. The first column from the range will be taken into consideration by default and this behavior can be changed if the ColumnIndexInArrayTable is supplied.</param>
        /// <param name="label">Value to find inside of the range.</param>
        /// <param name="columnIndex">The index of the column from which the search is performed. If 0 is supplied, or the range does not have a table range and the ColumnIndexInTableArray property is null, first column from within the range will be taken into consideration by this function and all the others ignored.</param>
        /// <param name="exactMatch">True for the exact match, otherwise the value returned will be the closest match to the value as which the search was performed. This is only supported for numeric values. For dates/times use the lookup activity instead. Only the default option is enabled for strings. </param>
        /// <returns>The value found by the lookup or a null value if any errors are encountered or nothing was found at the index.</returns>
        public static object VLookup(this IReadRangeRef sourceRange, object label, int? columnIndex, bool exactMatch)
        {
            // A null columnIndex makes the search use the first column of the range.
            VLookupX.CheckParams(sourceRange, label);
            return VLookupX.VLookupInternal(sourceRange, label, columnIndex, exactMatch);
        }
        
        /// <summary>
        /// Searches the specified range for a specified value and ends the search when the first match is found.
        /// </summary>
        /// <param name="sourceRange">The reference to the range to be searched in. The first column from the range will be taken into consideration by default and this behavior can be changed if the ColumnIndexInArrayTable is supplied.</param>
        /// <param name="label">Value to find inside of the range.</param>
        public static object VLookup(this IReadRangeRef sourceRange, object label)
        {
            VLookupX.CheckParams(sourceRange, label);
            // Searches the first column for an exact match.
            return VLookupX.VLookupInternal(sourceRange, label, null, true);
        }

        /// <summary>
        /// Writes the new value in the cell. Reference.
        /// </summary>
        /// <param name="cell">An existing <see cref="IReadWriteCellRef{EIWorkbook}"/> reference that will be used to write the new value in.</param>
        /// <param name="value">The value to write in the cell.</param>
        /// <param name="rowOffset">The offset of the rows from base cell
        /// <example>
        /// If workbook.Range["A2"] is taken as a base cell and rowOffset is 10 then, the target cell
        /// will be A12
        /// </example>
        /// </param>
        public static void WriteCell(this IReadWriteCellRef cell, object value, int rowOffset)
        {
            WriteCellX.CheckParams(cell);
            // The cancellation callback always returns false, so this write cannot be cancelled.
            // The target cell is moved rowOffset rows down, for example A2 with an offset of 10
            // writes to A12.
            WriteCellX.WriteCellInternal(cell, value, rowOffset, () => false);
        }
        
        /// <summary>
        /// Writes the new value in the cell. Reference.
        /// </summary>
        /// <param name="cell">An existing <see cref="IReadWriteCellRef{EIWorkbook}"/> reference that will be used to write the new value in.</param>
        /// <param name="value">The value to write in the cell.</param>
        public static void WriteCell(this IReadWriteCellRef cell, object value)
        {
            // An offset of zero writes to the cell itself.
            WriteCell(cell, value, 0);
        }

        /// <summary>
        /// Writes a data table to a target excel range.
        /// </summary>
        /// <param name="destination">The worksheet range to write the DataTable to.</param>
        /// <param name="source">The DataTable to be written to the specified worksheet range.</param>
        /// <param name="append">Indicates if the new cell(s) should replace previous cell(s) or be appended within the next cell. If true, the DataTable will be added starting from the cell just under the destination</param>
        /// <param name="excludeHeaders">Indicates if the column names from the DataTable should be written as headers in the cell range</param>
        /// <param name="ignoreEmptySource">Indicates whether the function should throw an error if the DataTable is empty or null</param>
        public static void WriteRange(this IReadWriteRangeRef destination, DataTable source, bool append, bool excludeHeaders, bool ignoreEmptySource)
        {
            // With ignoreEmptySource false, an empty or null DataTable is reported as an error
            // before anything is written.
            WriteRangeX.CheckParams(ignoreEmptySource, excludeHeaders, source, destination);
            WriteRangeX.WriteRangeInternal(destination, source, append, excludeHeaders);
        }

        /// <summary>
        /// Writes a data table to a target excel range.
        /// </summary>
        /// <param name="destination">The worksheet range to write the DataTable to.</param>
        /// <param name="source">The DataTable to be written to the specified worksheet range.</param>
        /// <param name="append">Indicates if the new cell(s) should replace previous cell(s) or be appended within the next cell. If true, the DataTable will be added starting from the cell just under the destination</param>
        /// <param name="excludeHeaders">Indicates if the column names from the DataTable should be written as headers in the cell range</param>
        public static void WriteRange(this IReadWriteRangeRef destination, DataTable source, bool append, bool excludeHeaders)
        {
            // Empty sources are not ignored, so a null or empty table raises an error.
            WriteRange(destination, source, append, excludeHeaders, false);
        }

        /// <summary>
        /// Adds a new sensitivity label to the current workbook.
        /// </summary>
        /// <param name="handle">A reference to the current Excel file.</param>
        /// <param name="label">An existing sensitivity label to register.</param>
        public static void AddSensitivityLabel(this IWorkbookQuickHandle handle, IExcelLabelObject label)
        {
            // Calls the add-or-update routine, so a workbook that already has a label gets it
            // replaced rather than failing.
            AddSensitivityLabelX.AddOrUpdateSensitivityLabelInternal(handle, label);
        }

        /// <summary>
        /// Gets the current sensitivity label of a workbook.
        /// </summary>
        /// <param name="handle">A reference to the current Excel file.</param>
        public static IExcelLabelObject GetSensitivityLabel(this IWorkbookQuickHandle handle)
        {
            return GetSensitivityLabelX.GetSensitivityLabelInternal(handle);
        }
    }
}
