/*
 * Extension helpers over Excel interop ranges that count rows and columns, locate the first, last
 * and append cells, and read a cell's text as Excel formats it or as the user typed a number.
 * Intermediate COM objects (Columns, Rows, Cells, indexed items) are wrapped in
 * DisposeWithReleaseComObject, so each one is released as soon as its value has been read.
 * UserFriendlyText hands formatting to Excel's own TEXT worksheet function. It runs through
 * ExcelContextHelper and the application's ready-state wait.
 */
using System;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Helpers;
using _Excel = Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    internal static class RangeExtensionMethods
    {
        private const string GeneralFormat = "General";
        private const string TextFormat = "@";
        /// <summary>
        /// Passed as the culture of the late-bound TEXT call, so that call does not depend on the
        /// current thread culture.
        /// </summary>
        private static readonly System.Globalization.CultureInfo sEnUsCulture = new("en-US");

        public static int ColumnsCount(this _Excel.Range range)
        {
            // The Columns collection is released when the using block ends, once Count has been
            // read.
            using (range.Columns.DisposeWithReleaseComObject(out Range columns))
            {
                return columns.Count;
            }
        }

        public static int RowsCount(this _Excel.Range range)
        {
            using (range.Rows.DisposeWithReleaseComObject(out Range rows))
            {
                return rows.Count;
            }
        }

        /// <summary>
        /// Exponential notation is for numbers that are too long for Excel to display in the normal way.
        /// 1.61E-307 represents 1.61 * 10^-307.
        /// Calling Range.Value automatically converts exponential notation to a double.
        /// 
        /// Depending on the cell's <see cref="_Excel.Range.NumberFormat"/>, converting a double back to
        /// text may result in converting away the exponential notation.
        /// 
        /// In these cases, <see cref="_Excel.Range.FormulaLocal"/> should be used.
        /// </summary>
        public static string GetUnderlyingNumberForExponentialNotationFormat(this _Excel.Range cell)
        {
            // Only numeric cells come back from Value as double; text, booleans, empty cells and
            // multi-cell arrays return null here.
            if (cell.Value is not double d)
            {
                return null;
            }

            var numberFormat = cell?.NumberFormat?.ToString()?.Trim();
            // Only General, Text ("@") and scientific formats are handled; a format such as "0.00"
            // yields null.
            if (string.IsNullOrWhiteSpace(numberFormat))
            {
                return null;
            }
            else if (numberFormat == GeneralFormat || numberFormat == TextFormat || FormatIsExponentialNotation(numberFormat))
            {
                // The value is a double whose ToString() method will force it into exponential notation, e.g. 1E-19.
                // This is not what we want. We would like to preserve the original string, e.g. "0.0000000000000000001".
                // FormulaLocal will return the original string.
                if (cell.FormulaLocal is string formula && !string.IsNullOrWhiteSpace(formula)
                        && double.TryParse(formula, out _))
                {
                    // FormulaLocal is used only when it parses as a double under the current
                    // culture: a cell typed as 0.0000000000000000001 returns that string instead
                    // of 1E-19, while a formula such as =A1*2 fails the parse and falls back to
                    // d.ToString().
                    return formula;
                }
                return d.ToString();
            }
            return null;
        }

        public static string UserFriendlyText(this _Excel.Range cell, object value, Application application, WorksheetFunction worksheetFunction, string cellAddress, long timeoutMilliseconds = 300000)
        {
            // Null and string values return at once, without calling Excel.
            if (value == null) return null;
            string returnValue = null;
            if (value is string)
            {
                return value.ToString();
            }
            if (cell?.NumberFormat is string format)
            {
                // TEXT applies the cell's format to the value, e.g. 0.5 with format "0%" gives
                // "50%". The call waits for Excel to be ready for up to timeoutMilliseconds,
                // 300000 ms (five minutes) by default.
                return ExcelContextHelper.Execute(() =>
                {
                    application.ExecuteInReadyState(() =>
                    returnValue = (string)typeof(WorksheetFunction).InvokeMember(
                        name: nameof(WorksheetFunction.Text),
                        invokeAttr: System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
                        binder: null,
                        target: worksheetFunction,
                        args: new object[] { value, format },
                        culture: sEnUsCulture
                    ), timeoutMilliseconds, false);
                    // returnValue is assigned inside the inner lambda; if that lambda never runs,
                    // null is returned.
                    return returnValue;
                }, ExcelContext.GetText, new object[] { cellAddress });
            }
            // Reached when NumberFormat is not a single string, for example on a range whose cells
            // have mixed formats.
            return value.ToString();
        }

        public static Range GetDestinationAppendRange(this Range rangeToAppendTo, int startingColumnIndex)
        {
            var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(startingColumnIndex);
            var rowIndexToInsertTo = (rangeToAppendTo.RowsCount() + 1);

            // Range[...] on a range resolves addresses relative to its top-left cell, even with $
            // signs, so row RowsCount+1 is the first row below the range. A 10-row range therefore
            // gives its 11th relative row.
            return rangeToAppendTo.Range[$"${columnLetter}${rowIndexToInsertTo}"];
        }

        public static Range GetLastCell(this Range range)
        {
            using (range.Cells.DisposeWithReleaseComObject(out Range cells))
            {
                // CountLarge used as a linear index picks the last cell in row-major order: for
                // B2:D4 it is 9, which gives D4. The returned cell is not released here.
                return cells[cells.CountLarge];
            }
        }
        public static Range GetFirstCell(this Range range)
        {
            using (range.Cells.DisposeWithReleaseComObject(out Range cells))
            {
                return cells.Item[1] as Range;
            }
        }

        public static Range GetSpecialCellsOrNull(this Range range, XlCellType cellType)
        {
            try
            {
                // SpecialCells throws instead of returning empty when nothing matches; that
                // specific HRESULT becomes null and any other COM error is rethrown.
                return range.SpecialCells(cellType);
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                // No cells were found
                if (comException.HResult == -2146827284)
                {
                    return null;
                }
                throw;
            }
        }

        public static int GetColumnOfItemAtIndex(this Range range, int index)
        {
            // Item takes a 1-based linear index within the range, while Column is the absolute
            // worksheet column number.
            using (((Range)range.Item[index]).DisposeWithReleaseComObject(out Range itemRange))
            {
                return itemRange.Column;
            }
        }

        public static int GetRowOfItemAtIndex(this Range range, int index)
        {
            using (((Range)range.Item[index]).DisposeWithReleaseComObject(out Range itemRange))
            {
                return itemRange.Row;
            }
        }

        /// <summary>
        /// The check ignores case, so "0.00E+00" matches, while "0.00" and negative-exponent
        /// patterns such as "0E-0" do not.
        /// </summary>
        internal static bool FormatIsExponentialNotation(string format) => format.Length > 2 && format.ToLower().Contains("e+0");
    }
}
