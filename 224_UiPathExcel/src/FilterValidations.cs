/*
 * Answers questions about a sheet's AutoFilter and tables by comparing Excel range addresses in A1
 * style. Each check runs inside the executor. Every COM object a check takes (AutoFilter, ranges,
 * cells, tables) is held in a scope from DisposeWithReleaseComObject, so it is released when the
 * lambda returns, in reverse order of acquisition.
 */
using System;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace UiPath.Excel
{
    internal class FilterValidations : IFilterValidations
    {
        private readonly ExcelActionExecutor _executor;

        public FilterValidations(ExcelActionExecutor executor)
        {
            _executor = executor;
        }

        /// <summary>
        /// Returns true when the sheet has no AutoFilter, when the filter range has no address, or
        /// when the filter range's address equals the used range's address.
        /// </summary>
        public bool IsAutoFilterUsedRange(string sheet) =>
            _executor.ExecuteForSheet(sheet, xSourceSheet =>
            {
                Range xFilterRange = null;
                using var autoFilterScope =
                    SystemExtensions.DisposeWithReleaseComObject(xSourceSheet.AutoFilter, out var xSourceAutoFilter);
                // With no AutoFilter the scope is null, which using accepts, and xFilterRange
                // stays null so the check below short-circuits to true.
                using var filterRangeScope = xSourceAutoFilter != null
                    ? SystemExtensions.DisposeWithReleaseComObject(xSourceAutoFilter.Range, out xFilterRange)
                    : null;
                using var usedRangeScope =
                    SystemExtensions.DisposeWithReleaseComObject(xSourceSheet.UsedRange, out var xUsedRange);
                return xFilterRange == null ||
                       xFilterRange.get_Address(ReferenceStyle: XlReferenceStyle.xlA1) == null ||
                       xFilterRange.get_Address(ReferenceStyle: XlReferenceStyle.xlA1) ==
                       xUsedRange.get_Address(ReferenceStyle: XlReferenceStyle.xlA1);
            });

        public bool IsAutoFilterSourceRange(string sheet, string sourceRange) =>
            _executor.ExecuteForRange(sheet, sourceRange, (xSourceSheet, xSourceRange) =>
            {
                Range xFilterRange = null;
                using var autoFilterScope =
                    SystemExtensions.DisposeWithReleaseComObject(xSourceSheet.AutoFilter, out var xSourceAutoFilter);
                using var filterRangeScope = xSourceAutoFilter != null
                    ? SystemExtensions.DisposeWithReleaseComObject(xSourceAutoFilter.Range, out xFilterRange)
                    : null;
                // Having no filter counts as matching the source range.
                if (xFilterRange == null || xFilterRange.get_Address(ReferenceStyle: XlReferenceStyle.xlA1) == null)
                    return true;

                using var usedRangeScope =
                    SystemExtensions.DisposeWithReleaseComObject(xSourceSheet.UsedRange, out var xUsedRange);

                using var lastCellScope =
                    SystemExtensions.DisposeWithReleaseComObject(xUsedRange.GetLastCell(), out var lastCell);
                using var sourceLastCellScope =
                    SystemExtensions.DisposeWithReleaseComObject(xSourceRange.GetLastCell(), out var sourceLastCell);

                // Trace of the expected address: for a source of A1:C100 with the used range
                // ending on row 20, it becomes the first cell's address joined with $C$20, so a
                // filter trimmed to the data's last row still counts as matching.
                var expectedAddress = xSourceRange.get_Address(ReferenceStyle: XlReferenceStyle.xlA1);
                // if the source range goes past the used range's last row, the filter is expected to end at the used range's last row
                if (lastCell.Row < sourceLastCell.Row)
                {
                    // use the first cell of the range, but keep the last column of it
                    string xFirstCellAddress;
                    using (SystemExtensions.DisposeWithReleaseComObject(xSourceRange.GetFirstCell(), out var sourceFirstCell))
                    {
                        xFirstCellAddress = sourceFirstCell.get_Address(ReferenceStyle: XlReferenceStyle.xlA1);
                    }

                    var xLastCellAddress =
                        $"${ExcelUtilities.ConvertColumnIndexToColumnLetter(sourceLastCell.Column)}${lastCell.Row}";
                    expectedAddress = xFirstCellAddress + ":" + xLastCellAddress;
                }

                // The comparison is exact on the A1 strings, so both sides use the absolute $
                // references that get_Address returns by default.
                return xFilterRange.get_Address(ReferenceStyle: XlReferenceStyle.xlA1) == expectedAddress;
            });

        /// <summary>
        /// Only checks that an AutoFilter with a range exists; its location is not compared.
        /// </summary>
        public bool HasAutoFilter(string sheet) =>
            _executor.ExecuteForSheet(sheet, xSourceSheet => xSourceSheet.AutoFilter?.Range != null);

        public bool OverlapsAnyTable(string sheet, string sourceRange) =>
            _executor.ExecuteForRange(sheet, sourceRange, (app, xSourceSheet, xSourceRange) =>
            {
                // ListObjects is 1-based, and the loop stops at the first table whose range
                // intersects the source; Intersect returns null when the ranges do not touch.
                for (var i = 1; i <= xSourceSheet.ListObjects.Count; i++)
                {
                    using (SystemExtensions.DisposeWithReleaseComObject(xSourceSheet.ListObjects[i], out var table))
                    using (SystemExtensions.DisposeWithReleaseComObject(table.Range, out var tableRange))
                    {
                        if (app.Intersect(xSourceRange, tableRange) != null)
                            return true;
                    }
                }

                return false;
            });
    }
}
