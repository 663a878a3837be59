/*
 * Declares one check for indicating in Excel with a dynamic sheet.
 */
namespace UiPath.Excel.Activities.Design.Services.Helpers
{
    internal interface IStudioFeaturesChecker
    {
        bool IndicateInExcelWithDynamicSheet();
    }
}
