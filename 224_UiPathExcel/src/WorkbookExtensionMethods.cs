using System;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

namespace UiPath.Excel
{
    internal static class WorkbookExtensionMethods
    {
        /// <summary>
        /// Gets the named range in a <see cref="Workbook">Workbook</see>
        /// </summary>
        /// <param name="workbook">A Workbook object to search the range in.</param>
        /// <param name="rangeName">Range Name</param>
        /// <returns>The <see cref="Range" /> with the specified name, or null if the range is not found.</returns>
        public static Range GetNamedRange(this Microsoft.Office.Interop.Excel.Workbook workbook, string rangeName)
        {
            // A null or empty name returns null without touching COM.
            if (string.IsNullOrEmpty(rangeName)) return null;

            try
            {
                Names names;
                // Names.Item throws a COMException for an unknown name. RefersToRange throws when
                // the name is not a range reference. Both are caught below and turned into null.
                using (workbook.Names.DisposeWithReleaseComObject(out names))
                {
                    Microsoft.Office.Interop.Excel.Name namedRange = names.Item(rangeName, System.Type.Missing, System.Type.Missing);
                    if (namedRange != null)
                    {
                        using (namedRange.DisposeWithReleaseComObject())
                        {
                            // The Name object is released, but the returned Range is not. The
                            // caller owns it and must release it.
                            return namedRange.RefersToRange;
                        }
                    }
                }
            }
            catch (COMException)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Method to resize a destination named range by pasting values in a worksheet
        /// To be used when pasting values in a sheet to incorporate resizing the range since this doesn't happen automatically (unlike with ListObjects)
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="destinationName"></param>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        /// <param name="offset"></param>
        public static void TryResizeDestinationNamedRange(this Microsoft.Office.Interop.Excel.Workbook workbook, string destinationName, int rows, int columns, int offset)
        {
            Range destinationNamedRange = workbook.GetNamedRange(destinationName);

            if (destinationNamedRange != null)
            {
                // Change destination named range
                using (destinationNamedRange.DisposeWithReleaseComObject())
                {
                    // Resize
                    int newWidth = columns + (offset - 1);  // First column is already selected
                    int width = Math.Max(destinationNamedRange.ColumnsCount(), newWidth);
                    // Rows are always added below the existing range: 10 rows plus 4 pasted gives
                    // 14.
                    int height = destinationNamedRange.RowsCount() + rows;
                    using (destinationNamedRange.Resize[height, width].DisposeWithReleaseComObject(out Range resizedRange))
                    {
                        // Replace old destination named range
                        resizedRange.Name = destinationName;
                    }
                }
            }
        }

        /// <summary>
        /// Finds a sheet in a given Excel Workbook.
        /// </summary>
        /// <param name="workbook">Workbook COM object</param>
        /// <param name="sheetName">Sheet name</param>
        /// <returns>The sheet with the respective name, or null if the sheet is not found.</returns>
        public static Worksheet GetSheet(this Microsoft.Office.Interop.Excel.Workbook workbook, string sheetName)
        {
            Sheets sheets;
            using (workbook.Sheets.DisposeWithReleaseComObject(out sheets))
            {
                // Sheets is 1-based. The name comparison is exact and case-sensitive.
                for (int i = 1; i <= sheets.Count; i++)
                {
                    Worksheet worksheet = sheets[i];
                    if (worksheet.Name == sheetName)
                    {
                        // The matching sheet is returned unreleased, so the caller owns it. Sheets
                        // that don't match are released as the loop goes.
                        return worksheet;
                    }
                    else
                    {
                        worksheet.DisposeWithReleaseComObject();
                    }
                }
            }

            return null;
        }
    }
}
