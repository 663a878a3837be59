/*
 * Presents a DataTable as a grid whose row numbering depends on two flags: whether headers are
 * excluded and whether HasDefaultColumnNames holds. GetCell either reads rows directly, shifts the
 * row by one, or returns the DataColumn itself for row 0. LastRowIndex applies the matching ±1
 * adjustment to Rows.Count.
 */
using System.Data;

namespace UiPath.Presentations
{
    internal class DataTableWrapper
    {
        private readonly System.Data.DataTable _dataTable;
        private readonly bool _excludeHeaders;

        public DataTableWrapper(System.Data.DataTable dataTable, bool excludeHeaders)
        {
            _dataTable = dataTable;
            _excludeHeaders = excludeHeaders;
        }

        public int LastRowIndex =>
            _excludeHeaders ? _dataTable.HasDefaultColumnNames() ? _dataTable.Rows.Count - 1 : _dataTable.Rows.Count
            : _dataTable.HasDefaultColumnNames() ? _dataTable.Rows.Count : _dataTable.Rows.Count + 1;

        public object GetCell(int row, int column)
        {
            if (_excludeHeaders)
            {
                return _dataTable.HasDefaultColumnNames()
                           ? _dataTable.Rows[row + 1][column]
                           : _dataTable.Rows[row][column];
            }

            if (_dataTable.HasDefaultColumnNames())
            {
                return _dataTable.Rows[row][column];
            }

            // With headers kept and named columns, GetCell(0, 2) returns Columns[2] and GetCell(3,
            // 2) reads Rows[2][2].
            return row == 0
                       ? _dataTable.Columns[column]
                       : _dataTable.Rows[row - 1][column];
        }
    }
}
