/*
 * Removes the filter condition from one column of a range by calling Excel's AutoFilter for that
 * column with both criteria omitted as Type.Missing.
 */
using System;

namespace UiPath.Excel.Extensions
{
    internal class ClearFilter : IExcelFilter, Contract.IExcelFilter, Contract.IExcelFilterInternal
    {
        public void Filter(Microsoft.Office.Interop.Excel.Range sourceRange, int columnNumber)
        {
            sourceRange.AutoFilter(columnNumber, Type.Missing, Microsoft.Office.Interop.Excel.XlAutoFilterOperator.xlAnd,
                Type.Missing, Type.Missing);
        }
    }
}
