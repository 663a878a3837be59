/*
 * Clears Excel ranges and pivot tables through the shared workbook application, then triggers its
 * auto-save. Both public range overloads end up in one private method. That method turns off the
 * sheet's AutoFilter when the target overlaps the filtered area, and only then clears. The address
 * overload resolves the COM range itself and disposes it afterwards.
 */
using Microsoft.Office.Interop.Excel;
using System;
using UiPath.Excel;
using UiPath.Excel.Activities;
using UiPath.Excel.Contract;

namespace UiPath.Excel
{
    internal class ClearOperations : IClearOperations
    {
        private readonly ExtendedWorkbookApplication _workbookApp;

        public ClearOperations(ExtendedWorkbookApplication app)
        {
            _workbookApp = app;
        }

        /// <summary>
        /// Clears all of the specified range's contents.
        /// </summary>
        public void ClearRange(RangeWrapper rangeWrapper)
        {
            ClearRange(rangeWrapper.Range);
        }

        public void ClearRange(string rangeAddress)
        {
            using (_workbookApp.XlRange(rangeAddress, out var rangeToClear))
            {
                ClearRange(rangeToClear);
            }
        }

        /// <summary>
        /// Takes a range it does not dispose, so the caller owns it. The worksheet and AutoFilter
        /// objects fetched here are wrapped by DisposeWithReleaseComObject and disposed when the
        /// block ends.
        /// </summary>
        private void ClearRange(Range rangeToClear)
        {
            using (rangeToClear.Worksheet.DisposeWithReleaseComObject(out var worksheet))
            using (worksheet.AutoFilter.DisposeWithReleaseComObject(out var autoFilter))
            {
                // Worksheet.AutoFilter is null when the sheet has no filter, so the overlap check
                // is skipped.
                if (autoFilter != null)
                {
                    using (autoFilter.Range.DisposeWithReleaseComObject(out var autoFilterRng))
                    using (_workbookApp.ExcelApp.ComObj.Intersect(rangeToClear, autoFilterRng).DisposeWithReleaseComObject(out var intersection))
                    {
                        // Intersect returns null when the two ranges share no cell, and in that
                        // case the filter is left in place.
                        if (intersection != null)
                        {
                            // Switches off filtering for the whole sheet, not just the cleared
                            // part, before Clear runs.
                            worksheet.AutoFilterMode = false;
                        }
                    }
                }

                rangeToClear.Clear();
                _workbookApp.AutoSaveWorkbook();
            }
        }

        public void ClearPivotTable(string pivotTableName)
        {
            using (_workbookApp.XlPivot(pivotTableName, out var pivotTable))
            {
                pivotTable.ClearTable();
            }

            _workbookApp.AutoSaveWorkbook();
        }
    }
}
