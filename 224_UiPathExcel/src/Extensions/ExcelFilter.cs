/*
 * Holds up to two AutoFilter criteria and the operator that joins them, and applies them to one
 * column of a range. A null criterion is sent as Type.Missing, which COM treats as an omitted
 * argument.
 */
using System;

namespace UiPath.Excel.Extensions
{
    internal class ExcelFilter : IExcelFilter
    {
        /// <summary>
        /// Either a criterion string such as "&gt;10" or, for a value-list filter, an object array
        /// of values; null means no criterion.
        /// </summary>
        private readonly object _condition1;
        private readonly object _condition2;
        private readonly Microsoft.Office.Interop.Excel.XlAutoFilterOperator _logicalOperator;
        internal ExcelFilter(object condition1, object condition2,
            Microsoft.Office.Interop.Excel.XlAutoFilterOperator logicalOperator)
        {
            _condition1 = condition1;
            _condition2 = condition2;
            _logicalOperator = logicalOperator;
        }
        public void Filter(Microsoft.Office.Interop.Excel.Range sourceRange, int columnNumber)
        {
            sourceRange.AutoFilter(columnNumber, _condition1 ?? Type.Missing, _logicalOperator, _condition2 ?? Type.Missing, Type.Missing);
        }
    }
}
