/*
 * Turns a completed add-in selection into event arguments. It resolves the response to a sheet
 * range, a whole sheet or a named table on the workbook handle, records the sheet-qualified
 * address and, when the session asked for data, reads the data in one of three shapes. A
 * single-row selection can take column names from a header row that the workbook locates, and a
 * two-column range can be turned into one row of key/value columns. Everything else is read
 * directly with display values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using UiPath.Excel.Activities.Design.Business.AddInContract;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    internal class SelectionResponseDataReader : ISelectionResponseDataReader
    {
        private readonly ExcelAddInProxySettings _settings;

        public SelectionResponseDataReader(ExcelAddInProxySettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Returns null when the selection type is neither Range nor Table, since no range is
        /// resolved.
        /// </summary>
        public ExcelAddInSelectionDoneEventArgs ReadDataAndBuildArgs(IExcelApiConnector excelApiConnector, ExcelAddInSession session, SelectionResponse selectionResponse)
        {
            var workbookHandle = excelApiConnector.GetExcelHandle(session.ExcelWrapper);

            IReadRangeRef readRange = null;

            switch (selectionResponse.Type)
            {
                case SelectionType.Range:
                    // With no address, the whole sheet named in the response is used.
                    if (selectionResponse.Address != null)
                    {
                        readRange = workbookHandle.Sheet[selectionResponse.Sheet].Range[selectionResponse.Address];
                    }
                    else if (selectionResponse.Address == null)
                    {
                        readRange = workbookHandle.Sheet[selectionResponse.Sheet];
                    }

                    break;
                case SelectionType.Table:
                    readRange = workbookHandle.Table[selectionResponse.Name];
                    break;
            }

            if (readRange == null)
            {
                return null;
            }

            var sessionResult = new ExcelAddInSelectionDoneEventArgs
            {
                SelectionAddress = readRange.Worksheet + "!" + readRange.Address,
                SessionId = session.SessionId,
                ProcessId = session.ProcessId,
                WindowHwnd = session.WindowHwnd,
            };

            // The checks run in order, so a one-row selection with header search enabled wins even
            // with two columns; otherwise a two-column range that is not a whole sheet is turned
            // into key/value columns. For example, A5:C5 goes to ReadSingleRow, B2:C10 to
            // ReadKeyValueRange and A1:D10 to the plain read.
            if (session.ReadData)
            {
                // A null parse result fails both special-shape checks and falls through to the
                // plain read.
                var addressParts = ExcelAddressParser.ParseRangeA1Address(readRange.Address);
                if (_settings.SearchHeaderForSingleRows && addressParts != null &&
                    addressParts.FirstAddress?.RowNumber == addressParts.LastAddress?.RowNumber)
                {
                    sessionResult.SelectionData = ReadSingleRow(workbookHandle, readRange);
                }
                else if (_settings.EnableKeyValueRanges && readRange.AsInternal().RangeType != ExcelRangeType.Sheet &&
                    addressParts?.GetNumberOfColumns() == 2)
                {
                    sessionResult.SelectionData = ReadKeyValueRange(readRange);
                }
                else
                {
                    var dataTable = readRange.ReadAsDataTable(true, true, false, false, ReadFormattingOptions.DisplayValue);
                    sessionResult.SelectionData = dataTable;
                }
            }
            return sessionResult;
        }

        /// <summary>
        /// Turns a two-column range into one row: each row's first cell becomes a column name and
        /// its second cell the value in that column. For example, rows (Name, Ann) and (Age, 30)
        /// give columns Name and Age with the single row Ann, 30. A read that is not two columns
        /// wide, or has no rows, is returned unchanged.
        /// </summary>
        private DataTable ReadKeyValueRange(IReadRangeRef range)
        {
            var data = range.ReadAsDataTable(false, false, false, false, ReadFormattingOptions.DisplayValue);
            if (data.Columns.Count != 2 || data.Rows.Count == 0)
            {
                return data;
            }

            var dest = new DataTable();
            var columnNames = new HashSet<string>();
            for (var i = 0; i < data.Rows.Count; i++)
            {
                // A blank or repeated key falls back to "Column i" for row index i, and if that
                // name is taken too, a GUID keeps the names unique. For example, keys (A, A) give
                // columns A and "Column 1".
                var defaultColumnName = $"Column {i}";
                var columnName = data.Rows[i].ItemArray[0]?.ToString() ?? defaultColumnName;
                if (string.IsNullOrEmpty(columnName) || columnNames.Contains(columnName))
                {
                    columnName = defaultColumnName;
                    if (columnNames.Contains(columnName))
                    {
                        columnName = Guid.NewGuid().ToString();
                    }
                }

                dest.Columns.Add(columnName);
                columnNames.Add(columnName);
            }

            // Row i's value goes into column i, which lines up because exactly one column was
            // added per input row.
            var rowData = dest.NewRow();
            for (var i = 0; i < data.Rows.Count; i++)
            {
                rowData[i] = data.Rows[i].ItemArray[1];
            }

            dest.Rows.Add(rowData);
            return dest;
        }

        /// <summary>
        /// Reads the row with generic column names, takes its start address from the table's Excel
        /// metadata and asks the workbook for a header row address. Without metadata, a start
        /// address or a header, the generic names stay. A header is used only if it has a row and
        /// at least as many columns as the selection, and each non-empty header cell then renames
        /// its column.
        /// </summary>
        private DataTable ReadSingleRow(IWorkbookQuickHandle workbookHandle, IReadRangeRef range)
        {
            var selectionData = range.ReadAsDataTable(false, false, false, false, ReadFormattingOptions.DisplayValue);
         
            var metadata = selectionData.GetExcelMetadata();
            if (metadata == null)
            {
                return selectionData;
            }
            var startAddress = metadata.Address;
            if (startAddress == null)
            {
                return selectionData;
            }

            var headerAddress = range.AsInternal().Parent.GetWorkbook().RangeOperations.FindHeaderRowAddress(range.Worksheet, startAddress);
            if (headerAddress != null)
            {
                var headerData = workbookHandle.Sheet[range.Worksheet].Range[headerAddress].ReadAsDataTable(false, false, false, false, ReadFormattingOptions.DisplayValue);
                if (headerData.Rows.Count >= 1 && headerData.Columns.Count >= selectionData.Columns.Count)
                {
                    for (int i = 0; i < selectionData.Columns.Count; i++)
                    {
                        var columnName = headerData.Rows[0].ItemArray[i]?.ToString();
                        if (!string.IsNullOrEmpty(columnName))
                        {
                            var existingIndex = selectionData.Columns.IndexOf(columnName);
                            // A match at the same index only renames a column to its current name.
                            // A match elsewhere is skipped, because DataTable rejects duplicate
                            // column names.
                            if (existingIndex < 0 || existingIndex == i)
                            {
                                selectionData.Columns[i].ColumnName = columnName;
                            }
                        }
                    }
                }
            }
            return selectionData;
        }
    }
}
