/*
 * Contract for opening a session that pairs an Excel process's workbook wrapper with its add-in
 * wrapper.
 */
namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    internal interface IExcelAddInConnector
    {
        ExcelAddInSession ConnectoToExcelAddIn(int excelProcessId, int? windowHwnd);
    }
}
