/*
 * Contract for attaching to an Excel process through COM and turning the resulting wrapper into a
 * workbook handle for range access.
 */
namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    internal interface IExcelApiConnector
    {
        IDesignTimeExcelWrapper ConnectoToExcelComApi(int excelProcessId, int? windowHwnd);

        IWorkbookQuickHandle GetExcelHandle(IDesignTimeExcelWrapper designTimeExcelWrapper);
    }
}
