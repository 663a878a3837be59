/*
 * Decides how a requested worksheet range becomes a DataTable and reports whether a header row was
 * found. ReadRangeData parses the A1 address and tries the paths in order: full-row and single-row
 * header search (when the settings enable it), the two-column key-value layout, a common range
 * whose first row is the header, and finally single-row reading. The sanitize helpers shrink
 * whole-row, whole-column and whole-sheet addresses to the used extent before reading. The
 * single-row and full-row paths find a header row elsewhere on the sheet and name the data columns
 * after it. HeaderOnlyDataReader overrides these paths so that only the header row comes back, cut
 * to the requested width, and ReadRangeOptions carries the settings of one read request.
 */
using System;
using System.Data;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using static UiPath.Excel.ExcelAddressParser;

namespace UiPath.Excel.Activities.Design.Client
{
    /// <summary>
    /// This class is used for structured ranges (DataTables) the purpose of this class is to make code organization a bit better for ReadRange
    /// It is not desired to use a pluggable strategy design pattern since I want each special case to be curated specifically so it would be a hard thing to do and maintain.
    /// </summary>
    class GenericDataReader
    {
        // The formatted (displayed) values; nothing here reads color metadata.
        protected const ReadFormattingOptions DefaultReadFormattingOptions
            = ReadFormattingOptions.DisplayValue;
        protected const bool ExtendSingleCellRanges = false;
        /// <summary>
        /// Temporary column-name prefix that ReadSingleRow gives every column before it assigns the
        /// real header names, so EnsureColumnNameIsUnique never sees a clash with an old name still
        /// sitting on a later, not yet renamed column.
        /// </summary>
        private const string _unique_column_prefix
            = "_xyZt_aBc_" + // a regular column name is less likely to have this strange prefix
              "20220926649" +
             "unIque_"; 

        /// <summary>
        /// Supplies the SearchHeaderForSingleRows and EnableKeyValueRanges switches that
        /// ReadRangeData checks before choosing a read path.
        /// </summary>
        protected readonly ExcelClientSettings _settings;

        /// <summary>
        /// A second gate on the key-value path alongside the EnableKeyValueRanges setting;
        /// HeaderOnlyDataReader returns false here so two-column ranges are never transposed.
        /// </summary>
        protected virtual bool AllowKeyValueRanges => true;

        public GenericDataReader(ExcelClientSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Uses the given input informations to select the parse method that reads the range of the given address.
        /// Includes the special case of key-value range (two columns).
        /// </summary>
        /// <param name="workbookHandle">The workbook handle opened and being used</param>
        /// <param name="headerFound">If a header is found it returns true, if not false.</param>
        /// <returns>The wanted range read with the selected parse method</returns>
        public virtual DataTable ReadRangeData(
            IWorkbookQuickHandle workbookHandle,
            IReadRangeRef range,
            out string writeAddress,
            out bool headerFound)
        {
            // The key-value branch returns without touching writeAddress, so this assignment is
            // what gives the out parameter its value on that path.
            writeAddress = null;
            var parsedAddress = ParseRangeA1Address(range.Address);

            // A whole-row address such as 3:3 goes to ReadFullRow, which looks for a header on the
            // sheet and does not treat the row itself as the header.
            if (_settings.SearchHeaderForSingleRows && parsedAddress.IsFullRowAddress())
            {
                return ReadFullRow(workbookHandle, range, parsedAddress, out writeAddress, out headerFound);
            }

            if (_settings.SearchHeaderForSingleRows && parsedAddress.IsSingleRow())
            {
                return ReadSingleRow(workbookHandle, range, parsedAddress, out writeAddress,out headerFound);
            }

            var wb = range.AsInternal().Parent.GetWorkbook();

            // Both table lookups run before the key-value test because it needs
            // rangeIsInsideTable, and the common-range test below uses all three results.
            bool rangeIsTable = wb.RangeOperations.IsRangeTable(range.Worksheet, range.Address, out var tableName);
            bool rangeIsInsideTable = wb.RangeOperations.IsRangeInsideTable(range.Worksheet, range.Address, out bool insideTableFlag);

            // A range is read as key-value pairs only when it spans exactly two columns, has
            // bounded rows, lies outside any table and has no data in the columns just right and
            // left of it. For example, A1:B5 qualifies when C1:C5 is empty, and column A has no
            // left neighbour to check.
            if (_settings.EnableKeyValueRanges && AllowKeyValueRanges &&
                !rangeIsInsideTable &&
                parsedAddress.GetNumberOfColumns() == 2 &&
                !parsedAddress.IsFullColumnsAddress() && 
                !HasMoreColumns(wb, parsedAddress))
            {
                return ReadKeyValueRange(range, out headerFound);
            }

            // The '|' operators are non-short-circuit ORs; with the parentheses this
            // reads as (first row or empty row above) OR (range is a table and not inside one) OR
            // insideTableFlag; all three sides are always evaluated.
            if ((parsedAddress.FirstAddress.RowNumber == 1 || RowAboveIsEmpty(range, parsedAddress)) | (rangeIsTable && !rangeIsInsideTable) | insideTableFlag)
            {
                return ReadCommonRange(workbookHandle, range, parsedAddress, out writeAddress, out headerFound);
            }

            // Reached when the range neither starts at row 1, nor has a blank row above it, nor is
            // a table, so its first row is taken as data whose header must be found elsewhere.
            return ReadSingleRow(workbookHandle, range, parsedAddress, out writeAddress, out headerFound);
        }

        /// <summary>
        /// Reads a rows-by-columns grid of cell types anchored at the range's first cell, going
        /// straight to the workbook's range operations.
        /// </summary>
        public CellTypeWrapper[][] ReadCellTypes(IWorkbookQuickHandle workbookHandle, IReadRangeRef startRange, int rows, int columns)
        {
            return startRange.AsInternal().Parent.GetWorkbook().RangeOperations.GetCellTypes(startRange.Worksheet, startRange.FirstCell, rows, columns);
        }

        /// <summary>
        /// Checks the column just right of the range and, unless the range starts in column A, the
        /// column just left of it, over the same rows. For B2:C10 it tests D2:D10 and then A2:A10,
        /// and any data in either means the two columns belong to something wider.
        /// </summary>
        bool HasMoreColumns(IExtendedWorkbook workbook, ParsedRangeAddress parsedAddress)
        {
            //Get right column
            var rightColumnAddress = ParseRangeR1C1Address($"R{parsedAddress.FirstAddress.RowNumber}C{parsedAddress.LastAddress.ColumnIndex + 1}:R{parsedAddress.LastAddress.RowNumber}C{parsedAddress.LastAddress.ColumnIndex + 1}");
            // IsRangeEmpty receives an A1-style string built from the parts of the parsed R1C1
            // address.
            var address = $"{rightColumnAddress.LeftCol}{rightColumnAddress.TopRow}:{rightColumnAddress.RightCol}{rightColumnAddress.BottomRow}";

            if (!workbook.RangeOperations.IsRangeEmpty(address))
            {
                return true;
            }

            //Get left column
            if (parsedAddress.FirstAddress.ColumnIndex > 1)
            {
                var leftColumnAddress = ParseRangeR1C1Address($"R{parsedAddress.FirstAddress.RowNumber}C{parsedAddress.FirstAddress.ColumnIndex - 1}:R{parsedAddress.LastAddress.RowNumber}C{parsedAddress.FirstAddress.ColumnIndex - 1}");
                address = $"{leftColumnAddress.LeftCol}{leftColumnAddress.TopRow}:{leftColumnAddress.RightCol}{leftColumnAddress.BottomRow}";

                if (!workbook.RangeOperations.IsRangeEmpty(address))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a one-row address over the same columns one row higher, so B5:D9 checks B4:D4.
        /// The || in ReadRangeData only calls this when the first row is not 1.
        /// </summary>
        bool RowAboveIsEmpty(IReadRangeRef range, ParsedRangeAddress parsedAddress)
        {
            var rowAbove = $"{parsedAddress.FirstAddress.ColumnLetter}{parsedAddress.FirstAddress.RowNumber - 1}:{parsedAddress.LastAddress.ColumnLetter}{parsedAddress.FirstAddress.RowNumber - 1}";
            var wb = range.AsInternal().Parent.GetWorkbook();
            try
            {
                return wb.RangeOperations.IsRangeEmpty(rowAbove);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError($"{nameof(RowAboveIsEmpty)} : {e}");
                // A failed lookup counts as an empty row above, which sends the range to
                // ReadCommonRange with its first row read as the header.
                return true;
            }
        }

        bool RangeIsEmpty(IReadRangeRef range)
        {
            return RangeIsEmpty(range.AsInternal().Parent.GetWorkbook().RangeOperations, range.Address);
        }

        /// <summary>This method calls IsRangeEmpty in the given range operations object and returns true in case of exception</summary>
        bool RangeIsEmpty(IRangeOperations rangeOperations, string rangeAddress)
        {
            try
            {
                return rangeOperations.IsRangeEmpty(rangeAddress);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError($"{nameof(RangeIsEmpty)} : {e}");
                // Because failure reads as empty, ReadSingleRow returns the plain data with
                // headerFound false when the header check throws.
                return true;
            }
        }

        /// <summary>
        /// For whole-sheet, whole-row and whole-column addresses, replaces the open end with the
        /// last used column or row and builds a new range from the handle; any other address comes
        /// back unchanged. For example, B:D whose columns last hold data in rows 12, 30 and 7 ends
        /// at row 30, giving a range that ends at D30.
        /// </summary>
        IReadRangeRef SanitizeRangeAddress(IWorkbookQuickHandle workbookHandle, IReadRangeRef range, ParsedRangeAddress parsedAddress)
        {
            int firstRangeAddressRowIndex = parsedAddress.FirstAddress.RowNumber.Value;
            int lastRangeAddressRowIndex = parsedAddress.LastAddress.RowNumber.Value;
            int firstRangeAddressColumnIndex = parsedAddress.FirstAddress.ColumnIndex;
            int lastRangeAddressColumnIndex = parsedAddress.LastAddress.ColumnIndex;
            string firstRangeAddressColumnLetter = parsedAddress.FirstAddress.ColumnLetter;
            string lastRangeAddressColumnLetter = parsedAddress.LastAddress.ColumnLetter;

            if (parsedAddress.IsWholeSheetAddress())
            {
                (lastRangeAddressColumnLetter, lastRangeAddressRowIndex) = SanitizeWholeSheet(range);
            }
            else if (parsedAddress.IsFullRowsAddress())
            {
                lastRangeAddressColumnLetter = SanitizeRangeAddressColumns(range, firstRangeAddressRowIndex, lastRangeAddressRowIndex);
            }
            else if (parsedAddress.IsFullColumnsAddress())
            {
                lastRangeAddressRowIndex = SanitizeRangeAddressRows(range, firstRangeAddressColumnIndex, lastRangeAddressColumnIndex);
            }
            else
            {
                return range;
            }

            var newRangeAddress = $"{firstRangeAddressColumnLetter}{firstRangeAddressRowIndex}:{lastRangeAddressColumnLetter}{lastRangeAddressRowIndex}";
            return workbookHandle.Sheet[range.Worksheet].Range[newRangeAddress];
        }

        (string, int) SanitizeWholeSheet(IReadRangeRef range)
        {
            // The sheet is set on the workbook before the used-range lookup, which returns the
            // column letter and row number of the extended bottom-right corner.
            var wb = range.AsInternal().Parent.GetWorkbook();
            ((Workbook)wb).SetSheet(range.Worksheet, false);
            return wb.RangeOperations.FindUsedRangeExtendedBottomRightMargins(range.Worksheet);
        }

        /// <summary>
        /// Takes the widest last-data column across every row of the span. Rows 2 to 4 ending in
        /// columns 5, 8 and 3 give 8, returned as the letter H.
        /// </summary>
        private string SanitizeRangeAddressColumns(IReadRangeRef range, int firstRangeAddressRowIndex, int lastRangeAddressRowIndex)
        {
            var wb = range.AsInternal().Parent.GetWorkbook();
            ((Workbook)wb).SetSheet(range.Worksheet, false);

            var lastColumnIndex = wb.RangeOperations.FindLastColumnIndexWithDataFromRow(
                range.Worksheet,
                firstRangeAddressRowIndex);

            if (lastRangeAddressRowIndex > firstRangeAddressRowIndex)
            {
                for (int i = firstRangeAddressRowIndex + 1; i <= lastRangeAddressRowIndex; i++)
                {
                    var lastColumnIndexForCurrentRow = wb.RangeOperations.FindLastColumnIndexWithDataFromRow(range.Worksheet, i);
                    if (lastColumnIndexForCurrentRow > lastColumnIndex && lastColumnIndexForCurrentRow >= 0)
                    {
                        lastColumnIndex = lastColumnIndexForCurrentRow;
                    }
                }
            }

            return ExcelUtilities.ConvertColumnIndexToColumnLetter(lastColumnIndex);
        }

        /// <summary>
        /// The column counterpart of SanitizeRangeAddressColumns: it keeps the deepest last-data
        /// row across every column of the span and returns that row number.
        /// </summary>
        private int SanitizeRangeAddressRows(IReadRangeRef range, int firstRangeAddressColumnIndex, int lastRangeAddressColumnIndex)
        {
            var wb = range.AsInternal().Parent.GetWorkbook();
            ((Workbook)wb).SetSheet(range.Worksheet, false);

            var lastRowIndex = wb.RangeOperations.FindLastRowIndexWithDataFromColumn(
                range.Worksheet,
                firstRangeAddressColumnIndex);

            if (lastRangeAddressColumnIndex > firstRangeAddressColumnIndex)
            {
                for (int i = firstRangeAddressColumnIndex + 1; i <= lastRangeAddressColumnIndex; i++)
                {
                    var lastRowIndexForCurrentCol = wb.RangeOperations.FindLastRowIndexWithDataFromColumn(range.Worksheet, i);
                    if (lastRowIndexForCurrentCol > lastRowIndex && lastRowIndexForCurrentCol >= 0)
                    {
                        lastRowIndex = lastRowIndexForCurrentCol;
                    }
                }
            }

            return lastRowIndex;
        }

        /// <summary>
        /// The range's first row serves as the header, so headerFound is always true here.
        /// Unbounded addresses are first trimmed to used data so that empty rows and columns are
        /// not read.
        /// </summary>
        protected virtual DataTable ReadCommonRange(
            IWorkbookQuickHandle workbookHandle, 
            IReadRangeRef range, 
            ParsedRangeAddress parsedAddress, 
            out string writeAddress, 
            out bool headerFound)
        {
            headerFound = true;
            writeAddress = null;

            if (parsedAddress.IsFullRowsAddress() || parsedAddress.IsFullColumnsAddress() || parsedAddress.IsWholeSheetAddress())
            {
                range = SanitizeRangeAddress(workbookHandle, range, parsedAddress);
            }

            return range.ReadAsDataTable(true, true, true, false, DefaultReadFormattingOptions);
        }

        /// <summary>
        /// Reads the rows without a header, then uses the address recorded in the result's metadata
        /// to find a header row, first as a table header and then by a general search. When a
        /// non-empty header at least as wide as the data is found, the data columns are renamed
        /// after its cells. When no header address is found at all, an empty DataTable is returned
        /// and the data read is dropped.
        /// </summary>
        protected virtual DataTable ReadSingleRow(
            IWorkbookQuickHandle workbookHandle, 
            IReadRangeRef range, 
            ParsedRangeAddress parsedAddress, 
            out string writeAddress,
            out bool headerFound)
        {
            headerFound = false;
            writeAddress = null;

            if (parsedAddress.IsFullRowsAddress() || parsedAddress.IsFullColumnsAddress() || parsedAddress.IsWholeSheetAddress())
            {
                range = SanitizeRangeAddress(workbookHandle, range, parsedAddress);
            }

            var dt = range.ReadAsDataTable(false, false, true, false, DefaultReadFormattingOptions);
            var metadata = dt.GetExcelMetadata();
            // Without metadata or an address, no header can be located, so the data comes back
            // with its default column names and headerFound false.
            if (metadata == null)
            {
                return dt;
            }

            var address = metadata.Address;
            if (address == null)
            {
                return dt;
            }

            var rangeOperations = range.AsInternal().Parent.GetWorkbook().RangeOperations;

            //If row loaded has address "A2:A2" -> then  get the one above -> A1:A1 + read ONE ROW of data " C1:L1" for example
            var headerRowAddress = rangeOperations.FindTableHeaderRowAddressFromSingleCell(range.Worksheet, address, out writeAddress);
            if (headerRowAddress == null)
                headerRowAddress = rangeOperations.FindHeaderRowAddress(range.Worksheet, address);

            if (headerRowAddress != null)
            {
                // A blank header row leaves the data with default names and headerFound false.
                if (RangeIsEmpty(rangeOperations, headerRowAddress))
                {
                    return dt;
                }

                var dtHeaderOnly = workbookHandle
                        .Sheet[range.Worksheet]
                        .Range[headerRowAddress]
                        .ReadAsDataTable(false, false, false, false, DefaultReadFormattingOptions);

                // The header must have a row and cover every data column; a narrower header leaves
                // the columns unnamed and headerFound false.
                if (dtHeaderOnly.Rows.Count >= 1 && dtHeaderOnly.Columns.Count >= dt.Columns.Count)
                {
                    headerFound = true;

                    //Give unique column inner name (make data table readable)
                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        // First pass: every column gets a distinct temporary name so that the
                        // second pass never collides with a name that a later column has not yet
                        // given up.
                        dt.Columns[c].ColumnName = _unique_column_prefix + c;
                    }

                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        var colValue = dtHeaderOnly.Rows[0].ItemArray[c]?.ToString();
                        if (string.IsNullOrEmpty(colValue))
                        {
                            // A blank header cell gets a one-based placeholder, so the third
                            // column becomes "Column (3)".
                            colValue = $"Column ({c + 1})";
                        }

                        var colName = dt.EnsureColumnNameIsUnique(colValue);
                        dt.Columns[c].ColumnName = colName;
                    }
                }
            }
            else
            {
                // No header address could be found, so an empty table is returned instead of the
                // data.
                return new DataTable();
            }

            return dt;
        }

        protected virtual DataTable ReadFullRow(
            IWorkbookQuickHandle workbookHandle, 
            IReadRangeRef range, 
            ParsedRangeAddress parsedAddress, 
            out string writeAddress, 
            out bool headerFound)
        {
            return InternalReadFullRow(workbookHandle, range, parsedAddress, false, out writeAddress, out headerFound);
        }

        /// <summary>
        /// Transposes a two-column range: each row's first cell becomes a column name and its
        /// second cell becomes that column's value in a single output row. Rows (Key1, 5) and
        /// (Key2, 7) give one row with columns Key1 and Key2 holding 5 and 7, and empty or repeated
        /// keys become "EmptyHeader" or are made unique.
        /// </summary>
        protected virtual DataTable ReadKeyValueRange(IReadRangeRef range, out bool headerFound)
        {
            var dt = range.ReadAsDataTable(false, false, false, false, DefaultReadFormattingOptions);

            // Data that is not two columns wide, or has no rows, is returned untransposed with
            // headerFound false.
            if (dt.Columns.Count != 2 || dt.Rows.Count == 0)
            {
                headerFound = false;
                return dt;
            }

            DataTable newDt = new DataTable();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var colValue = dt.Rows[i].ItemArray[0]?.ToString();
                if (string.IsNullOrEmpty(colValue))
                {
                    colValue = "EmptyHeader";
                }
                colValue = newDt.EnsureColumnNameIsUnique(colValue);
                newDt.Columns.Add(colValue);
            }

            // Each source row added exactly one column in order, so index i addresses the matching
            // column of the new row.
            DataRow row = newDt.NewRow();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                row[i] = dt.Rows[i].ItemArray[1];
            }

            newDt.Rows.Add(row);
            headerFound = true;

            return newDt;
        }

        /// <summary>
        /// Starting from a single cell, looks for a table header row and then for any header row,
        /// and reads that row as a header table. headerFound is true whenever an address is found;
        /// otherwise an empty table comes back, and writeAddress is whatever the finders report.
        /// </summary>
        protected DataTable ReadHeaderFromSingleCell(
            IWorkbookQuickHandle workbookHandle, 
            IReadRangeRef range,
            out bool headerFound, 
            out string headerRowAddress, 
            out string writeAddress)
        {
            headerFound = false;

            var rangeOperations = range.AsInternal().Parent.GetWorkbook().RangeOperations;

            //If row loaded has address "A2:A2" -> then the range parameter get the one above -> A1:A1 + read ONE ROW of data " C1:L1" for example
            headerRowAddress = rangeOperations.FindTableHeaderRowAddressFromSingleCell(range.Worksheet, range.Address, out writeAddress);
            if (headerRowAddress == null)
            {
                headerRowAddress = rangeOperations.FindHeaderRowAddressFromSingleCell(range.Worksheet, range.Address, out writeAddress);
            }


            if (headerRowAddress != null)
            {
                headerFound = true;

                var dtHeaderOnly = workbookHandle
                    .Sheet[range.Worksheet]
                    .Range[headerRowAddress]
                    .ReadAsDataTable(true, true, false, false, DefaultReadFormattingOptions);
                return dtHeaderOnly;
            }

            return new DataTable();
        }

        /// <summary>
        /// Reads a whole sheet row by first locating the row's leftmost data cell, finding the
        /// header for that cell, and then, unless only the header is wanted, adding the row's
        /// values under that header. If the requested row is empty, the search looks two rows
        /// higher: for an empty row 5 it inspects row 3.
        /// </summary>
        protected DataTable InternalReadFullRow(
            IWorkbookQuickHandle workbookHandle, 
            IReadRangeRef range, 
            ParsedRangeAddress parsedAddress, 
            bool readHeaderOnly, 
            out string writeAddress, 
            out bool headerFound)
        {
            headerFound = false;
            writeAddress = null;

            var wb = range.AsInternal().Parent.GetWorkbook();
            ((Workbook)wb).SetSheet(range.Worksheet, false);

            var rangeIsEmpty = wb.RangeOperations.IsRangeEmpty(range.Address);

            int firstRangeAddressRowIndex = parsedAddress.FirstAddress.RowNumber.Value;

            if(firstRangeAddressRowIndex > 1 && rangeIsEmpty)
            {
                firstRangeAddressRowIndex = firstRangeAddressRowIndex - 2;
            }

            var firstRangeAddressColumnIndex = wb.RangeOperations.FindColumnIndexWithDataFromRow(
                range.Worksheet,
                firstRangeAddressRowIndex);
            
            // A result of zero or less means no data cell was found in that row, so an empty table
            // is returned.
            if (firstRangeAddressColumnIndex <= 0)
            {
                return new DataTable();
            }
            var firstRangeAddressColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(firstRangeAddressColumnIndex);

            //Read headers using new address
            var rangeOfASingleColumn = workbookHandle
                    .Sheet[range.Worksheet]
                    .Range[$"{firstRangeAddressColumnLetter}{firstRangeAddressRowIndex}:" +
                        $"{firstRangeAddressColumnLetter}{firstRangeAddressRowIndex}"];

            var dt = ReadHeaderFromSingleCell(workbookHandle, rangeOfASingleColumn, out headerFound, out var headerRowAddress, out writeAddress);

            if (writeAddress == null)
            {
                // The default write address points at the originally requested row, not the
                // adjusted one, for example Sheet1!C7:C7.
                writeAddress = $"{range.Worksheet}!{firstRangeAddressColumnLetter}{parsedAddress.FirstAddress.RowNumber}:{firstRangeAddressColumnLetter}{parsedAddress.FirstAddress.RowNumber}";
            }

            if (readHeaderOnly)
            {
                return dt;
            }

            // An empty range has no values to add, and at row 1 the row itself is the header
            // candidate, so only the header table is returned.
            if (rangeIsEmpty || firstRangeAddressRowIndex == 1)
            {
                return dt;
            }

            var headerRowAddressAdjusted = ParseRangeA1Address(headerRowAddress);
            // When the found header is this very row, no separate data row is added.
            if (headerRowAddressAdjusted.FirstAddress.RowNumber == firstRangeAddressRowIndex)
            {
                return dt;
            }

            // The header's column span is reused on the data row, so header C1:L1 and row 7 give
            // C7:L7.
            headerRowAddressAdjusted.FirstAddress.RowNumber = firstRangeAddressRowIndex;
            headerRowAddressAdjusted.LastAddress.RowNumber = firstRangeAddressRowIndex;

            var dtRow = workbookHandle.Sheet[range.Worksheet]
                .Range[headerRowAddressAdjusted.ToStringAddress()]
                .ReadAsDataTable(false, false, false, false, DefaultReadFormattingOptions);

            // The values are copied by position into one new row, and only when the row read
            // covers every header column.
            if (dtRow.Rows.Count >= 1 && dtRow.Columns.Count >= dt.Columns.Count)
            {
                DataRow row = dt.Rows.Add();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    var value = dtRow.Rows[0].ItemArray[i];
                    row[i] = value;
                }
            }

            return dt;
        }
    }

    /// <summary>
    /// A reader that returns only header rows: key-value reading is off, common ranges are cut to
    /// their first row, and full rows are read with readHeaderOnly set.
    /// </summary>
    class HeaderOnlyDataReader : GenericDataReader
    {
        public HeaderOnlyDataReader(ExcelClientSettings settings) : base(settings)
        {

        }

        protected override bool AllowKeyValueRanges => false;

        /// <summary>
        /// Moving the last cell up to the first row turns B3:E20 into B3:E3 before the single-row
        /// override runs. A missing last address stays null.
        /// </summary>
        protected override DataTable ReadCommonRange(
            IWorkbookQuickHandle workbookHandle, 
            IReadRangeRef range, 
            ParsedRangeAddress parsedAddress, 
            out string writeAddress,
            out bool headerFound)
        {
            writeAddress = null;
            //Keep the first address untouched, but last address adjusted to the first address to perform a ReadSingleRow
            return ReadSingleRow(
                    workbookHandle, 
                    range, 
                    new ParsedRangeAddress
                    {
                        FirstAddress = parsedAddress.FirstAddress,
                        LastAddress = parsedAddress.LastAddress == null ?
                                            null :
                                            new ParsedCellAddress()
                                            {
                                                ColumnLetter = parsedAddress.LastAddress.ColumnLetter,
                                                RowNumber = parsedAddress.FirstAddress.RowNumber,
                                                IsFixedColumn = parsedAddress.LastAddress.IsFixedColumn,
                                                IsFixedRow = parsedAddress.FirstAddress.IsFixedRow,
                                            }
                    },
                    out writeAddress,
                    out headerFound);
        }

        /// <returns>Single data table with headers, but in case unnecessary columns, removed</returns>
        protected override DataTable ReadSingleRow(
            IWorkbookQuickHandle workbookHandle, 
            IReadRangeRef range, 
            ParsedRangeAddress parsedAddress, 
            out string writeAddress,
            out bool headerFound)
        {
            // The header search starts from the first cell alone, so B3:E3 looks up from B3:B3.
            var readSingleCell = parsedAddress.FirstAddress.ToStringAddress() + ":" +
                                       parsedAddress.FirstAddress.ToStringAddress();
            var rangeSingleCell = workbookHandle.Sheet[range.Worksheet].Range[readSingleCell];

            var dt = ReadHeaderFromSingleCell(workbookHandle, rangeSingleCell, out headerFound, out _, out writeAddress);

            //HeaderOnlyDataReader demands additional filtering
            if (dt == null || parsedAddress.IsCellAddress())
            {
                return dt;
            }

            // Drops header columns beyond the requested width: for B3:D3 (3 columns) and a
            // 6-column header, columns 5, 4 and 3 are removed in that order. A single-cell address
            // keeps every header column.
            for (int i = dt.Columns.Count - 1; i >= parsedAddress.GetNumberOfColumns(); i--)
            {
                dt.Columns.RemoveAt(i);
            }

            if (writeAddress == null)
            {
                return dt;
            }

            //Check for the output write range address and adjust it to the number of columns being used for the data table range
            var adjustedWriteAddress = ParseRangeA1Address(writeAddress);
            // The write address is narrowed by the number of columns dropped. For C1:L1 (10
            // columns) and a 3-column table, the right index is 12 - (10 - 3) = 5, column E,
            // giving Sheet!C1:E1.
            var numberOfColumns = adjustedWriteAddress.GetNumberOfColumns();
            if (numberOfColumns <= dt.Columns.Count)
            {
                return dt;
            }

            var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(adjustedWriteAddress.RightColIndex - (numberOfColumns - dt.Columns.Count));
            writeAddress = $"{range.Worksheet}!{adjustedWriteAddress.LeftCol}{adjustedWriteAddress.TopRow}:{columnLetter}{adjustedWriteAddress.BottomRow}";
            return dt;
        }

        protected override DataTable ReadFullRow(
            IWorkbookQuickHandle workbookHandle, 
            IReadRangeRef range, 
            ParsedRangeAddress parsedAddress, 
            out string writeAddress, 
            out bool headerFound)
        {
            // readHeaderOnly true makes InternalReadFullRow return as soon as the header is found,
            // before any data row is added.
            return InternalReadFullRow(workbookHandle, range, parsedAddress, true, out writeAddress, out headerFound);
        }
    }

    /// <summary> Data structure used to pass ReadRange options to a handler based on the communication channel in use </summary>
    public sealed class ReadRangeOptions
    {
        // Client options

        /// <summary>
        /// Excel process id
        /// </summary>
        public int ProcessId { get; set; }

        /// <summary>
        /// Excel window handle - nullable <see cref="IntPtr.Zero"/> is used in place of null
        /// </summary>
        public int? WindowHwnd { get; set; }

        /// <summary>
        /// Excel worksheet name
        /// </summary>
        public string SheetName { get; set; }

        /// <summary>
        /// A1 or R1C1 Address of range to read
        /// </summary>
        public string LocalAddress { get; set; }

        /// <summary>
        /// Read mode of the read range activity/handler
        /// </summary>
        public ReadRangeMode ReadMode { get; set; }

        /// <summary>
        /// <see langword="true"/> if the address of the range is R1C1
        /// </summary>
        public bool IsR1C1Address { get; set; }

        /// <summary>
        /// Amount of rows to read for cell types. 
        /// Created to separate between ReadCells and ReadRange.
        /// </summary>
        public int? CellTypeRows { get; set; }
        /// <summary>
        /// Amount of columns to read for cell types
        /// Created to separate between ReadCells and ReadRange.
        /// </summary>
        public int? CellTypeColumns { get; set; }
    }
}
