/*
 * Declares checks on a sheet's auto-filter, and on whether a source range overlaps any table.
 */
namespace UiPath.Excel.Contract;

public interface IFilterValidations
{
    bool IsAutoFilterUsedRange(string sheet);
    bool IsAutoFilterSourceRange(string sheet, string sourceRange);
    bool HasAutoFilter(string sheet);
    bool OverlapsAnyTable(string sheet, string sourceRange);
}
