/*
 * Runs filter actions on a named sheet through the shared ExcelActionExecutor, which resolves the
 * sheet or range and hands the Excel object to each lambda; FilterValidations shares the same
 * executor.
 */
using System;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;

namespace UiPath.Excel
{
    internal class FilterOperations : IFilterOperations
    {
        private readonly ExcelActionExecutor _executor;
        public IFilterValidations FilterValidations { get; }

        public FilterOperations(ExcelActionExecutor executor)
        {
            _executor = executor;
            FilterValidations = new FilterValidations(_executor);
        }

        /// <summary>
        /// The filter must implement IExcelFilterInternal; any other IExcelFilter makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public void Filter(string sheet, string sourceRange, int columnNumber, IExcelFilter filter) =>
            _executor.ExecuteForRange(sheet, sourceRange, xSourceRange =>
            {
                ((IExcelFilterInternal)filter).Filter(xSourceRange, columnNumber);
            });

        public void RemoveFilter(string sheet) =>
            _executor.ExecuteForSheet(sheet, xSourceSheet => { xSourceSheet.AutoFilterMode = false; });

        public void ClearTableFilter(string sheet, string tableName) => ClearFilter(sheet,
            xSheet => xSheet.ListObjects[tableName].AutoFilter);

        public void ClearSheetAutoFilter(string sheet) => ClearFilter(sheet, xSheet => xSheet.AutoFilter);

        /// <summary>
        /// ShowAllData makes hidden rows visible again but leaves the filter in place, unlike
        /// RemoveFilter; when no AutoFilter exists the null check makes this a no-op.
        /// </summary>
        private void ClearFilter(string sheet, Func<Worksheet, AutoFilter> getFilter) =>
            _executor.ExecuteForSheet(sheet, xSourceSheet => { getFilter(xSourceSheet)?.ShowAllData(); });
    }
}
