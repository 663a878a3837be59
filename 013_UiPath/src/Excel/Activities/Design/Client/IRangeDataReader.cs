/*
 * Declares reading range data either from an add-in session's selection response, through an API
 * connector, or from an address on a workbook handle, plus reading cell types for a
 * rows-by-columns block.
 */
using UiPath.Excel.Activities.Design.Business.AddInCommunication;
using UiPath.Excel.Activities.Design.Business.AddInContract;

namespace UiPath.Excel.Activities.Design.Client
{
    internal interface IRangeDataReader
    {
        ExcelRangeData ReadDataFromExcelAddInSessionResponse(
            IExcelApiConnector excelApiConnector,
            ExcelAddInSession session,
            SelectionResponse selectionResponse);

        ExcelRangeData ReadDataFromExcelAddress(IWorkbookQuickHandle workbookHandle, ReadRangeOptions options);

        CellTypeWrapper[][] ReadCellTypes(IWorkbookQuickHandle workbookHandle, string sheetName, string startAddress, bool isR1C1Address, int rows, int columns);
    }
}
