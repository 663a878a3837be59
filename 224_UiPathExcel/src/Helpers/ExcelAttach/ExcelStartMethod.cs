/*
 * Names the two ways of starting Excel that callers can choose from.
 */
namespace UiPath.Excel.Helpers.ExcelAttach
{
    public enum ExcelStartMethod
    {
        Automation,
        Application
    }
}
