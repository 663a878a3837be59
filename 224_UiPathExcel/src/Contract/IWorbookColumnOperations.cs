/*
 * Declares inserting, deleting and formatting a named table's columns, each chosen by column name.
 */
namespace UiPath.Excel.Contract;

public interface IWorbookColumnOperations
{
    void InsertColumn(string tableName, string columnName, int? position);
    void DeleteColumn(string tableName, string columnName);
    void SetTableColumnFormat(string tableName, string columnName, string format);
}
