/*
 * Contracts for applying and removing AutoFilters on sheets and tables. They also cover checks a
 * caller can run first, such as whether a sheet already has an AutoFilter or a range overlaps a
 * table.
 */
namespace UiPath.Excel.Extensions
{
    public interface IFilterOperations
    {
        IFilterValidations FilterValidations { get; }
        /// <summary>
        /// The IExcelFilter supplies the criteria; the sheet, range and column say where they
        /// apply.
        /// </summary>
        void Filter(string sheet, string sourceRange, int columnNumber, IExcelFilter filter);
        void ClearSheetAutoFilter(string sheet);
        void ClearTableFilter(string sheet, string tableName);
        void RemoveFilter(string sheet);
    }

    public interface IFilterValidations
    {
        bool IsAutoFilterUsedRange(string sheet);
        bool IsAutoFilterSourceRange(string sheet, string sourceRange);
        bool HasAutoFilter(string sheet);
        bool OverlapsAnyTable(string sheet, string sourceRange);
    }
}
