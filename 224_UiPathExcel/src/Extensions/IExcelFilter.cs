/*
 * Contract for applying one filter to a numbered column of an Excel range.
 */
namespace UiPath.Excel.Extensions
{
    public interface IExcelFilter
    {
        void Filter(Microsoft.Office.Interop.Excel.Range sourceRange, int columnNumber);
    }
}
