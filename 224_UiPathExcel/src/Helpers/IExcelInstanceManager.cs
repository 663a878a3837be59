/*
 * Contract for getting an Excel application, either started or attached to, and for releasing it.
 * wasAlreadyRunning reports whether Excel was already running.
 */
using UiPath.Excel.Helpers.ExcelAttach;

namespace UiPath.Excel.Helpers
{
    using Excel = Microsoft.Office.Interop.Excel;

    internal interface IExcelInstanceManager
    {
        Excel.Application StartOrAttach(out bool wasAlreadyRunning, ExcelStartOptions options);
        Excel.Application Attach();
        void Release();
    }
}
