/*
 * Lists the three ways an Excel add-in session can end.
 */
namespace UiPath.Excel.Activities.Design.Client
{
    public enum ExcelAddInSessionResult
    {
        SelectionDone,
        Cancelled,
        Error
    }
}
