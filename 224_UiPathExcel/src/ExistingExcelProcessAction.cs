using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

/// <summary>
/// Options for handling an existing Excel Workbook Application
/// </summary>
public enum ExistingExcelProcessAction
{
    /// <summary>
    /// Takes no action, waits till the current process closes
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.ExistingExcelProcessAction_None))]
    None = 0,
    /// <summary>
    /// Perform differently based on the <see cref="ExcelProcessMode"/> of the activity invoking this method:
    /// AttendedUser: check if excel is being controlled by an attended user, and, if so, wait (without timing out)
    /// Any other mode: silently close the existing process and continue the operation
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.ExistingExcelProcessAction_ForceKill))]
    ForceKill = 1
}
