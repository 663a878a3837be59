/*
 * Extension helpers that turn a range, table or pivot table reference plus a column name into
 * column indexes and single-column data addresses. A name is matched against header or table
 * column names or, for ranges without headers, read as a column letter and checked against the
 * range bounds. Absolute indexes are 1-based sheet column numbers taken from workbook metadata,
 * and relative indexes are 1-based positions within the range. GetRangeForColumnIndex combines an
 * absolute index with a range's row span to form an address such as "C2:C10".
 */
using System;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.QuickHandle
{
    internal static class RangeRefExtensions
    {
        /// <summary>
        /// Returns true only for a table reference with a non-blank name. In every other case table
        /// stays null.
        /// </summary>
        public static bool TryConvertToTableRef(this IReadRangeRef range, out ITableRef table)
        {
            table = null;
            if (range is ITableRef tableRef &&
                !string.IsNullOrWhiteSpace(tableRef.TableName))
            {
                table = tableRef;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// A table reference yields its name, or the address when that name is null. Any other
        /// range yields its address.
        /// </summary>
        public static string TryGetTableNameOrAddress(this IReadRangeRef range)
        {
            return (range as ITableRef)?.TableName ?? range.Address;
        }

        /// <summary>
        /// Adds the column's 0-based position among the table's column names to the table's first
        /// sheet column. For a table starting at column C (3) where "Price" is second, the result
        /// is 3 + 1 = 4. An unknown name throws ArgumentException.
        /// </summary>
        public static int GetAbsoluteColumnIndexFromColumnName(this ITableRef table, string columnName, IExtendedWorkbook workbook)
        {
            var tableMetadata = workbook.MetadataOperations.GetTableMetadata(table.TableName);
            var tableFirstColumn = workbook.MetadataOperations
                .GetExcelMetadataForRange(tableMetadata.Address, tableMetadata.Worksheet).ColumnStart;

            int tableFirstColumnIndex = tableMetadata.Columns.IndexOf(columnName);
            if (tableFirstColumnIndex < 0)
            {
                throw new ArgumentException(string.Format(Resources.CannotFindColumn, columnName));
            }

            return tableFirstColumn + tableFirstColumnIndex;
        }
        
        /// <summary>
        /// With headers, the name is matched against column names and the 1-based relative index is
        /// shifted by ColumnStart - 1: the third header of a range starting at B (2) gives 3 + 2 -
        /// 1 = 4. Without headers, the name is a column letter that must fall within
        /// ColumnStart..ColumnEnd, or an ExcelException is thrown.
        /// </summary>
        public static int GetAbsoluteColumnIndexFromColumnName(this IReadRangeRef range, bool hasHeaders, string columnName, IExtendedWorkbook workbook)
        {
            int columnIndex;
            var rangeMetadata = workbook.MetadataOperations.GetExcelMetadataForRange(range.Address, range.Worksheet);

            if (columnName == null)
            {
                throw new ArgumentException(Resources.ColumnDoesNotExist);
            }

            if (hasHeaders)
            {
                if (!TryGetRelativeColumnIndex(range, columnName, out columnIndex))
                {
                    throw new ArgumentException(Resources.ColumnDoesNotExist);
                }

                columnIndex = columnIndex + rangeMetadata.ColumnStart - 1;
            }
            else
            {
                columnIndex = UiPath.Excel.Helpers.ExcelUtilities.ConvertColumnLetterToColumnIndex(columnName);
                if (columnIndex < rangeMetadata.ColumnStart || columnIndex > rangeMetadata.ColumnEnd)
                {
                    throw new ExcelException(string.Format(Resources.DeleteColumnX_ColumnOutOfRangeFormat, columnName, range.Address));
                }
            }

            return columnIndex;
        }

        public static string GetAbsoluteDataAddressForPivotTableColumn(this IPivotTableRef pivot, string columnName, IExtendedWorkbook workbook)
        {
            var dataareaAddrress = workbook.PivotTableOperations.GetDataAreaAddress(pivot.TableName, pivot.Worksheet);
            // Pivot columns are always read as column letters, because hasHeaders is passed as
            // false.
            var columnIndex = pivot.GetAbsoluteColumnIndexFromColumnName(false, columnName, workbook);
            return GetRangeForColumnIndex(dataareaAddrress, pivot.Worksheet, columnIndex, workbook);
        }

        /// <summary>
        /// Trace: range B1:D10 with headers and "Qty" as the third column gives column index 4 (D)
        /// and the address "D2:D10".
        /// </summary>
        public static string GetAbsoluteDataAddressForRangeColumn(this IReadRangeRef range, string columnName, bool hasHeaders, IExtendedWorkbook workbook)
        {
            var rangeAddress = workbook.MetadataOperations.GetExcelMetadataForRange(range.Address, range.Worksheet)
                .Address;
            
            var columnIndex = range.GetAbsoluteColumnIndexFromColumnName(hasHeaders, columnName, workbook);
            
            // If we skip the header, we start 1 row later.
            var rowStartOffset = hasHeaders ? 1 : 0;
            return GetRangeForColumnIndex(rangeAddress, range.Worksheet, columnIndex, workbook, rowStartOffset);
        }

        /// <summary>
        /// The returned span starts at the first row of the table's address, with no offset
        /// applied.
        /// </summary>
        public static string GetAbsoluteDataAddressForTableColumn(this ITableRef table, string columnName, IExtendedWorkbook workbook)
        {
            var tableAddress = workbook.MetadataOperations.GetTableMetadata(table.TableName).Address;
            var columnIndex = table.GetAbsoluteColumnIndexFromColumnName(columnName, workbook);
            return GetRangeForColumnIndex(tableAddress, table.Worksheet, columnIndex, workbook);
        }

        /// <summary>
        /// Matches header names only and needs no workbook. extendUsedRange is passed through to
        /// the column lookup.
        /// </summary>
        public static int GetRelativeColumnIndexFromColumnName(this IReadWriteRangeRef range, string columnName, bool extendUsedRange = true)
        {
            if (!TryGetRelativeColumnIndex(range, columnName, out int index, extendUsedRange))
            {
                throw new ArgumentException(Resources.ColumnDoesNotExist);
            }

            return index;
        }
        
        /// <summary>
        /// Without headers, the letter is converted and made relative: column D (4) in a range
        /// starting at B (2) gives 4 - 2 + 1 = 3.
        /// </summary>
        public static int GetRelativeColumnIndexFromColumnName(this IReadRangeRef range, bool hasHeaders, string columnName, IExtendedWorkbook workbook)
        {
            int index;

            if (hasHeaders)
            {
                if (!TryGetRelativeColumnIndex(range, columnName, out index))
                {
                    throw new ArgumentException(Resources.ColumnDoesNotExist);
                }

                return index;
            }

            var rangeMetadata = workbook.MetadataOperations.GetExcelMetadataForRange(range.Address, range.Worksheet);

            var absoluteColumnIndex = UiPath.Excel.Helpers.ExcelUtilities.ConvertColumnLetterToColumnIndex(columnName);
            if (absoluteColumnIndex < rangeMetadata.ColumnStart || absoluteColumnIndex > rangeMetadata.ColumnEnd)
            {
                throw new ExcelException(string.Format(Resources.DeleteColumnX_ColumnOutOfRangeFormat, columnName, range.Address));
            }

            return absoluteColumnIndex - rangeMetadata.ColumnStart + 1;
        }

        /// <summary>
        /// Throws on a null name and returns false when the name is absent from the range's
        /// columns.
        /// </summary>
        private static bool TryGetRelativeColumnIndex(this IReadRangeRef range, string columnName, out int index, bool extendUsedRange = true)
        {
            if (columnName == null)
            {
                throw new ArgumentNullException(nameof(columnName));
            }

            if (!range.GetTableOrRangeColumns(extendUsedRange)
                    .TryGetElementFirstIndex(columnName, out index))
            {
                return false;
            }

            // The found index is 0-based.
            index = index + 1;
            return true;
        }

        /// <summary>
        /// Only the row span of the given address is used. The column comes from
        /// absoluteColumnIndex alone, and the end row is always RowEnd.
        /// </summary>
        private static string GetRangeForColumnIndex(string absoluteRangeAddress, string worksheet, int absoluteColumnIndex, IExtendedWorkbook workbook, int firstRowOffset = 0)
        {
            var absoluteRange = workbook.MetadataOperations.GetExcelMetadataForRange(absoluteRangeAddress, worksheet, true);
            var absoluteColumnLetter = UiPath.Excel.Helpers.ExcelUtilities.ConvertColumnIndexToColumnLetter(absoluteColumnIndex);
            return $"{absoluteColumnLetter}{absoluteRange.RowStart + firstRowOffset}:{absoluteColumnLetter}{absoluteRange.RowEnd}";
        }
    }
}
