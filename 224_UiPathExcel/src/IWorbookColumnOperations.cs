/*
 * Contract for inserting, deleting and formatting a named column in a named table, with an
 * optional insert position.
 */
using UiPath.Excel;

namespace UiPath.Excel
{
    public interface IWorbookColumnOperations
    {
        void InsertColumn(string tableName, string columnName, int? position);
        void DeleteColumn(string tableName, string columnName);
        void SetTableColumnFormat(string tableName, string columnName, string format);
    }
}
