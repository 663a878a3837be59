/*
 * Extension helpers on an Excel ListObject read the data address and column names and add rows,
 * releasing the COM objects they fetch. The private Execute runs a getter through
 * ExcelContextHelper with the Generic context and returns a disposable that releases the fetched
 * object. GetTableAddress first gives an empty table one row, so that DataBodyRange exists when it
 * is read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    internal static class TableExtensionMethods
    {
        public static string GetTableAddress(this ListObject table)
        {
            // An empty table gets one row added as a side effect of reading its address.
            table.EnsureTableHasRows();
            using (Execute(() => table.DataBodyRange, out var range))
            {
                // Returns an A1-style address, or null when the body range is null.
                return range?.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1];
            }
        }

        public static List<string> GetTableColumnNames(this ListObject table)
        {
            List<string> columnNames = new List<string>();
            using (Execute(() => table.ListColumns, out var columns))
            {
                for (int i = 1; i <= columns.Count; i++)
                {
                    var listColumn = columns[i];
                    columnNames.Add(listColumn.Name);
                    // Each ListColumn is released right after its name has been read.
                    Marshal.ReleaseComObject(listColumn);
                }
            }
            return columnNames;
        }

        public static ListRow AddRow(this ListObject table)
        {
            using (table.ListRows.DisposeWithReleaseComObject(out var listRows))
            {
                // The new ListRow is not released here, so the caller owns it.
                return listRows.Add();
            }
        }

        private static void EnsureTableHasRows(this ListObject table)
        {
            using (Execute(() => table.ListRows, out var listRows))
            {
                if (listRows.Count == 0)
                {
                    // The added row is released straight away, because only its existence matters.
                    Marshal.ReleaseComObject(listRows.Add());
                }
            }
        }

        private static IDisposable Execute<T>(Func<T> func, out T excelObject)
            where T : class
        {
            return ExcelContextHelper.Execute(func, ExcelContext.Generic).DisposeWithReleaseComObject(out excelObject);
        }
    }
}
