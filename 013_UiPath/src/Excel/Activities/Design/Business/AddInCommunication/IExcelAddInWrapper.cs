/*
 * Declares a disposable channel to an Excel add-in whose three selection calls each take a string
 * request and return a Response.
 */
using UiPath.Excel.Activities.Design.Business.AddInContract;

namespace UiPath.Excel.Activities.Design.Business.AddInCommunication
{
    internal interface IExcelAddInWrapper: IDisposable
    {
        Response EnterSelectionMode(string request);

        Response GetSelection(string request);

        Response ExitSelectionMode(string request);
    }
}
