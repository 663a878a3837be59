/*
 * Declares writing or pasting a DataTable at a sheet-local address through a workbook handle;
 * pasting can also be told to use a hotkey.
 */
namespace UiPath.Excel.Activities.Design.Client
{
    internal interface IRangeDataWriter
    {
        void WriteDataTable(IWorkbookQuickHandle workbookHandle, System.Data.DataTable dataTable, string sheetName, string localAddress, WriteDataTableMode mode);

        void PasteDataTable(IWorkbookQuickHandle workbookHandle, System.Data.DataTable dataTable, string sheetName, string localAddress, PasteDataTableMode mode, bool useHotkey);
    }
}
