/*
 * Declares opening an add-in session for an Excel process id and optional window handle.
 */
using UiPath.Excel.Activities.Design.Business.AddInCommunication;

namespace UiPath.Excel.Activities.Design.Client
{
    internal interface IExcelAddInConnector
    {
        ExcelAddInSession ConnectoToExcelAddIn(int excelProcessId, int? windowHwnd);
    }
}
