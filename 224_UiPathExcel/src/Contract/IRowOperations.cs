/*
 * Declares deleting rows from a range or a whole sheet, inserting rows into a table or a range at
 * an optional position, and removing duplicate rows judged by chosen column indexes.
 */
using System.Collections.Generic;

namespace UiPath.Excel.Contract;

public interface IRowOperations
{
    void DeleteRows(string range, string sheet, DeleteRowsOption deleteOption, bool isFullSheet, IEnumerable<RowRange> indexesToDelete = null, bool deleteFirstRow = false);
    void InsertTableRows(string tableName, int nbOfRows, int? position);
    void DeleteDuplicateRowsByColumns(string address, string sheet, IEnumerable<int> columns, bool hasHeaders);

    void InsertRangeRows(string address, int nbOfRows, int? position);
}
