/*
 * Starts Excel and reports, as a bool, whether the add-in connected.
 */
namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    internal interface IExcelAddinChecker
    {
        bool StartExcelAndCheckAddInConnection();
    }
}
