/*
 * Holds up to two AutoFilter criteria and the Excel operator that joins them, and applies them to
 * one column of a given range through Excel's AutoFilter.
 */
using System;
using UiPath.Excel.Contract;

namespace UiPath.Excel
{
    internal class ExcelFilter : IExcelFilter, IExcelFilterInternal
    {
        private readonly object _condition1;
        private readonly object _condition2;
        private readonly Microsoft.Office.Interop.Excel.XlAutoFilterOperator _logicalOperator;

        internal ExcelFilter(object condition1, object condition2, Microsoft.Office.Interop.Excel.XlAutoFilterOperator logicalOperator)
        {
            _condition1 = condition1;
            _condition2 = condition2;
            _logicalOperator = logicalOperator;
        }

        public void Filter(Microsoft.Office.Interop.Excel.Range sourceRange, int columnNumber)
        {
            // A null condition is passed as Type.Missing so Excel treats that criterion as
            // omitted; the call runs through ExcelContextHelper.Execute with the AutoFilter
            // context and the range's A1-style address.
            ExcelContextHelper.Execute(() => sourceRange.AutoFilter(columnNumber, _condition1 ?? Type.Missing, _logicalOperator, _condition2 ?? Type.Missing, Type.Missing), ExcelContext.AutoFilter, sourceRange.get_Address(Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing));
        }
    }
}
