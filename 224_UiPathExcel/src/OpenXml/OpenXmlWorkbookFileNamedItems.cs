/*
 * Lists the named things in an OpenXML workbook, such as tables, pivot tables, charts, sheets and
 * defined names, as ExcelNamedItem records. It also lists a table's column names and reads the
 * cells of one row. Each display name goes through ExcelItemNameHelper so `_xHHHH_` escapes appear
 * as the characters they encode. Without a sheet name, items from every sheet are returned sorted
 * by sheet and then by name. With a sheet name, only that sheet's pivot tables, its defined names
 * and its charts are returned; its tables and the sheet itself are not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Drawing.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Excel.Properties;

namespace UiPath.Excel.OpenXml
{
    internal class OpenXmlWorkbookFileNamedItems : IWorkbookNamedItems
    {
        private readonly OpenXmlWorkbook _workbook;

        public OpenXmlWorkbookFileNamedItems(OpenXmlWorkbook workbook)
        {
            _workbook = workbook;
        }

        public IEnumerable<ExcelNamedItem> GetNamedItems(string sheetName = null)
        {
            if (!string.IsNullOrEmpty(sheetName))
            {
                // Null or empty sheet names both select the workbook-wide listing.
                return GetWorksheetLevelNamedItems(sheetName);
            }

            return GetWorkbookLevelNamedItems();
        }

        private IEnumerable<ExcelNamedItem> GetWorkbookLevelNamedItems()
        {
            var excelNamedItems = new List<ExcelNamedItem>();
            foreach (var sheet in _workbook.Sheets)
            {
                excelNamedItems.AddRange(GetTables(sheet));
                excelNamedItems.AddRange(GetPivotTables(sheet));
                excelNamedItems.AddRange(GetCharts(sheet));
                excelNamedItems.Add(GetSheetAsNamedItem(sheet));
            }

            excelNamedItems.AddRange(GetNamedRanges());
            // Sorting uses the default string comparer on the decoded sheet name, then the item
            // name.
            return excelNamedItems
                .OrderBy(ni => ni.Sheet)
                .ThenBy(ni => ni.Name);
        }

        private IEnumerable<ExcelNamedItem> GetWorksheetLevelNamedItems(string sheetName)
        {
            var excelNamedItems = new List<ExcelNamedItem>();
            // An unknown sheet gives an empty list rather than an error.
            var sheet = _workbook.Sheet(sheetName);
            if (sheet == null)
            {
                return excelNamedItems;
            }

            excelNamedItems.AddRange(GetPivotTables(sheet));
            excelNamedItems.AddRange(GetNamedRanges(sheetName));
            excelNamedItems.AddRange(GetCharts(sheet));
            return excelNamedItems;
        }

        /// <summary>
        /// One item per NonVisualDrawingProperties element inside each chart part; Name is decoded
        /// but Address keeps the raw stored name.
        /// </summary>
        private static IEnumerable<ExcelNamedItem> GetCharts(OpenXmlSheet sheet)
        {
            return sheet.Charts
                .SelectMany(c => c.Descendants<NonVisualDrawingProperties>())
                .Select(nvPr => new ExcelNamedItem
                {
                    Name = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(nvPr.Name),
                    Sheet = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(sheet.SheetName),
                    Type = ExcelNamedItemType.Chart,
                    Address = nvPr.Name
                });
        }

        private static IEnumerable<ExcelNamedItem> GetTables(OpenXmlSheet sheet)
        {
            return sheet.Tables.Select(table => new ExcelNamedItem
            {
                Name = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(table.Table.Name),
                Sheet = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(sheet.SheetName),
                Address = table.Table.Reference,
                Type = ExcelNamedItemType.Table
            });
        }

        private static IEnumerable<ExcelNamedItem> GetPivotTables(OpenXmlSheet sheet)
        {
            return sheet.PivotTables.Select(pivotTable => new ExcelNamedItem
            {
                Name = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(pivotTable.PivotTableDefinition.Name),
                Sheet = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(sheet.SheetName),
                Address = pivotTable.PivotTableDefinition.Location.Reference,
                Type = ExcelNamedItemType.PivotTable
            });
        }

        /// <summary>
        /// The sheet is listed under its own decoded name, with that name also used as its sheet
        /// and its address.
        /// </summary>
        private static ExcelNamedItem GetSheetAsNamedItem(OpenXmlSheet sheet)
        {
            return new ExcelNamedItem
            {
                Name = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(sheet.SheetName),
                Sheet = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(sheet.SheetName),
                Address = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(sheet.SheetName),
                Type = ExcelNamedItemType.Sheet
            };
        }

        /// <summary>
        /// Hidden names and names covering several areas are dropped, and the sheet filter ignores
        /// case and culture. Only the first range of each name gives its address and sheet, and the
        /// type is Cell when that range is a single cell, otherwise Range.
        /// </summary>
        private IEnumerable<ExcelNamedItem> GetNamedRanges(string sheetName = null)
        {
            if (_workbook.NamedRanges == null)
            {
                return Enumerable.Empty<ExcelNamedItem>();
            }

            IEnumerable<OpenXmlNamedRange> namedRangeAddresses = _workbook.NamedRanges
                .Where(ShouldIncludeNamedRangeInResults);

            if (!string.IsNullOrEmpty(sheetName))
            {
                namedRangeAddresses = namedRangeAddresses.Where(x =>
                    ExcelValidation.CaseAndCultureInsensitiveEqual(x.SheetName, sheetName));
            }

            return namedRangeAddresses.Select(address =>
            {
                OpenXmlRange range = address.Ranges.First();
                return new ExcelNamedItem
                {
                    Name = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(address.Name),
                    Address = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(range.Address.FullAddress),
                    // openxml range returns some sheet names 'single quoted', windows implementation doesn't do that
                    Sheet = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(range.Address.Sheet).RemoveSingleQuotes(),
                    Type = range.IsSingleCell ? ExcelNamedItemType.Cell : ExcelNamedItemType.Range
                };
            });
        }

        private bool ShouldIncludeNamedRangeInResults(OpenXmlNamedRange namedRange)
        {
            return namedRange.IsHidden == false && namedRange.IsContinuous;
        }

        /// <summary>
        /// An empty table name gives nothing. Without a sheet, the first sheet holding a table of
        /// that name is searched; with a sheet, that sheet is used and an unknown one gives
        /// nothing. A sheet that lacks the table raises TableDoesNotExist.
        /// </summary>
        public IEnumerable<ExcelNamedItem> GetTableFields(string tableName, string sheetName = null)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                return Enumerable.Empty<ExcelNamedItem>();
            }

            OpenXmlSheet sheet = string.IsNullOrWhiteSpace(sheetName)
                ? _workbook.Sheets.FirstOrDefault(sheet => sheet.Tables.Any(t => ExcelValidation.CaseAndCultureInsensitiveEqual(t.Table.Name?.Value, tableName)))
                : _workbook.Sheet(sheetName);

            if (sheet == null)
            {
                return Enumerable.Empty<ExcelNamedItem>();
            }

            TableDefinitionPart table = sheet.Tables
                .FirstOrDefault(x => ExcelValidation.CaseAndCultureInsensitiveEqual(x.Table.Name?.Value, tableName));

            if (table == null)
            {
                throw new ExcelException(UiPath_Excel.TableDoesNotExist);
            }

            return table
                .Table
                .TableColumns
                .Descendants<TableColumn>()
                .Select(col => new ExcelNamedItem
                {
                    Name = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(col.Name),
                    Address = col.Name,
                    Type = ExcelNamedItemType.ColumnName
                });
        }

        /// <summary>
        /// The sheet is matched by name ignoring case and culture. A null address means the sheet's
        /// used range, and an empty sheet throws. A row beyond the range's row count throws, and
        /// each cell's text becomes the item name.
        /// </summary>
        public IEnumerable<ExcelNamedItem> ReadRangeRow(string sheetName, string rangeAddress, int row)
        {
            OpenXmlSheet sheet = _workbook.Sheets.FirstOrDefault(x => ExcelValidation.CaseAndCultureInsensitiveEqual(x.SheetName, sheetName)) ??
                                 throw new ArgumentException(UiPath_Excel.SheetDoesNotExist);

            OpenXmlRange range = rangeAddress == null
                ? sheet.RangeUsed ?? throw new ArgumentException(string.Format(UiPath_Excel.SheetIsEmpty, sheetName))
                : sheet.Range(rangeAddress) ?? throw new ArgumentException(string.Format(UiPath_Excel.RangeDoesNotExist, rangeAddress));

            if (row > range.RowCount)
            {
                throw new ArgumentException(string.Format(UiPath_Excel.InvalidRowIndexSpecified, row));
            }

            return sheet.Read(range, row, true).Select(c =>
                new ExcelNamedItem
                {
                    Name = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(c.Value?.ToString()),
                    Address = c.Address.FullAddress,
                    AddressExpr = c.Value != null ? null : c.Address.ColumnName,
                    Type = ExcelNamedItemType.Cell
                });
        }

        /// <summary>
        /// Returns header candidates only when the used range starts at sheet row 1; a sheet with
        /// no used range, or one whose data starts lower, gives an empty list.
        /// </summary>
        public IEnumerable<ExcelNamedItem> ReadFirstRow(string sheetName)
        {
            var sheet = _workbook.Sheets.FirstOrDefault(x =>
                            ExcelValidation.CaseAndCultureInsensitiveEqual(x.SheetName, sheetName)) ??
                        throw new ArgumentException(UiPath_Excel.SheetDoesNotExist);

            var range = sheet.RangeUsed;
            if (range == null)
            {
                return Enumerable.Empty<ExcelNamedItem>();
            }

            if (range.FirstAddress.RowNumber != 1)
            {
                return Enumerable.Empty<ExcelNamedItem>();
            }

            return sheet.Read(sheet.RangeUsed, 1, true).Select(c =>
                new ExcelNamedItem
                {
                    Name = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(c.Value?.ToString()),
                    Address = c.Address.FullAddress,
                    Type = ExcelNamedItemType.Cell
                });
        }
    }
}
