/*
 * Declares applying, clearing and removing sheet or table filters, and exposes the validations a
 * caller can run first.
 */
namespace UiPath.Excel.Contract;

public interface IFilterOperations
{
    IFilterValidations FilterValidations { get; }
    void Filter(string sheet, string sourceRange, int columnNumber, IExcelFilter filter);
    void ClearSheetAutoFilter(string sheet);
    void ClearTableFilter(string sheet, string tableName);
    void RemoveFilter(string sheet);
}
