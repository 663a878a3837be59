using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    /// <summary>
    /// Class for extracting named items from an excel workbook. Is based on the Interop lib
    /// </summary>
    class InteropWorkbookFileNamedItem : IWorkbookNamedItems
    {
        private readonly Microsoft.Office.Interop.Excel.Workbook _workbook;

        public InteropWorkbookFileNamedItem(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            _workbook = workbook;
        }

        /// <inheritdoc/>>
        public IEnumerable<ExcelNamedItem> GetNamedItems(string sheetName = null)
        {
            var tables = new List<ExcelNamedItem>();
            // Each COM object is released as it goes out of scope, so the application is not left
            // with references that keep it running.
            using var sheetsRelease = _workbook.Sheets.DisposeWithReleaseComObject(out var sheets);
            for (var i = 1; i <= sheets.Count; i++)
            {
                using var sheetRelease = ((Worksheet)_workbook.Sheets[i]).DisposeWithReleaseComObject(out var sheet);
                // A sheet entry uses the sheet name for Name, Sheet and Address.
                tables.Add(new ExcelNamedItem() { Name = sheet.Name, Sheet = sheet.Name, Address = sheet.Name, Type = ExcelNamedItemType.Sheet });
                tables.AddRange(GetTables(sheet));
                tables.AddRange(GetPivotTables(sheet));
                tables.AddRange(GetCharts(sheet));
            }
            // Named ranges are workbook-wide and are added once, after all the per-sheet items.
            tables.AddRange(GetNamedRanges(_workbook));
            return tables;
        }

        /// <inheritdoc/>>
        public IEnumerable<ExcelNamedItem> GetTableFields(string tableName, string sheetName = null)
        {
            var namedItems = new List<ExcelNamedItem>();
            using var columnsRelease = GetTableColumnsObject(sheetName, tableName).DisposeWithReleaseComObject(out var columns);
            for (var i = 1; i <= columns.Count; i++)
            {
                using var columnRelease = ((ListColumn)columns[i]).DisposeWithReleaseComObject(out var column);
                namedItems.Add(new ExcelNamedItem() { Name = column.Name, Address = column.Name, Type = ExcelNamedItemType.ColumnName });
            }
            return namedItems;
        }

        /// <inheritdoc/>>
        public IEnumerable<ExcelNamedItem> ReadRangeRow(string sheetName, string rangeAddress, int row)
        {
            IEnumerable<ExcelNamedItem> result;
            using (_workbook.Sheets.DisposeWithReleaseComObject(out var sheets))
            using (GetWorksheetOrDefault(sheetName, sheets).DisposeWithReleaseComObject(out var sheet))
            {
                if (sheet is null)
                {
                    // A named sheet that does not exist usually makes the sheets indexer throw
                    // before this point. Null is reached when the workbook has no sheets and no
                    // name was given.
                    return Enumerable.Empty<ExcelNamedItem>();
                }
                using var usedRangeRelease = sheet.UsedRange.DisposeWithReleaseComObject(out var usedRange);
                // With an explicit address, that range is read. Without one, the used range is
                // read. Each path throws ArgumentException if its range comes back null.
                var range = rangeAddress != null ? sheet.Range[rangeAddress] ?? throw new ArgumentException(string.Format(Excel.Properties.UiPath_Excel.RangeDoesNotExist, rangeAddress)) : usedRange ?? throw new ArgumentException(string.Format(Excel.Properties.UiPath_Excel.SheetIsEmpty, sheetName));
                using var rangeRelease = range.DisposeWithReleaseComObject();
                using var intersectedRelease = ResizeColumnOrRowRangesToUsedRange(usedRange, range).Rows.DisposeWithReleaseComObject(out var intersected);
                result = ReadRow(intersected, row);
            }
            return result;
        }

        public IEnumerable<ExcelNamedItem> ReadFirstRow(string sheetName)
        {
            using var worksheetRelease = _workbook.GetSheet(sheetName).DisposeWithReleaseComObject(out var worksheet);
            if (worksheet == null)
            {
                throw new ArgumentException(UiPath_Excel.SheetDoesNotExist);
            }

            using var usedRangeRelease = worksheet.UsedRange.DisposeWithReleaseComObject(out var usedRange);

            // Returns nothing unless the used range starts on row 1, because otherwise its first
            // row is not the sheet's first row.
            if (usedRange is null || usedRange.Row != 1)
            {
                return Enumerable.Empty<ExcelNamedItem>();
            }
            using var rowsRelease = usedRange.Rows.DisposeWithReleaseComObject(out var rows);
            return ReadRow(rows, 1);
        }

        private IEnumerable<ExcelNamedItem> ReadRow(Microsoft.Office.Interop.Excel.Range rows, int row)
        {
            // Only an index that is too large is rejected here. An index of zero or below reaches
            // Cells with no check.
            if (row > rows.Count)
            {
                throw new ArgumentException(string.Format(Excel.Properties.UiPath_Excel.InvalidRowIndexSpecified, row));
            }
            // Cells[row, i] is relative to the range, so the first column's absolute index is
            // needed to turn i back into a sheet column.
            var firstCellColumn = rows.GetFirstCell().Column;
            var items = new List<ExcelNamedItem>();
            for (var i = 1; i <= rows.ColumnsCount(); i++)
            {
                // Get a range constructed only with that cell
                using var rangeRelease = ((Microsoft.Office.Interop.Excel.Range)rows.Cells[row, i]).DisposeWithReleaseComObject(out var range);
                string name = range.Value2?.ToString();
                if (CellValueIsDateSerialNumber(name, range.NumberFormat))
                {
                    // A cell that failed DateTime.TryParse but carries a date-like number format
                    // is taken as an OLE Automation serial. Its text is parsed back to a double
                    // and shown in the current culture's date format.
                    name = DateTime.FromOADate(double.Parse(name)).ToString();
                }
                // Index and the letter in AddressExpr both use i + firstCellColumn - 1, the cell's
                // absolute column. AddressExpr gets a
                // column letter only when the cell is blank, so blank header cells still have a
                // usable label.
                items.Add(new ExcelNamedItem() { Name = name, Address = range.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1], AddressExpr = string.IsNullOrWhiteSpace(name) ? ExcelUtilities.ConvertColumnIndexToColumnLetter(i + firstCellColumn - 1) : string.Empty, Index = firstCellColumn + i - 1, Type = ExcelNamedItemType.Cell });
            }
            return items;
        }

        private static bool CellValueIsDateSerialNumber(string cellValue, string numberFormat)
        {
            // If a value was not explicitly entered, than it does not have valid data
            if (cellValue.IsNullOrWhiteSpace())
            {
                return false;
            }

            // If it is not parsed as a valid DateTime, but the numberFormat is a date format, then it is a date serial number
            if (!DateTime.TryParse(cellValue, out _) && IsDateFormat(numberFormat))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// The number format is expected to be a string. Calling this with null would throw on
        /// ToLowerInvariant.
        /// </summary>
        private static bool IsDateFormat(string numberFormat)
        {
            var format = numberFormat.ToLowerInvariant();
            // This is a loose test. Any format holding 'd', 'm' or "yy" counts, so a text format
            // such as one with "m" for minutes also passes. The format is lowercased first so case
            // does not matter.
            if (format.Contains('d') || format.Contains('m') || format.Contains("yy"))
                return true;
            return false;
        }

        /// <summary>
        /// Gets a list of named items representing all the tables in the provider worksheet.
        /// </summary>
        /// <param name="sheet">The sheet in which to search for named items.</param>
        /// <returns>A list containing all the tables in a sheet.</returns>
        private IEnumerable<ExcelNamedItem> GetTables(Worksheet sheet)
        {
            var tables = new List<ExcelNamedItem>();
            using var listObjectsRelease = sheet.ListObjects.DisposeWithReleaseComObject(out var listObjects);
            for (var i = 1; i <= listObjects.Count; i++)
            {
                using var tableRelease = ((ListObject)listObjects[i]).DisposeWithReleaseComObject(out var table);
                using var rangeRelease = table.Range.DisposeWithReleaseComObject(out var range);
                tables.Add(new ExcelNamedItem() { Name = table.Name, Sheet = sheet.Name, Type = ExcelNamedItemType.Table, Address = range.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1] });
            }
            return tables;
        }

        /// <summary>
        /// Gets a list of named items representing all the pivot tables in the provider worksheet.
        /// </summary>
        /// <param name="sheet">The sheet in which to search for named items.</param>
        /// <returns>A list containing all the pivot tables in a sheet.</returns>
        private IEnumerable<ExcelNamedItem> GetPivotTables(Worksheet sheet)
        {
            var pivotTables = new List<ExcelNamedItem>();
            // PivotTables(Type.Missing) returns the whole collection. It is used only for its
            // count, and each table is then fetched by a 1-based index.
            using var sheetPivotTablesRelease = ((PivotTables)((_Worksheet)sheet).PivotTables(Type.Missing)).DisposeWithReleaseComObject(out var sheetPivotTables);
            for (var i = 1; i <= sheetPivotTables.Count; i++)
            {
                using var ptRelease = ((PivotTable)((_Worksheet)sheet).PivotTables(i)).DisposeWithReleaseComObject(out var pt);
                // TableRange1 is the pivot table body without the page fields.
                pivotTables.Add(new ExcelNamedItem() { Name = pt.Name, Sheet = sheet.Name, Type = ExcelNamedItemType.PivotTable, Address = pt.TableRange1.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1] });
            }
            return pivotTables;
        }

        /// <summary>
        /// Gets a list of named items representing all the charts in the provider worksheet.
        /// </summary>
        /// <param name="sheet">The sheet in which to search for named items.</param>
        /// <returns>A list containing all the charts in a sheet.</returns>
        private IEnumerable<ExcelNamedItem> GetCharts(Worksheet sheet)
        {
            var charts = new List<ExcelNamedItem>();
            using var chartObjectsRelease = ((ChartObjects)((_Worksheet)sheet).ChartObjects(Type.Missing)).DisposeWithReleaseComObject(out var chartObjects);
            for (var i = 1; i <= chartObjects.Count; i++)
            {
                using var chartRelease = ((ChartObject)((_Worksheet)sheet).ChartObjects(i)).DisposeWithReleaseComObject(out var chart);
                // A chart has no cell range of its own, so its address is the cell under its
                // top-left corner.
                charts.Add(new ExcelNamedItem() { Name = chart.Name, Sheet = sheet.Name, Type = ExcelNamedItemType.Chart, Address = chart.TopLeftCell.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1] });
            }
            return charts;
        }

        /// <summary>
        /// Gets a list of named items representing all the named ranges in a workbook.
        /// </summary>
        /// <param name="workbook">The workbook in which to search for named items.</param>
        /// <returns>A list containing all the named ranges in a workbook.</returns>
        private IEnumerable<ExcelNamedItem> GetNamedRanges(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            using var namesRelease = workbook.Names.DisposeWithReleaseComObject(out var names);
            var namedRanges = new List<ExcelNamedItem>();
            for (int i = 1; i <= names.Count; i++)
            {
                using var nameRelease = names.Item(i).DisposeWithReleaseComObject(out var name);
                var itemName = GetItemName(name);

                // RefersTo looks like "=Sheet1!$A$1". Splitting on '!' gives the sheet part and
                // the address. Anything that splits into a count other than 2, such as a constant
                // or formula, is skipped.
                var refers = ((string)name.RefersTo.ToString())?.Split('!');
                // Named range can only have 2 properties, sheet name and range value
                if (refers != null && refers.Length == 2)
                {
                    var sheet = refers[0]?.TrimStart('=');

                    // Skip ranges that span more than one sheet
                    if (sheet != null && sheet.Contains(':'))
                    {
                        continue;
                    }
                    var cellAddress = refers[1];
                    // If the range value doesn't exist skip this name
                    if (!string.IsNullOrEmpty(cellAddress))
                    {
                        namedRanges.Add(new ExcelNamedItem()
                        {
                            Name = itemName,
                            Sheet = sheet.RemoveSingleQuotes(),
                            Type = cellAddress.Contains(':') ? ExcelNamedItemType.NamedRange : ExcelNamedItemType.Cell,
                            Address = name.Name
                        });
                    }
                }
            }
            return namedRanges;
        }

        /// <summary>
        /// Gets the name of an item so that it does not contain the sheet name.
        /// </summary>
        private static string GetItemName(Name name)
        {
            var itemName = name.Name;

            // Remove sheet name from named range name if present
            if (itemName.Contains('!'))
            {
                // Sheet-scoped names come as "Sheet1!MyName". Only the part after the first '!' is
                // kept.
                itemName = itemName.Split('!')[1];
            }
            return itemName;
        }

        /// <summary>
        /// Gets the worksheet with the provided name or the first one in the list if the sheet name is not provided.
        /// </summary>
        /// <param name="sheetName">The name of the worksheet.</param>
        /// <param name="sheets">A collection of worksheets from where to extract the worksheet.</param>
        /// <returns>The sheet if found, null otherwise.</returns>
        private Worksheet GetWorksheetOrDefault(string sheetName, Microsoft.Office.Interop.Excel.Sheets sheets)
        {
            // A blank name picks the first sheet. The indexer is 1-based.
            return string.IsNullOrWhiteSpace(sheetName) ? sheets.Count > 0 ? sheets[1] : null : sheets[sheetName];
        }

        private Microsoft.Office.Interop.Excel.ListColumns GetTableColumnsObject(string sheetName, string tableName)
        {
            // With no sheet name, every sheet is searched and the first table with a matching name
            // wins. With a sheet name, only that sheet is searched.
            if (sheetName == null)
            {
                using var sheetsRelease = _workbook.Sheets.DisposeWithReleaseComObject(out var sheets);
                for (var i = 1; i <= sheets.Count; i++)
                {
                    using var sheetRelease = (sheets[i] as Worksheet).DisposeWithReleaseComObject(out var sheet);
                    if (sheet == null)
                        continue;
                    using var listObjectsRelease = sheet.ListObjects.DisposeWithReleaseComObject(out var listObjects);
                    for (var j = 1; j <= listObjects.Count; j++)
                    {
                        using var listObjectRelease = ((ListObject)listObjects[j]).DisposeWithReleaseComObject(out var listObject);
                        if (listObject.Name == tableName)
                            return listObject.ListColumns;
                    }
                }
            }
            else
            {
                using var sheetsRelease = _workbook.Sheets.DisposeWithReleaseComObject(out var sheets);
                using var sheetRelease = ((Worksheet)sheets[sheetName]).DisposeWithReleaseComObject(out var sheet);
                try
                {
                    using var listObjectsRelease = sheet.ListObjects.DisposeWithReleaseComObject(out var listObjects);
                    using var listObjectRelease = listObjects[tableName].DisposeWithReleaseComObject(out var listObject);
                    return listObject.ListColumns;
                }
                catch (Exception ex)
                {
                    // Any failure to find the sheet's table is reported as TableDoesNotExist, with
                    // the cause kept as the inner exception.
                    throw new ExcelException(Excel.Properties.UiPath_Excel.TableDoesNotExist, ex);
                }
            }
            // Reached only when the search across all sheets finds no match.
            throw new ExcelException(Excel.Properties.UiPath_Excel.TableDoesNotExist);
        }

        /// <summary>
        /// Resize range columns and rows so that the intersection between them does not return null
        /// </summary>
        /// <param name="usedRange">An excel used range</param>
        /// <param name="range">An excel range constructed only by the row to be read</param>
        private Microsoft.Office.Interop.Excel.Range ResizeColumnOrRowRangesToUsedRange(Microsoft.Office.Interop.Excel.Range usedRange, Microsoft.Office.Interop.Excel.Range range)
        {
            using var appRelease = _workbook.Application.DisposeWithReleaseComObject(out var app);
            // The intersection is taken from the application object because Intersect belongs to
            // it, not to a range.
            using var intersectionRelease = app.Intersect(usedRange, range).DisposeWithReleaseComObject(out var intersection);
            if (intersection == null)
            {
                // With no overlap, Intersect returns null, so the range keeps a single row at its
                // current column width instead of failing.
                return range.Resize[1, range.ColumnsCount()];
            }
            using var rowsRelease = intersection.Rows.DisposeWithReleaseComObject(out var rows);
            using var columnsRelease = intersection.Columns.DisposeWithReleaseComObject(out var columns);
            // Grows the range from its own top-left corner to the bottom-right of the part that
            // overlaps the used range. For example, range B2:B2 and used range A1:D5 intersect at
            // B2, so the new size is (1 + 2 - 2) rows by (1 + 2 - 2) columns. Cells before the
            // range's own start are never added.
            return range.Resize[(rows.Count + rows.Row - range.Row), (columns.Count + columns.Column - range.Column)];
        }
    }
}
