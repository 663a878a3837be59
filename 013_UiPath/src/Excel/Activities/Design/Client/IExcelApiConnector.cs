/*
 * Declares ways to reach Excel through COM, by process with an optional window, by workbook path,
 * or by opening a workbook, and to get a quick workbook handle from the result.
 */
using UiPath.Excel.Activities.Design.Business.AddInCommunication;

namespace UiPath.Excel.Activities.Design.Client
{
    internal interface IExcelApiConnector
    {
        IDesignTimeExcelWrapper ConnectoToExcelComApi(int excelProcessId, int? windowHwnd, string callerAppName = null);

        IDesignTimeExcelWrapper ConnectoToExcelComApi(string workbookFullPath);

        IDesignTimeExcelWrapper OpenWorkbook(WorkbookArguments arguments);

        IWorkbookQuickHandle GetExcelHandle(IDesignTimeExcelWrapper designTimeExcelWrapper);
    }
}
