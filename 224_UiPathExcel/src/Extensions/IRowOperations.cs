/*
 * Contract for deleting rows from a range or a whole sheet, and for inserting a number of rows
 * into a table or range at an optional position.
 */
using System.Collections.Generic;

namespace UiPath.Excel.Extensions
{
    public interface IRowOperations
    {
        void DeleteRows(
            string range,
            string sheet,
            DeleteRowsOption deleteOption,
            bool isFullSheet,
            IEnumerable<int> indexesToDelete = null,
            bool deleteFirstRow = false);
        void InsertTableRows(string tableName, int nbOfRows, int? position);
        void InsertRangeRows(string address, int nbOfRows, int? position);
    }
}
