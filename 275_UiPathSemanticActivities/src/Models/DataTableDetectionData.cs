/*
 * Exposes a DataTable's rows as arrays of schema elements, one per column, named by the column's
 * caption or name and holding the cell text. Missing rows and null cells yield "N/A", so each row
 * has one element per column.
 */
using System.Drawing;
using System.Data;
using System.Data.Common;

namespace UiPath.Semantic.Activities.Models;

internal class DataTableDetectionData : IDetectionData
{
    public DataTable? DataTable { get; set; }

    public bool IsSingleRow()
    {
        // With a null table the lifted comparison yields false, so a missing table does not count
        // as single-row.
        return DataTable?.Rows.Count < 2;
    }

    public SchemaElement[] GetRow(int rowNumber)
    {
        if (DataTable is null)
        {
            return Array.Empty<SchemaElement>();
        }

        var result = new List<SchemaElement>();

        // An out-of-range row number gives a row of all "N/A" values instead of an exception.
        var dataRow = rowNumber >= 0 && DataTable.Rows.Count > rowNumber ? DataTable.Rows[rowNumber] : null;
        foreach (DataColumn column in DataTable.Columns)
        {
            var value = dataRow != null ? dataRow[column]?.ToString() ?? "N/A" : "N/A";
            result.Add(new SchemaElement(column.Caption ?? column.ColumnName) { Value = value, Bounds = Rectangle.Empty, RawElement = new RawDataTableElement(column.ColumnName, value) });
        }
        
        return result.ToArray();
    }

    public IEnumerable<SchemaElement[]> GetRows()
    {
        for (int rowNumber = 0; rowNumber < DataTable.Rows.Count; rowNumber++)
        {
            yield return GetRow(rowNumber);
        }
    }

    public IEnumerable<SchemaElement[]> GetRows(int startIdx, int length)
    {
        // The window is clamped to the table: start -2 and length 5 on a 3-row table give rows 0
        // to 2.
        int targetLastRowNumber = startIdx + length - 1;
        int maxLastRowNumber = Math.Min(DataTable.Rows.Count - 1, targetLastRowNumber);
        int minFirstRowNumber = Math.Max(0, startIdx);
        
        for (int rowNumber = minFirstRowNumber; rowNumber <= maxLastRowNumber; rowNumber++)
        {
            yield return GetRow(rowNumber);
        }
    }

    public int GetRowCount() => DataTable?.Rows.Count ?? 0;
}
