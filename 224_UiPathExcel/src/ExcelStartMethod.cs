/*
 * Chooses how Excel is started: through automation, value 0, or as an application, value 1.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ExcelStartMethod
{
    [LocalizedDisplayName(nameof(Resources.ExcelStartMethod_Automation))] Automation,
    [LocalizedDisplayName(nameof(Resources.ExcelStartMethod_Application))] Application
}
