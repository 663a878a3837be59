using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Charts;
using DocumentFormat.OpenXml.Drawing.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using UiPath.Excel.Helpers;

namespace UiPath.Excel.OpenXml
{
    /// <summary>
    /// Wraps one worksheet part and reads it with a forward-only reader, so only the rows needed
    /// are loaded instead of the whole sheet.
    /// </summary>
    internal class OpenXmlSheet
    {
        private readonly Sheet _sheet;
        private readonly SharedStringTable _sharedStrings;
        private readonly OpenXmlWorkbook _workbook;
        private readonly WorksheetPart _worksheetPart;

        // Lazily computed range of the populated cells, null when the sheet is empty
        private readonly Lazy<OpenXmlRange> _lazyRangeUsed;

        internal OpenXmlSheet(WorksheetPart worksheetPart, Sheet sheet, SharedStringTable sharedStrings, OpenXmlWorkbook workbook)
        {
            _worksheetPart = worksheetPart;
            _sheet = sheet;
            _sharedStrings = sharedStrings;
            _workbook = workbook;

            // The used range is taken from the sheet's dimension element once, on first use. A
            // sheet with no dimension or no rows gets null, so callers must check RangeUsed before
            // using it.
            _lazyRangeUsed = new Lazy<OpenXmlRange>(
                () => {
                    return IsEmpty(out var usedRange)
                        ? null
                        : OpenXmlRange.CreateFromAddressChunks(SheetName, usedRange);
                });
        }

        public string SheetName => _sheet.Name;
        public IEnumerable<TableDefinitionPart> Tables => _worksheetPart.TableDefinitionParts;
        public IEnumerable<PivotTablePart> PivotTables => _worksheetPart.PivotTableParts;
        public IEnumerable<GraphicFrame> Charts => _worksheetPart.DrawingsPart?.WorksheetDrawing?
                                                    .Descendants<TwoCellAnchor>()
                                                    .SelectMany(tca => tca.Descendants<GraphicFrame>())
                                                    .Where(gf => gf.Descendants<ChartReference>().Any())
                                                ?? Enumerable.Empty<GraphicFrame>();

        /// <summary>
        /// Gets a range of cells
        /// </summary>
        /// <param name="rangeAddress"> In format 'A1' for the first cell, or 'A1:F3' for end-to-end ranges. </param>
        public OpenXmlRange Range(string rangeAddress) =>
            _workbook.GetNamedRange(SheetName, rangeAddress) ?? BuildRange(rangeAddress, RangeUsed);

        public OpenXmlRange RangeWithinSheet(string rangeAddress)
        {
            // With no used range the sheet counts as empty, and any requested range is treated as
            // outside it.
            if (RangeUsed == null) return null;

            var range = Range(rangeAddress);
            return RangeUsed.ContainsRange(range) ? range : null;
        }

        public IEnumerable<OpenXmlCell> Read(OpenXmlRange range, int rowNumber, bool includeEmpty)
        {
            var rowInSheet = GetRow(range, rowNumber);
            if (rowInSheet is null)
                return Enumerable.Empty<OpenXmlCell>();

            var cellReferences = rowInSheet.Descendants<Cell>().Where(range.ContainsCell);

            var values = ReadCellValues(cellReferences, range, range.FirstAddress.RowNumber + rowNumber - 1);
            return includeEmpty ? values : values.Where(x => x.Value != null);
        }

        // Method that computes the range containing the populated cells at the time of view/ read
        internal OpenXmlRange RangeUsed => _lazyRangeUsed.Value;

        private OpenXmlRange BuildRange(string rangeAddress, OpenXmlRange rangeUsed) =>
            OpenXmlRange.CreateFromAddressChunks(SheetName, rangeAddress, rangeUsed);

        /// <summary>
        /// Returns the row in OpenXmlRange.
        /// </summary>
        /// <param name="rowNumber">Relative starting at 1 in the OpenXMLRange.</param>
        private Row GetRow(OpenXmlRange range, int rowNumber)
        {
            // Turns the 1-based row inside the range into the sheet row number. For a range
            // starting at B5, rowNumber 3 gives sheet row 7. The text form is compared with the
            // row's index attribute.
            var rowNumberToRead = (range.FirstAddress.RowNumber + rowNumber - 1).ToString();
            using var reader = GetPartReader();
            // A sheet whose data holds no child element yields null, and Read then returns no
            // cells.
            return !SkippedToFirstRowElement(reader) ? null : ReadRow(reader, rowNumberToRead);
        }

        private static Row ReadRow(OpenXmlReader reader, string rowNumberToRead)
        {
            // Walks sibling rows only. When no row has the wanted index, an empty Row comes back
            // instead of null, so Read returns the blank cells of the range.
            while (reader.ElementType == typeof(Row))
            {
                // Only a row element with attributes can carry the row index that is compared
                // here.
                if (reader.HasAttributes && GetCurrentRowNumber(reader) == rowNumberToRead)
                    if (reader.LoadCurrentElement() is Row row)
                        return row;
                reader.ReadNextSibling();
            }
            return new Row();
        }

        private static string GetCurrentRowNumber(OpenXmlReader reader) =>
            reader.Attributes.FirstOrDefault(
                (OpenXmlAttribute a) => a.LocalName == OpenXmlConstants.RowIdAttributeName).Value;

        private OpenXmlReader GetPartReader() => OpenXmlReader.Create(_worksheetPart);

        private static bool SkippedToFirstRowElement(OpenXmlReader reader)
        {
            // Skip the elements until get to the SheetData element. Update the reader with the new element
            reader.Read();
            // The reader starts on the worksheet root. The first child and its siblings are passed
            // over until the sheet data element is reached.
            reader.ReadFirstChild();
            while (reader.ElementType != typeof(SheetData))
                reader.ReadNextSibling();
            // This moves onto the first row. It is false when sheet data has no children.
            return reader.ReadFirstChild();
        }

        /// <summary>
        /// This method will create a list of OpenXmlCells. The length of this list will be the length of the range given as parameter.
        /// Next it will populate this list with the empty cells, to ensure that we return a list with the number of cells equal to the length of the range.
        /// Then it will get the value of the populated cells and replace the null value of that cell in the list. It could happen for a range to have populated cells
        /// outside of the range. In this case, the list will be mapped with the cells in the range.
        /// </summary>
        /// <param name="cellReferences">List of populated cells in a row.</param>
        /// <param name="range">Range of cells that should be read.</param>
        private IEnumerable<OpenXmlCell> ReadCellValues(IEnumerable<Cell> cellReferences, OpenXmlRange range, int currentRowNumber)
        {
            // The list is pre-filled with one null-valued cell per column of the range, addressed
            // on the sheet row being read. The result always has the range's width, and missing
            // cells stay null.
            var cellsValues = new List<OpenXmlCell>();

            for (var columnIndex = range.FirstAddress.ColumnNumber; columnIndex <= range.LastAddress.ColumnNumber; columnIndex++)
            {
                var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(columnIndex);
                var cellAddress = new OpenXmlCellAddress($"{columnLetter}{currentRowNumber}");
                cellsValues.Add(new OpenXmlCell { Value = null, Address = cellAddress });
            }

            var cellsFromRange = cellReferences.Select(cell =>
            {
                string value = null;
                if (cell.CellValue != null)
                {
                    if (cell.DataType != null && cell.DataType == CellValues.SharedString)
                    {
                        // Shared-string cells hold an index into the workbook's shared string
                        // table, not the text itself.
                        var id = int.Parse(cell.CellValue.Text);
                        value = GetTextFromSharedStrings(id);
                    }
                    else if (_workbook.IsDateFormatedCell(cell))
                    {
                        // Date-styled numbers are stored as OLE Automation day serials. They are
                        // turned into a DateTime and rendered with the current culture's format.
                        value = DateTime.FromOADate(double.Parse(cell.CellValue?.Text, CultureInfo.InvariantCulture)).ToString();
                    }
                    else
                    {
                        value = cell.CellValue?.Text;
                    }
                }

                return new OpenXmlCell
                {
                    Value = ExcelItemNameHelper.ConvertOpenXmLToExcelItemName(value),
                    Address = new OpenXmlCellAddress(cell.CellReference)
                };
            });

            foreach (var cellWithValue in cellsFromRange)
            {
                // Cells are placed by their column offset from the range start. Only cells inside
                // the range reach this point, so the index stays within the pre-filled list.
                var index = cellWithValue.Address.ColumnNumber - range.FirstAddress.ColumnNumber;
                cellsValues.ElementAt(index).Value = cellWithValue.Value;
            }

            return cellsValues;
        }

        private string GetTextFromSharedStrings(int id)
        {
            try
            {
                var item = _sharedStrings.ChildElements[id];
                var textElement = item?.ChildElements.FirstOrDefault(x => x.GetType() == typeof(Text));
                // The first Text child is used when there is one. Otherwise the whole item's inner
                // text is returned.
                return textElement?.InnerText ?? item?.InnerText;
            }
            catch (Exception)
            {
                // In rich text, textElement is an element that has more childs of Text type, and it cannot be applied InnerText on it
                // In this case, will return null, because the cell is ignored anyway by StitchingCellValues
                return null;
            }
        }

        // This method iterate through the xml of the sheet and check if it is empty (if sheetDimension == null)
        // or it has populated cells (if sheetDimension != null but no Data (rows) are available) 
        private bool IsEmpty(out string usedRange)
        {
            usedRange = string.Empty;
            bool hasRows = false;

            using var reader = GetPartReader();

            // The scan stops at the first row, so the dimension element, which comes earlier in
            // the part, has already been read.
            while (reader.Read())
            {
                // Set up the used range
                if (reader.ElementType == typeof(SheetDimension))
                {
                    var sheetDimension = reader.LoadCurrentElement() as SheetDimension;
                    usedRange = sheetDimension?.Reference;
                }
                // Check if sheetData exists, another check if sheet is empty
                if (reader.ElementType == typeof(Row))
                {
                    hasRows = true;
                    break;
                }
            }

            // Both a dimension reference and at least one row are required. Either one missing
            // marks the sheet as empty.
            return string.IsNullOrEmpty(usedRange) || !hasRows;
        }
    }
}
