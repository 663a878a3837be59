/*
 * Flattens an Excel range, or a selection made of several areas, into one two-dimensional array
 * whose bounds start at 1, the same shape Excel returns for multi-cell values. BuildFromAreas
 * first sizes the result with InitializeResultMatrix. PopulateResult then extracts each area
 * through one of the ExtractRangeTo2DArray overloads and copies it in at a row and column offset.
 * Areas whose first cell is on the same row as the previous area's first cell sit side by side in
 * one band, and any other area starts a new band below.
 */
using System;
using UiPath.Excel.Properties;
using Microsoft.Office.Interop.Excel;
using Exception = System.Exception;

namespace UiPath.Excel.Helpers;

internal static class AreaHelper
{
    /// <summary>
    /// Returns null for a null range. With preserveFormat, a cell's displayed Text replaces its
    /// Value, but empty cells stay null rather than becoming text.
    /// </summary>
    public static T[,] ExtractRangeTo2DArray<T>(Microsoft.Office.Interop.Excel.Range range, bool preserveFormat)
    {
        if (range == null)
        {
            return null;
        }
        // A single cell's Value is a scalar, not an array, so it is placed in a 1x1 array with
        // bounds starting at 1 to match the multi-cell shape.
        if (range.Count == 1)
        {
            var result = (T[,])Array.CreateInstance(typeof(T), new[] { 1, 1 }, new[] { 1, 1 });
            result[1, 1] = preserveFormat && range.Value != null ? range.Text : range.Value;
            return result;
        }
        if (!preserveFormat)
        {
            // For several cells Value is already a 1-based two-dimensional array; if T is not its
            // element type, the as-cast yields null rather than throwing.
            return range.Value as T[,];
        }

        using var columnsWrapper = range.Columns.DisposeWithReleaseComObject(out var columns);
        using var rowsWrapper = range.Rows.DisposeWithReleaseComObject(out var rows);
        // Text has to be read cell by cell, so the result is sized from the row and column counts
        // and filled by a double loop.
        var temp = (T[,])Array.CreateInstance(typeof(T), new[] { rows.Count, columns.Count }, new[] { 1, 1 });

        for (int i = 1; i <= rows.Count; i++)
        {
            for (int j = 1; j <= columns.Count; j++)
            {
                Microsoft.Office.Interop.Excel.Range cellRange = range.Cells[i, j];
                // The wrapper is disposed at the end of each inner iteration, so only one cell
                // object is held at a time.
                using var cellWrapper = cellRange.DisposeWithReleaseComObject();
                temp[i, j] = cellRange.Value == null ? null : cellRange.Text;
            }
        }

        return temp;
    }

    /// <summary>
    /// Uses the same shape rules as the preserveFormat overload, but every cell goes through
    /// cellConverter, the single-cell case included; a null converter falls back to the raw Value.
    /// </summary>
    public static T[,] ExtractRangeTo2DArray<T>(Microsoft.Office.Interop.Excel.Range range, Func<Microsoft.Office.Interop.Excel.Range, T> cellConverter)
    {
        if (range == null)
        {
            return null;
        }

        cellConverter ??= cell => cell.Value;
        if (range.Count == 1)
        {
            var result = (T[,])Array.CreateInstance(typeof(T), new[] { 1, 1 }, new[] { 1, 1 });
            result[1, 1] = cellConverter(range);
            return result;
        }

        using var columnsWrapper = range.Columns.DisposeWithReleaseComObject(out var columns);
        using var rowsWrapper = range.Rows.DisposeWithReleaseComObject(out var rows);

        var temp = (T[,])Array.CreateInstance(typeof(T), new[] { rows.Count, columns.Count }, new[] { 1, 1 });

        for (int i = 1; i <= rows.Count; i++)
        {
            for (int j = 1; j <= columns.Count; j++)
            {
                Microsoft.Office.Interop.Excel.Range cellRange = range.Cells[i, j];
                using var cellWrapper = cellRange.DisposeWithReleaseComObject();
                temp[i, j] = cellConverter(cellRange);
            }
        }

        return temp;
    }

    /// <summary>
    /// A non-null preserveFormat selects the format-based extraction and cellConverter is then
    /// ignored; the converter is used only when preserveFormat is null.
    /// </summary>
    public static T[,] BuildFromAreas<T>(Areas areas, bool? preserveFormat = null, Func<Microsoft.Office.Interop.Excel.Range, T> cellConverter = null)
    {
        var result = InitializeResultMatrix<T>(areas);
        return PopulateResult(areas, result, preserveFormat, cellConverter);
    }

    /// <summary>
    /// Offsets are zero-based and are added to each piece's 1-based indexes. Example with areas
    /// A1:B2, D1:D2 and A5:B5: A1:B2 fills rows 1-2 and columns 1-2, leaving a column offset of 2
    /// and a next band offset of 2. D1:D2 starts on row 1 like the previous area, so it lands in
    /// column 3. A5:B5 starts a new band at row 3, columns 1-2.
    /// </summary>
    private static T[,] PopulateResult<T>(Areas areas, T[,] result, bool? preserveFormat = null, Func<Microsoft.Office.Interop.Excel.Range, T> cellConverter = null)
    {
        // -1 marks that no area has been placed yet; after that it holds the sheet row of the
        // previous area's first cell.
        int previousRow = -1;
        int rowToAddTo = 0;
        int columnToAddToo = 0;
        int currentLastRow = 0;

        for (int i = 1; i <= areas.Count; i++)
        {
            using var areaWrapper = areas[i].DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Range area);
            var element = preserveFormat != null ? ExtractRangeTo2DArray<T>(area, preserveFormat.GetValueOrDefault()) : ExtractRangeTo2DArray(area, cellConverter);
            if (previousRow == -1)
            {
                result.AddFirstOnRow(0, element);
                columnToAddToo = area.ColumnsCount();
                currentLastRow += area.RowsCount();
            }
            else if (area.IsOnRow(previousRow))
            {
                result.AddStartingFromRowAndColumn(rowToAddTo, columnToAddToo, element);
                columnToAddToo += area.ColumnsCount();
            }
            else
            {
                // The next band starts below all earlier bands, because currentLastRow grows only
                // by the height of the first area in each band.
                result.AddFirstOnRow(currentLastRow, element);
                columnToAddToo = area.ColumnsCount();
                rowToAddTo = currentLastRow;
                currentLastRow += area.RowsCount();
            }
            // Only the immediately previous area is compared, so a band is a run of consecutive
            // areas that start on the same sheet row.
            previousRow = area.GetFirstCell().Row;
        }

        return result;
    }

    /// <summary>
    /// The target index is the source index plus the zero-based offset, so offsets of 0 copy a
    /// piece into the top-left corner.
    /// </summary>
    private static void AddStartingFromRowAndColumn<T>(this T[,] matrixToAddTo, int startRow, int startColumn, T[,] matrixToAdd)
    {
        for (int i = 1; i <= matrixToAdd.GetLength(0); i++)
        {
            for (int j = 1; j <= matrixToAdd.GetLength(1); j++)
            {
                matrixToAddTo[i + startRow, j + startColumn] = matrixToAdd[i, j];
            }
        }
    }

    private static void AddFirstOnRow<T>(this T[,] matrixToAddTo, int startRow, T[,] matrixToAdd)
    {
        matrixToAddTo.AddStartingFromRowAndColumn(startRow, 0, matrixToAdd);
    }

    private static bool IsOnRow(this Microsoft.Office.Interop.Excel.Range area, int previousRow)
    {
        using var firstCellWrapper = area.GetFirstCell().DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Range firstCell);
        return firstCell.Row == previousRow;
    }

    /// <summary>
    /// Width is the total column count of the first band only, because isCounted stops column
    /// growth once a second band appears. Height is the sum of the row counts of the first area in
    /// each band. For A1:B2, D1:D2 and A5:B5 this gives 2+1 = 3 rows and 2+1 = 3 columns.
    /// </summary>
    private static T[,] InitializeResultMatrix<T>(Areas areas)
    {
        int rowCount = 0;
        int columnCount = 0;
        bool isCounted = false;
        int previousRow = -1;

        for (int i = 1; i <= areas.Count; i++)
        {
            using var areaWrapper = areas[i].DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Range area);
            using var firstCellWrapper = area.GetFirstCell().DisposeWithReleaseComObject(out Microsoft.Office.Interop.Excel.Range firstCell);
            if (previousRow == -1)
            {
                rowCount = area.Rows.Count;
                columnCount = area.Columns.Count;
            }
            else if (area.IsOnRow(previousRow))
            {
                if (!isCounted)
                {
                    columnCount += area.Columns.Count;
                }
            }
            else
            {
                isCounted = true;
                rowCount += area.Rows.Count;
            }
            previousRow = firstCell.Row;
        }
        return (T[,])Array.CreateInstance(typeof(T), new[] { rowCount, columnCount }, new[] { 1, 1 });
    }
}
