/*
 * Produces an Excel interop Application object through Create.
 */
using Microsoft.Office.Interop.Excel;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    internal interface IExcelApplicationFactory
    {
        Application Create();
    }
}
