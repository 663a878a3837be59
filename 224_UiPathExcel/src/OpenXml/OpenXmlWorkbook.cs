/*
 * Wraps the workbook part of an opened spreadsheet document. The constructor builds one sheet
 * wrapper per worksheet part, keyed by converted sheet name, and then parses the workbook's
 * defined names into named ranges. Each sheet receives this object and calls back into it to
 * resolve named ranges and to decide whether a cell holds a date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using UiPath.Excel.Helpers;

namespace UiPath.Excel.OpenXml
{
    internal class OpenXmlWorkbook
    {
        // It uses relationship Id to filter sheet
        // https://docs.microsoft.com/en-us/office/open-xml/how-to-open-a-spreadsheet-document-for-editing#code-try-4
        private IDictionary<string, OpenXmlSheet> _sheetsDictionary = new Dictionary<string, OpenXmlSheet>();
        private readonly WorkbookPart _workbookPart;

        public OpenXmlWorkbook(SpreadsheetDocument document)
        {
            _workbookPart = document.WorkbookPart;
            LoadSheets();
            LoadNamedRanges();
        }

        public IEnumerable<OpenXmlSheet> Sheets => _sheetsDictionary.Values;

        public IEnumerable<OpenXmlNamedRange> NamedRanges { get; private set; }

        public OpenXmlSheet Sheet(string sheetName)
        {
            // An unknown name leaves sheet at its default, so the method returns null.
            _sheetsDictionary.TryGetValue(sheetName, out var sheet);
            return sheet;
        }

        public OpenXmlRange GetNamedRange(string sheetName, string rangeAddress)
        {
            sheetName = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(sheetName);
            // Only the sheet name is converted; rangeAddress must match the defined name exactly.
            // The result is the first range of the first match, or null when there are no named
            // ranges or no match.
            return NamedRanges?.FirstOrDefault(x => x.SheetName == sheetName && x.Name == rangeAddress)?.Ranges?.FirstOrDefault();
        }

        public bool IsDateFormatedCell(Cell cell)
        {
            // Style index 0 is the default cell format, which is treated as not a date.
            if (cell.StyleIndex == null || cell.StyleIndex == 0)
                return false;

            var stylesheet = _workbookPart.WorkbookStylesPart?.Stylesheet;
            var item = stylesheet?.CellFormats?.ElementAt((int)cell.StyleIndex.Value);
            var cellFormat = (DocumentFormat.OpenXml.Spreadsheet.CellFormat)item;
            var numberFormat = stylesheet?.NumberingFormats?.Elements<NumberingFormat>()
                .FirstOrDefault(nf => nf.NumberFormatId?.Value == cellFormat.NumberFormatId?.Value);

            // In excel, the format that is built in code in specified with ID instead of a string that is describing the format
            // The dates format will have ID values from 14 to 22
            // For other formats, a properly string is specified
            if (cellFormat.NumberFormatId >= 14 && cellFormat.NumberFormatId <= 22)
            {
                return true;
            }

            if (numberFormat != null && numberFormat.FormatCode != null)
            {
                // Custom format codes containing "yy" or "dd" count as dates; for example,
                // "dd/mm/yyyy" matches, while "hh:mm" does not.
                if (numberFormat.FormatCode.Value.Contains("yy") || numberFormat.FormatCode.Value.Contains("dd"))
                {
                    return true;
                }
            }
            return false;
        }

        private void LoadNamedRanges()
        {
            var definedNames = _workbookPart.Workbook.DefinedNames;
            if (definedNames == null)
                return;

            // The query is deferred, so every enumeration of NamedRanges parses the defined names
            // again. Names whose parsing throws become null and are filtered out.
            NamedRanges = definedNames.OfType<DefinedName>().Select(GetXmlNamedRange).WhereNotNull();
        }

        private static OpenXmlNamedRange GetXmlNamedRange(DefinedName definedName)
        {
            try
            {
                return new OpenXmlNamedRange(definedName.Text)
                {
                    IsHidden = definedName.Hidden != null && definedName.Hidden,
                    Name = definedName.Name
                };
            }
            catch (Exception) { }
            // Any exception from parsing or setting properties turns into a null result.
            return null;
        }

        private void LoadSheets()
        {
            var sharedStringTablePart = _workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
            var stringsTable = sharedStringTablePart?.SharedStringTable;

            // Maps relationship id to its Sheet element. Sheets without an id are left out.
            var sheets = _workbookPart.Workbook.Sheets.Elements<Sheet>()
                .Where(sheet => sheet.Id.HasValue)
                .ToDictionary(sheet => sheet.Id.Value, sheet => sheet);

            var sheetsEnumerable = _workbookPart.WorksheetParts
                .Select(sheetPart =>
                {
                    var id = _workbookPart.GetIdOfPart(sheetPart);
                    sheets.TryGetValue(id, out var sheet);
                    return new OpenXmlSheet(sheetPart, sheet, stringsTable, this);
                });

            // ToDictionary throws if two sheets convert to the same name.
            _sheetsDictionary =
                sheetsEnumerable
                    .ToDictionary(sheet => UiPath.Excel.Helpers.ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(sheet.SheetName), sheet => sheet);
        }
    }
}
