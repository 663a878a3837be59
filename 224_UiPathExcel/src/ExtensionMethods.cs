/*
 * Helpers that turn 1-based two-dimensional cell arrays into DataTables, map macro settings to and
 * from Office's automation security values, and read a ClosedXML cell as a plain CLR value.
 * MakeDataTableGeneric first creates the columns from the optional header row. FillRows then
 * copies the remaining rows and, on request, drops trailing blank ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ClosedXML.Excel;
using Microsoft.Office.Core;

namespace UiPath.Excel
{
    public static partial class ExtensionMethods
    {
        /// <summary>
        /// Shortcut with text-typed columns, in which a repeated header name is not renumbered.
        /// </summary>
        public static DataTable MakeDataTable(this object[,] data, bool addHeaders, int colNo, int rowsNo, bool trim)
        {
            return MakeDataTableGeneric(data, addHeaders, colNo, rowsNo, trim, false, false);
        }

        /// <summary>
        /// Builds a table from a 1-based array of rowsNo rows and colNo columns. With addHeaders the
        /// first row names the columns (a blank name is left to the table, which names it ColumnN);
        /// a repeated name fails unless allowDuplicateHeaderNames, which numbers it "Name (2)". With
        /// typedColumns the columns keep the values' own types, else the values are stored as text.
        /// trim drops the trailing blank rows.
        /// </summary>
        public static DataTable MakeDataTableGeneric<T>(this T[,] data, bool addHeaders, int colNo, int rowsNo, bool trim, bool typedColumns, bool allowDuplicateHeaderNames)
        {
            var dataTable = new DataTable();
            for (var col = 1; col <= colNo; col++)
            {
                // Header names come from row 1 only when at least one row exists; a null header
                // cell gives an empty name.
                var name = addHeaders && rowsNo >= 1 ? data[1, col]?.ToString() ?? string.Empty : string.Empty;
                // Empty names skip the uniqueness pass, so the table assigns its own default names
                // to them.
                if (allowDuplicateHeaderNames && name.Length > 0)
                {
                    name = dataTable.EnsureColumnNameIsUnique(name);
                }
                dataTable.Columns.Add(name, typedColumns ? typeof(object) : typeof(string));
            }

            dataTable.FillRows(addHeaders, colNo, rowsNo, trim, data);
            return dataTable;
        }

        internal static void GenerateHeader(this DataTable dataTable, IEnumerable<string> header)
        {
            foreach (var head in header)
            {
                dataTable.Columns.Add(head);
            }
        }

        internal static void FillRows<T>(this DataTable dataTable, bool ignoreFirstRow, int colNo, int rowsNo, bool trim, T[,] dataArr)
        {
            // Row 1 held the headers, so a one-row array with headers leaves the table without
            // rows.
            if (ignoreFirstRow && rowsNo == 1)
            {
                return;
            }
            for (var currRow = ignoreFirstRow ? 2 : 1; currRow <= rowsNo; currRow++)
            {
                var dr = dataTable.NewRow();
                for (var curCol = 1; curCol <= colNo; curCol++)
                {
                    // The array is 1-based and DataRow columns are 0-based, so array column 1
                    // lands in index 0.
                    dr[curCol - 1] = dataArr[currRow, curCol];
                }
                dataTable.Rows.Add(dr);
            }
            // Scans from the last row upward and removes each row whose cells are all null or
            // whitespace text, stopping at the first row with content; blank rows in the middle
            // stay. Five rows with rows 4 and 5 blank leave three.
            if (trim)
            {
                // The copy gives stable indexes while rows are removed from the original. Because
                // only trailing rows are removed, index i names the same row in both tables.
                var dtCopy = dataTable.Copy();
                for (var i = dtCopy.Rows.Count - 1; i >= 0; i--)
                {
                    var allFieldsNull = true;
                    foreach (DataColumn j in dtCopy.Columns)
                    {
                        if (dtCopy.Rows[i].IsNull(j)) continue;
                        var value = dtCopy.Rows[i][j].ToString();
                        if (String.IsNullOrWhiteSpace(value)) continue;
                        allFieldsNull = false;
                    }
                    if (!allFieldsNull)
                    {
                        break;
                    }
                    dataTable.Rows.Remove(dataTable.Rows[i]);
                }
            }
        }

        /// <summary>
        /// DisableAll maps to ForceDisable and ReadFromExcelSettings maps to ByUI; every other
        /// setting falls to Low. ConvertToMacroSettings maps Low back to EnableAll.
        /// </summary>
        internal static MsoAutomationSecurity ConvertToMsoAutomationSecurity(this MacroSetting macroSetting)
        {
            switch (macroSetting)
            {
                case MacroSetting.DisableAll:
                    return MsoAutomationSecurity.msoAutomationSecurityForceDisable;
                case MacroSetting.ReadFromExcelSettings:
                    return MsoAutomationSecurity.msoAutomationSecurityByUI;
                default:
                    return MsoAutomationSecurity.msoAutomationSecurityLow;
            }
        }

        internal static MacroSetting ConvertToMacroSettings(
            this MsoAutomationSecurity msoAutomationSecurity)
        {
            switch (msoAutomationSecurity)
            {
                case MsoAutomationSecurity.msoAutomationSecurityByUI:
                    return MacroSetting.ReadFromExcelSettings;
                case MsoAutomationSecurity.msoAutomationSecurityForceDisable:
                    return MacroSetting.DisableAll;
                default:
                    return MacroSetting.EnableAll;
            }
        }

        /// <summary>
        /// The counter restarts at 2 on each call. With "Name" and "Name (2)" present, "Name"
        /// becomes "Name (3)".
        /// </summary>
        internal static string EnsureColumnNameIsUnique(this DataTable dataTable, string columnName)
        {
            var counter = 2;
            var result = columnName;
            while (dataTable.Columns.Contains(result))
            {
                result = $"{columnName} ({counter})";
                counter++;
            }

            return result;
        }

        /// <summary>
        /// Blank cells return an empty string rather than null, and a value type not listed here
        /// throws InvalidCastException.
        /// </summary>
        internal static object ToObject(this IXLCell cell)
        {
            var cellValue = cell.Value;
            switch (cellValue.Type)
            {
                case XLDataType.Blank: 
                    return string.Empty;
                case XLDataType.Boolean: 
                    return cellValue.GetBoolean();
                case XLDataType.Number: 
                    return cellValue.GetNumber();
                case XLDataType.Text: 
                    return cellValue.GetText();
                case XLDataType.Error: 
                    return cellValue.GetError();
                case XLDataType.DateTime: 
                    return cellValue.GetDateTime();
                case XLDataType.TimeSpan: 
                    return cellValue.GetTimeSpan();
                default:
                    throw new InvalidCastException();
            }
        }
    }
}
