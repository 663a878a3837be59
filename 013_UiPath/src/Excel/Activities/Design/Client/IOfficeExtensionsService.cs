/*
 * Declares async Office repair and add-in registration, each returning a bool result.
 */
namespace UiPath.Excel.Activities.Design.Client
{
    internal interface IOfficeExtensionsService
    {
        Task<bool> RunOfficeRepair(string officeExtensionsDir);

        Task<bool> RegisterExcelAddIn(string officeExtensionsDir, string addInDir);
    }
}
