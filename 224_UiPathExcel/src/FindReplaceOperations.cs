/*
 * Runs Find, Replace and ReplaceAll over a range of a chosen sheet of the workbook held by
 * ExtendedWorkbookApplication. FindOrReplace selects the sheet, resolves the range, refuses any
 * replace on a protected sheet, dispatches to the matching helper and autosaves the workbook after
 * a replace. Find and Replace return the relative address of the matched cell or null, while
 * ReplaceAll returns null. Both single-match searches pass the range's last cell as the starting
 * point, so Excel's search, which begins after that cell, wraps around to the range's first cell.
 */
using System;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Excel.Properties;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace UiPath.Excel
{
    internal class FindReplaceOperations : IFindReplaceOperations
    {
        private readonly ExtendedWorkbookApplication _workbookApp;

        public FindReplaceOperations(ExtendedWorkbookApplication app)
        {
            _workbookApp = app;
        }

        public string FindOrReplace(FindReplaceOptions option, FindOrReplaceParams parameters)
        {
            // A null replacement becomes the empty string, which is written back onto the caller's
            // parameters object.
            if (parameters.ReplaceWith == null)
                parameters.ReplaceWith = string.Empty;

            _workbookApp.SetSheet(parameters.Sheet, false);
            string result = null;
            using (SystemExtensions.DisposeWithReleaseComObject(_workbookApp.CurrentWorksheet.get_Range(
                       (object)parameters.RangeAddress, Type.Missing), out var xRange))
            {
                // Only replace options are blocked on protected sheets; the throw happens inside
                // the using, so the range is still released.
                if (option != FindReplaceOptions.Find
                    && _workbookApp.CurrentWorksheet.ProtectContents)
                {
                    throw new NotSupportedException(UiPath_Excel.FindReplaceProtectedSheetError);
                }

                switch (option)
                {
                    case FindReplaceOptions.Find:
                        result = Find(xRange, parameters.ValueToFind, parameters.LookIn,
                            parameters.MatchCase, parameters.MatchEntireCellContent);
                        break;
                    case FindReplaceOptions.ReplaceAll:
                        ReplaceAll(xRange, parameters.ValueToFind, parameters.ReplaceWith,
                            parameters.MatchCase, parameters.MatchEntireCellContent);
                        break;
                    case FindReplaceOptions.Replace:
                        result = ReplaceFirstOccurrence(xRange, parameters.ValueToFind, parameters.ReplaceWith,
                            parameters.MatchCase, parameters.MatchEntireCellContent);
                        break;
                    default:
                        throw new NotSupportedException($"FindReplaceOption {option} is not supported");
                }
            }

            // Autosave runs only when a replace option finished without an exception; a plain Find
            // leaves the workbook untouched.
            if (option != FindReplaceOptions.Find)
                _workbookApp.AutoSaveWorkbook();

            return result;
        }

        private void ReplaceAll(Range range, object valueToSearch, object replaceWith, bool matchCase, bool matchEntireCellContent)
        {
            // Rows are searched first, and every match in the range is replaced in one Excel call.
            var lookAt = GetLookAt(matchEntireCellContent);
            var searchOrder = XlSearchOrder.xlByRows;
            range.Replace(valueToSearch, replaceWith, lookAt, searchOrder, matchCase);
        }

        private string ReplaceFirstOccurrence(Range range, object valueToSearch, object replaceWith, bool matchCase,
            bool matchEntireCellContent)
        {
            using (_workbookApp.XlObject(() => range.GetLastCell(), out var rangeEndCell, ExcelContext.Generic))
            {
                // Always looks in values, unlike Find, which honours the LookIn option.
                var firstOccurrenceRange = range.Find(valueToSearch, rangeEndCell,
                    XlFindLookIn.xlValues, GetLookAt(matchEntireCellContent), XlSearchOrder.xlByRows,
                    XlSearchDirection.xlNext, matchCase);
                if (firstOccurrenceRange == null)
                    return null;

                try
                {
                    string occurrenceCell = firstOccurrenceRange.get_Address(ReferenceStyle: XlReferenceStyle.xlA1)?
                        .RemoveAbsoluteReference();

                    // The matched cell is paired with its right neighbour, or with its left one
                    // when it sits in the last column, giving a two-cell range such as B5:C5 to
                    // replace on instead of the single cell.
                    bool toRight = firstOccurrenceRange.Column != ExcelConstants.XslxMaxColumnIndex;
                    var nextCellColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(toRight
                        ? firstOccurrenceRange.Column + 1
                        : firstOccurrenceRange.Column - 1);
                    var nextCell = $"{nextCellColumnLetter}{firstOccurrenceRange.Row}";

                    using (SystemExtensions.DisposeWithReleaseComObject(
                               _workbookApp.CurrentWorksheet.get_Range(occurrenceCell + ":" + nextCell), out var twoCellRange))
                    using (_workbookApp.XlObject<dynamic>(() => twoCellRange.Cells.get__Default(toRight ? 2 : 1), out var cellWithResult, ExcelContext.Generic))
                    {
                        // The neighbour's value is saved so the finally block can write it back if
                        // the replace changed it. This leaves only the matched cell replaced, even
                        // when Replace throws.
                        dynamic replacedCellValue = cellWithResult.Value2;
                        try
                        {
                            twoCellRange.Replace(valueToSearch, replaceWith, GetLookAt(matchEntireCellContent),
                                XlSearchOrder.xlByRows, matchCase);
                        }
                        finally
                        {
                            if (cellWithResult.Value2 != replacedCellValue)
                                cellWithResult.Value2 = replacedCellValue;
                        }
                    }

                    // The address is returned before the finally releases the found range.
                    return occurrenceCell;
                }
                finally
                {
                    MarshalHelpers.ReleaseAndClearComObject(ref firstOccurrenceRange);
                }
            }
        }

        private string Find(Range range, object value, LookInOptions lookIn, bool matchCase, bool matchEntireCellContent)
        {
            // Mapping first makes an unsupported LookIn option throw before any COM object is
            // taken.
            var mappedLookIn = MapToInterop(lookIn);
            using (_workbookApp.XlObject(() => range.GetLastCell(), out var rangeEndCell, ExcelContext.Generic))
            {
                var resultCell =
                    range.Find(value, rangeEndCell, mappedLookIn, GetLookAt(matchEntireCellContent),
                        XlSearchOrder.xlByRows, XlSearchDirection.xlNext, matchCase);
                try
                {
                    return resultCell?.get_Address(ReferenceStyle: XlReferenceStyle.xlA1)?
                        .RemoveAbsoluteReference();
                }
                finally
                {
                    MarshalHelpers.ReleaseAndClearComObject(ref resultCell);
                }
            }
        }

        private static XlFindLookIn MapToInterop(LookInOptions lookInOption)
        {
            switch (lookInOption)
            {
                case LookInOptions.Values: return XlFindLookIn.xlValues;
                case LookInOptions.Formulas: return XlFindLookIn.xlFormulas;
                default: throw new NotSupportedException($"LookInOption {lookInOption} is not supported");
            }
        }

        private static XlLookAt GetLookAt(bool matchEntireCellContent) =>
            matchEntireCellContent ? XlLookAt.xlWhole : XlLookAt.xlPart;
    }
}
