/*
 * Gets or sets a table's range by the table's name.
 */
namespace UiPath.Excel
{
    public interface ITableIndexer
    {
        RangeValue this[string tableName] { get; set; }
    }
}
