using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Helpers
{
    internal static class RangeHelpers
    {
        private const int AddressMaxLength = 255;

        // Get the data without the first row
        public static Range GetWithoutHeadersOrNull(this Range range)
        {
            var rows = range.RowsCount();
            int columns = range.ColumnsCount();

            //If table has only one row, return null
            if (rows == 1) return null;

            // Shrinks the range by one row, then moves it down one row; a one-row range gives
            // null.
            using (ExcelContextHelper.Execute(
                () => range.Resize[rows - 1, columns],
                ExcelContext.Generic)
                .DisposeWithReleaseComObject(out Range table))
            {
                return table.Offset[1];
            }
        }

        // Get the data with the first row
        public static Range GetWithHeader(this Range range)
        {
            var rows = range.RowsCount();
            int columns = range.ColumnsCount();
            // Grows by one row and shifts up one row; a range starting on row 1 would move above
            // the sheet.
            using (ExcelContextHelper.Execute(
                () => range.Resize[rows + 1, columns],
                ExcelContext.Generic)
                .DisposeWithReleaseComObject(out Range table))
            {
                return table.Offset[-1];
            }
        }

        // Get all the subranges in the form A1:E120
        public static List<Range> GetSubRangeBatchesFromRowRanges(this Range range, IEnumerable<RowRange> subRanges, string listSeparator)
        {
            List<Range> batches = new List<Range>();

            // Addresses are joined with the list separator into strings of at most 255 characters,
            // each becoming one Range.
            string fullRangeBatch = string.Empty;
            using (range.Rows.DisposeWithReleaseComObject(out Range rowsRange))
            {
                foreach (var subRange in subRanges)
                {
                    using (((Range)rowsRange._Default[subRange.EndRowIndex]).DisposeWithReleaseComObject(out Range endRow))
                    {
                        // The last column is taken from the end row of each subrange, and every
                        // batch starts at column A.
                        string lastColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(endRow.ColumnsCount());

                        // we create a new range for every row range to avoid constructing huge range strings representing the whole table
                        string curRangeRow = $"A{subRange.StartRowIndex}:{lastColumnLetter}{subRange.EndRowIndex}";

                        // Example: with a 250-character batch, a 10-character address goes into a
                        // new batch.
                        if (fullRangeBatch.Length + curRangeRow.Length + listSeparator.Length <= AddressMaxLength)
                        {
                            if (fullRangeBatch != string.Empty)
                            {
                                fullRangeBatch += listSeparator;
                            }
                            fullRangeBatch += curRangeRow;
                            continue;
                        }

                        // An address longer than 255 on its own, coming first, would request a
                        // Range with an empty address.
                        Range fullRange = range.Range[fullRangeBatch];
                        batches.Add(fullRange);
                        fullRangeBatch = curRangeRow;
                    }
                }
            }

            if (fullRangeBatch != string.Empty)
            {
                Range fullRange = range.Range[fullRangeBatch];
                batches.Add(fullRange);
            }

            return batches;
        }

        // Get all the subranges that represent the difference between the larger range - smaller range in the form A1:B2, C16:D18
        public static List<Range> GetGapsBetweenRanges(this Microsoft.Office.Interop.Excel.Worksheet currentWorksheet, Range largerRange, Range smallerRange, string listSeparator)
        {
            List<Range> resultRanges = new List<Range>();

            using (largerRange.Rows.DisposeWithReleaseComObject(out Range largerRangeRows))
            {
                // Rows from the first and last cells of the larger range bound the gaps to find.
                int minRowIndex = largerRange.GetRowOfItemAtIndex(1);
                int maxRowIndex = largerRange.GetRowOfItemAtIndex((int)largerRange.CountLarge);

                using (smallerRange.Areas.DisposeWithReleaseComObject(out Areas smallerRangeAreas))
                {
                    // set the current found row index to the min row index of the original range
                    int currentFoundRowIndex = minRowIndex;
                    string fullRangeBatch = string.Empty;
                    string firstColumnName;
                    string lastColumnName;

                    // get the columns of one of the rows inside the original range to know how to compose the subbatches (for ex: in A1 format, they can be A to G)
                    using (((Range)largerRangeRows._Default[maxRowIndex]).DisposeWithReleaseComObject(out Range lastRow))
                    using (lastRow.Columns.DisposeWithReleaseComObject(out Range lastRowColumns))
                    {
                        firstColumnName = ExcelUtilities.ConvertColumnIndexToColumnLetter(lastRowColumns.GetColumnOfItemAtIndex(1));
                        lastColumnName = ExcelUtilities.ConvertColumnIndexToColumnLetter(lastRowColumns.GetColumnOfItemAtIndex((int)lastRowColumns.CountLarge));
                    }

                    for (int i = 1; i <= smallerRangeAreas.Count; i++)
                    {
                        Range area = smallerRangeAreas[i];
                        using (area.DisposeWithReleaseComObject())
                        using (area.Rows.DisposeWithReleaseComObject(out Range areaRows))
                        {
                            int foundRowMinIndex = areaRows.GetRowOfItemAtIndex(1);
                            int foundRowMaxIndex = areaRows.GetRowOfItemAtIndex((int)areaRows.CountLarge);

                            // check if any row between the two ranges wasn't found inside of the smaller range, and add it to the batch results
                            if (foundRowMinIndex > currentFoundRowIndex)
                            {
                                // the missing range format is: A1:E15
                                var currentRangeBatch = $"{firstColumnName}{currentFoundRowIndex}:{lastColumnName}{foundRowMinIndex - 1}";
                                // we need to split the batches into smaller chunks to avoid range too large exception
                                if (fullRangeBatch.Length + currentRangeBatch.Length + listSeparator.Length <= AddressMaxLength)
                                {
                                    if (fullRangeBatch != string.Empty)
                                    {
                                        fullRangeBatch += listSeparator;
                                    }
                                    fullRangeBatch += currentRangeBatch;
                                }
                                else
                                {
                                    var missingRange = currentWorksheet.Range[fullRangeBatch];
                                    resultRanges.Add(missingRange);
                                    fullRangeBatch = currentRangeBatch;
                                }
                            }

                            // Max keeps the position from moving back when areas overlap or come
                            // out of order.
                            currentFoundRowIndex = Math.Max(currentFoundRowIndex, foundRowMaxIndex + 1);
                        }
                    }

                    if (fullRangeBatch != string.Empty)
                    {
                        var missingRange = currentWorksheet.Range[fullRangeBatch];
                        resultRanges.Add(missingRange);
                    }
                    
                    // Rows after the last area form a last gap, added on its own after the
                    // batches.
                    if (currentFoundRowIndex <= maxRowIndex)
                    {
                        var missingRange = currentWorksheet.Range[$"{firstColumnName}{currentFoundRowIndex}:{lastColumnName}{maxRowIndex}"];
                        resultRanges.Add(missingRange);
                    }
                }
            }
            return resultRanges;
        }
    }
}
