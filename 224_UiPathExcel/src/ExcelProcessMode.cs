/*
 * Selects how an Excel process is obtained: always start a new one, use the attended user's, reuse
 * one if present, or require one to exist.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel;

public enum ExcelProcessMode
{
    [LocalizedDisplayName(nameof(Resources.ExcelProcessMode_AlwaysCreateNew))] AlwaysCreateNew,
    [LocalizedDisplayName(nameof(Resources.ExcelProcessMode_AttendedUser))] AttendedUser,
    [LocalizedDisplayName(nameof(Resources.ExcelProcessMode_ReuseIfExists))] ReuseIfExists,
    [LocalizedDisplayName(nameof(Resources.ExcelProcessMode_OnlyIfExists))] OnlyIfExists
}
