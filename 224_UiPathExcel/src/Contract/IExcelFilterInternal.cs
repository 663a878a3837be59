/*
 * Declares applying a filter directly to an Interop range at a given column number.
 */
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Contract
{
    public interface IExcelFilterInternal
    {
        void Filter(Range sourceRange, int columnNumber);
    }
}
