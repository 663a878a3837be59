using UiPath.Excel.Activities.Design.Business.AddInContract;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    /// <summary>
    /// This interface abstracts the process of reading Office data and converting the selection response to ExcelAddInSelectionDoneEventArgs
    /// </summary>
    internal interface ISelectionResponseDataReader
    {
        /// <summary>
        /// Reads Office data through the connector for this session and builds the selection-done
        /// event arguments from the add-in's response.
        /// </summary>
        ExcelAddInSelectionDoneEventArgs ReadDataAndBuildArgs(IExcelApiConnector excelApiConnector, ExcelAddInSession session, SelectionResponse selectionResponse);
    }
}
