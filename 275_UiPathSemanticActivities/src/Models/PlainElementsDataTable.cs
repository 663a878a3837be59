using System.Data;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// The single elements of a schema (those outside any table), as a table: a column per element.
/// Written into a document, they are text rather than a table.
/// </summary>
internal class PlainElementsDataTable : DataTable
{
    /// <summary>
    /// One line per element and row: "name: value".
    /// </summary>
    public string GetTableAsText() =>
        string.Join(Environment.NewLine, Rows.Cast<DataRow>()
            .SelectMany(row => Columns.Cast<DataColumn>().Select(column => $"{column.ColumnName}: {row[column]}")));
}
